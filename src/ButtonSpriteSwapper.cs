/*
 * Swaps the sibling Image's sprite to Hover when the pointer enters and back to Normal when it
 * leaves. The Image is fetched once, in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSpriteSwapper : MonoBehaviour,IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{

	private Image image;
	public Sprite Normal;
	public Sprite Hover;

	// Use this for initialization
	void Start ()
	{
		image = this.GetComponent<Image>();
	}
	
	public void OnPointerExit(PointerEventData eventData){
		image.sprite = Normal;
	}
	
	public void OnPointerEnter(PointerEventData eventData){
		image.sprite = Hover;
	}
}
