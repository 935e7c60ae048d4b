/*
 * Manages a project tile's title label and a hidden input field for renaming it. Holding the title
 * for over a second turns on editing. Each typed change updates the label, and ending the edit
 * saves the new name through the owning LobbyProject, then locks the field again. An empty or
 * whitespace-only entry reverts to the stored name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using System.Linq;
using Managers;

namespace UI.Lobby
{
    public class LobbyProjectTitle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
        private const float LongPressTimeout = 1f;
        /// <summary>
        /// Unlike LobbyProjectButton, there is no drag check, so a long press fires even if the
        /// pointer moves.
        /// </summary>
        private bool pointerDown, longPressed;
        private float lastPress = -1f;
        public LobbyProject LobbyProject;
        public Text Title;
        public InputField TitleInput;
        public Image InputFieldBackground;

        void Awake()
        {
            InputFieldBackground.sprite = ApplicationSpriteManager.Instance.Load (Consts.ImageName.CommonInputField);
        }

        // Use this for initialization
        IEnumerator Start()
        {
            // wait an update frame before disabling the input textbox
            yield return null;
            // The input field is locked one frame after start; the existing comment gives the
            // reason for the delay.
            EnableDeviceNameEditing(false);
        }

        void Update()
        {
            // After the timeout, editing is enabled once per hold; the flag is cleared again on
            // pointer up.
            if (pointerDown && Time.realtimeSinceStartup - lastPress > LongPressTimeout)
            {
                if (!longPressed)
                {
                    longPressed = true;
                    OnLongPress();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            lastPress = Time.realtimeSinceStartup;
            pointerDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            longPressed = false;
            pointerDown = false;
        }

        public void EndEdit(string value)
        {
            // A blank entry is replaced with the name stored in the project file, so a title is
            // never saved empty. The stored name is then written back unchanged.
            if (string.IsNullOrEmpty (value.Trim())) 
            {
                value = this.LobbyProject.Name;
            }
            SetTitle (value);
            this.LobbyProject.UpdateName (value);
            EnableDeviceNameEditing(false);
        }

        public void OnChangeValue(string value)
        {
            SetTitle (value);
        }

        public void SetTitle(string title)
        {
            // The label gets the direction-compensated text, while the input field keeps the raw
            // text the user typed.
            LanguageManager.LocalizedString localizedString = LanguageManager.CompensateLeftToRight (title);
            Title.text = localizedString.Value;
            TitleInput.text = title;
        }

        private void EnableDeviceNameEditing(bool enable)
        {
            InputFieldBackground.enabled = enable;
            TitleInput.interactable = enable;
            // The field is activated and selected even when editing is being disabled.
            TitleInput.ActivateInputField();
            TitleInput.Select();
        }

        private void OnLongPress()
        {
            EnableDeviceNameEditing (true);
        }
    }
}
