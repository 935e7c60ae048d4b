using System.Collections.Generic;
using UnityEngine;

namespace BTKeyboardDetection
{
	public class BTKeyboardDetectionManager : MonoBehaviour, IBTKeyboardDetectionManager
	{
		private List<IBTKeyboardDetectionManagerDelegate> _delegates = new List<IBTKeyboardDetectionManagerDelegate>();
				
		#region platform dependent methods
		private void _Activate(bool enable)
		{
		}
		
		//returns the current text in text field
		private string _GetLastDetectedCharacter()
		{
			return string.Empty;
		}
		
		private void _BecomeFirstResponder(bool enable)
		{
		}
		#endregion

		public void RegisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate) 
		{
			if (!_delegates.Contains(keyboardDetectionManagerDelegate)) 
			{
				_delegates.Add(keyboardDetectionManagerDelegate);
			}
		}
		
		public void UnregisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate) 
		{
			_delegates.Remove(keyboardDetectionManagerDelegate);
		}
			
        // activates native plugin; it will start listening for keyboard events;
		public void Activate(bool enable)
		{
			_Activate(enable);
		}

		//returns the current text in native keyboard input field
		public string GetLastDetectedCharacter()
		{
			return _GetLastDetectedCharacter();
		}
		
		//triggers native keyboard input field; this will trigger the keyboard to show up...
		public void BecomeFirstResponder(bool enable)
		{
			_BecomeFirstResponder(enable);
		}
		
		#region Unityplugin callbacks
		private void BTKeyboardDetectionManagerStateChanged(string character)
		{
			_delegates.ForEach((IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate) => { 
				keyboardDetectionManagerDelegate.BTKeyboardCharacterChangeDetected(character);
			});
		}
		#endregion
	}
}
