/*
 * Enlarges a button's text by sizeFactor while the pointer is over it, optionally tints its image,
 * and shrinks the text again on exit. The static selectedButton is shared by every instance and
 * holds the last button entered. A pointer up on any instance sends a click to that button, so
 * pressing one button, sliding onto another and releasing clicks the second.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonColorHighligther : MonoBehaviour, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Text text;
    public int sizeFactor = 4;
    Button button;

    private static Button selectedButton;

    Image image;

    public bool ChangeColor = false;

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (image && ChangeColor)
        {
            image.color = Consts.LightGrayColor;
        }
        text.fontSize -= sizeFactor;
        selectedButton = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selectedButton != null)
        {
            ExecuteEvents.Execute(selectedButton.gameObject, eventData, ExecuteEvents.pointerClickHandler);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (image && ChangeColor)
        {
            image.color = Consts.LightGrayTextColor;
        }
        selectedButton = button;
        text.fontSize += sizeFactor;
    }
}
