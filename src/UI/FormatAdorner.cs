/*
 * A text-formatting toolbar. Each child of Content becomes a button, and a click sends the
 * button's GameObject name to the web view as a JavaScript message. Buttons are grouped by name
 * prefix (textsize, textalign, textcolor), and in each group only the button named last is dark
 * gray, so each group acts like a set of radio buttons. The web view reports state back through
 * OnUpdateApplicationButton, which recolors the buttons the same way. Init fills the name-to-image
 * map that both paths use, so it must run before any click or update.
 */
using System.Collections.Generic;
using Content;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class FormatAdorner : InputPanel
    {
        private Image background;
        public Transform Content;
        private readonly Dictionary<string, Image> topBarButtons = new Dictionary<string, Image>();

        public void Init()
        {
            // Keeps the toolbar open when the user clicks outside it.
            CloseOnMouseClickOutside = false;
            background = GetComponent<Image>();
            background.color = Consts.LightGrayColor;
            foreach (Transform child in Content)
            {
                AddClickListener(child.gameObject);
            }

            // Default highlights; each name must match a child's name exactly, or its whole group
            // stays light gray.
            AlignButtonStates("textsizesmall");
            AlignButtonStates("textalignleft");
            AlignButtonStates("textcolorblack");
        }

        public void Start()
        {
            TopBar.Instance.WebViewManager.OnUpdateApplicationButton += OnButtonUpdate;
        }

        private void AddClickListener(GameObject child)
        {
            // Each child gets a new EventTrigger whose trigger list is replaced by a single
            // PointerClick entry.
            var eventTrigger = child.AddComponent<EventTrigger>();

            var clickEvent = new EventTrigger.TriggerEvent();
            clickEvent.AddListener(ButtonClicked);

            var entry = new EventTrigger.Entry {callback = clickEvent, eventID = EventTriggerType.PointerClick};
            eventTrigger.triggers = new List<EventTrigger.Entry>();
            eventTrigger.triggers.Add(entry);

            var b = child.GetComponent<Image>();
            b.color = Consts.LightGrayColor;
            // The child's name is the key, so two children with the same name make Dictionary.Add
            // throw.
            topBarButtons.Add(child.name, b);
        }

        public void ButtonClicked(BaseEventData buttonSelected)
        {
			var p = buttonSelected as PointerEventData;
            // The name comes from pointerEnter, the object under the pointer, so it matches a key
            // only when that object is the button itself.
            AlignButtonStates(p.pointerEnter.name);
            // Sends, for example, window.unityEmitMessage('textalignleft').
            TopBar.Instance.WebViewManager.EvaluatingJavaScript($"window.unityEmitMessage('{p.pointerEnter.name}')", false);
        }

        public void OnButtonUpdate(bool enable, string buttonName)
        {
            // The enable flag is ignored; only the button name changes the highlight.
            AlignButtonStates(buttonName);
        }

        private void AlignButtonStates(string buttonName)
        {
            // A name that matches none of the three prefixes changes nothing.
            if (buttonName.StartsWith("textsize"))
            {
                foreach (var pair in topBarButtons)
                {
                    if (pair.Key.StartsWith("textsize"))
                    {
                        pair.Value.color = pair.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
            else if (buttonName.StartsWith("textalign"))
            {
                foreach (var pair in topBarButtons)
                {
                    if (pair.Key.StartsWith("textalign"))
                    {
                        pair.Value.color = pair.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
            else if (buttonName.StartsWith("textcolor"))
            {
                foreach (var pair in topBarButtons)
                {
                    if (pair.Key.StartsWith("textcolor"))
                    {
                        pair.Value.color = pair.Key == buttonName ? Consts.DarkGrayColor : Consts.LightGrayColor;
                    }
                }
            }
        }

        public override void ShowPanel(Views.ParameterBlockView parameterView)
        {
            Debug.Log("Format Adorner Show");
            base.ShowPanel(parameterView);
        }

        public override void HidePanel()
        {
            Debug.Log("Format Adorner Hide");
            base.HidePanel();
        }
    }
}
