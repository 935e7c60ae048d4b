/*
 * Writes events to the Unity console only in player builds, stays silent in the editor, and
 * reports true every time.
 */
using UnityEngine;

public class UnityLogger : ILogger 
{
	public UnityLogger()
	{
	}

	public bool Log(string eventMessage)
	{
		if(!Application.isEditor)
		Debug.Log (eventMessage);
		return true;
	}
	
	public bool Log(string eventMessage, string[] keys, string[] values)
	{
		if(!Application.isEditor)
		Debug.Log (eventMessage+":Keys:"+string.Join(",", keys)+":Values:"+string.Join(",", values));
		return true;
	}
}
