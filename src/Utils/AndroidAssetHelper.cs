/*
 * Reads the text at a file location through WWW, blocking until the load is done.
 */
using UnityEngine;

namespace Utils
{
	public static class AndroidAssetHelper 
	{
			public static string ReadFile(string file)
			{
				WWW www = new WWW(file);
				while(!www.isDone); //wait
				return www.text;
			}
	}
}
