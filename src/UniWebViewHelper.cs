/*
 * Exposes the current screen size in pixels as two static read-only properties.
 */
using UnityEngine;

public class UniWebViewHelper {
    /// <summary>
    /// Native Helper.
    /// </summary>

	public static int screenHeight {
		get {
			return UnityEngine.Screen.height;
		}
	}

	public static int screenWidth {
		get {
			return UnityEngine.Screen.width;
		}
	}
}
