/*
 * A comment bubble block whose height follows its text. A single tap enables the InputField and
 * starts editing. While editing, LateUpdate recomputes the height and moves the selection
 * highlighter each frame. EndEdit hides the highlighter, disables the field and hands focus to the
 * hardware keyboard manager when there is one. The boundary size comes from the RectTransform, not
 * the sprite.
 */
using System;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Views;
using Views.Ghosts;

namespace Views
{
  public class CommentBlockView : BlockView
  {
    public Text Text;
    private bool isEditingActive;
    private int changeCounter;
    public override float OwnBounderySizeX
    {
      get
      {
        // The boundary is 1.5 times the rect size, so a 200 by 100 rect gives 300 by 150.
        return BlockViewRectTransform.sizeDelta.x * 1.5f;
      }
    }

    public override float OwnBounderySizeY
    {
      get
      {
        return BlockViewRectTransform.sizeDelta.y * 1.5f;
      }
    }

    public override float TotalVisualSizeX ()
    {
      return OwnVisualSizeX;
    }

    public override GhostView GetGhostRepresentation()
    {
      // Comment blocks have no ghost representation.
      return null;
    }

    protected override void LateUpdate()
    {
      base.LateUpdate();
      if (this.isEditingActive)
      {
        UpdateBlockHeight ();
        SelectionHighlighter.Instance.SetPosition(this);
      }
    }

    public void SetTextFromLoading(string value)
    {
      this.InputField.text = value;
      this.UpdateViewText(value);
    }

    public void OnChangeValue(string value)
    {
      LanguageManager.LocalizedString localizedValue = LanguageManager.CompensateLeftToRight(value);
      this.UpdateViewText(value);
    }

    public void EndEdit(string value)
    {
      SelectionHighlighter.Instance.Hide(this);
      this.isEditingActive = false;
      UpdateViewText (value);
      if (InputField)
      {
        // Disabling the field lets later taps reach the block again instead of the text field.
        this.InputField.enabled = false;
      }

      if (AppManager.Instance.BTKeyboardDetectionManager != null)
      {
        AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder(true);
      }
    }

    public override void DidSingleTap(BaseEventData eventData)
    {
      this.isEditingActive = true;
      SelectionHighlighter.Instance.SetPosition(this);
      this.InputField.enabled = true;
      UpdateBlockHeight ();
      this.InputField.MoveTextEnd(false);
      // Forwards the tap as a pointer-down event so the field starts editing at once.
      ExecuteEvents.Execute<IPointerDownHandler>(InputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
      StartCoroutine(WaitForKeyboardAndAnimateBlockIntoView());
    }

    private void UpdateViewText(string value)
    {
      LanguageManager.LocalizedString localizedString = LanguageManager.CompensateLeftToRight(value);
      LanguageManager.ConfigureTextAlignment(this.Text, localizedString);
      this.Text.text = localizedString.Value;
      this.InputField.text = value;
      UpdateBlockHeight ();
    }

    private void UpdateBlockHeight()
    {
      var fullText = InputField.text;

      GUIStyle labelStyle = new GUIStyle() 
        {
          font = InputField.textComponent.font,
          fontSize = InputField.textComponent.fontSize,
        };
      RectTransform inputRT = InputField.GetComponent<RectTransform>();

      // The height is estimated per line: each line's label height plus the line spacing, all
      // summed. For example, "hi there" is one line, "hi\nthere" two. The rect width is left
      // unchanged.
      string[] _OriginalTexts = fullText.Split('\n');

      float _TotalHeight = 0;
      foreach (string _OldText in _OriginalTexts)
      {
        // Appending "A" gives empty lines a non-zero width to measure against.
        Vector2 newSize = labelStyle.CalcSize(new GUIContent(_OldText + "A"));

        // This is to calculate the height of all '\n'
        float _Height = labelStyle.CalcHeight(new GUIContent(_OldText), newSize.x);

        _TotalHeight += _Height + InputField.textComponent.lineSpacing;
      }
      inputRT.sizeDelta = new Vector2(inputRT.sizeDelta.x, _TotalHeight);
    }
  }
}
