using UnityEngine;
using Managers;

namespace UI
{		
	/// <summary>
	/// Class to close the dialog canvas, attach as the action for when pressed
	/// </summary>
	public class DialogCanvasCloser : MonoBehaviour
	{
		void OnDisable()
		{
		}

		public void OnPointerUp (UnityEngine.EventSystems.BaseEventData eventData)
		{
            DialogManager.Instance.BackgroundPressed();	
		}
	}
}
