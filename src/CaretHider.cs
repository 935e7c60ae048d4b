/*
 * Hides the text caret object of an input field. The caret is looked up by name: the field's
 * GameObject name plus Consts.InputCaretPostFix, searched first under the field and then under its
 * parent. This runs when the field is selected, and it also moves the cursor to the end of the
 * text. It runs again on every text change, without moving the cursor. Each attempt that finds no
 * caret is retried once on the next frame, because the caret may not exist yet in the frame the
 * event fires.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CaretHider : MonoBehaviour, IEventSystemHandler, ISelectHandler
{
    public Transform InputFieldTransform;

    private InputField inputField;

    void Awake()
    {
        this.inputField = InputFieldTransform.gameObject.GetComponent<InputField>();
        // A text change only hides the caret again; the cursor stays where the user put it.
        this.inputField.onValueChange.AddListener((text) => { this.StartCoroutine(this.HideCaretCoroutine(false)); });
    }

    public void OnSelect(BaseEventData eventData)
    {
        this.StartCoroutine(this.HideCaretCoroutine(true));
    }

    private System.Collections.IEnumerator HideCaretCoroutine(bool moveToTextEnd)
    {
        if (!this.HideCaret(moveToTextEnd))
        {
            // The caret was not found this frame, so wait one frame and try once more; the second
            // result is ignored.
            yield return null;
            this.HideCaret(moveToTextEnd);
        }
    }

    private bool HideCaret(bool moveToTextEnd)
    {
        string inputCaretObjectName = this.InputFieldTransform.gameObject.name + Consts.InputCaretPostFix;
        RectTransform t = (RectTransform)this.InputFieldTransform.FindChild(inputCaretObjectName);
        if (t == null)
        {
            t = (RectTransform)this.InputFieldTransform.parent.FindChild(inputCaretObjectName);
        }
        if (t != null)
        {
            // Moving the caret to the last sibling before deactivating it keeps its sibling order
            // fixed wherever it was found.
            t.SetAsLastSibling();
            t.gameObject.SetActive(false);
            if (this.inputField != null && moveToTextEnd)
            {
                this.inputField.MoveTextEnd(true);
            }
            return true;
        }

        return false;
    }

}
