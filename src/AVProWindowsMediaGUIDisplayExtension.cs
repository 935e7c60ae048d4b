/*
 * After the movie is drawn, a left mouse press or release inside its rectangle is consumed and
 * reported to AppManager as the movie finishing.
 */
using UnityEngine;
using Managers;
using UI;

public class AVProWindowsMediaGUIDisplayExtension : AVProWindowsMediaGUIDisplay 
{

	public void OnGUI()
	{
		base.OnGUI();
		Event e = Event.current;
		
		if(e.isMouse)
		{
			if(e.type == EventType.MouseDown||e.type== EventType.MouseUp)
			{
				if(e.button ==0)
				{
					if(GetRect().Contains(e.mousePosition))
					{
						e.Use();
						AppManager.Instance.MovieFinished(_movie);
					}
				}
			}
		}
	}
	
}
