using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// This should be the first scene of any Education application.
/// After a short delay the main scene is loaded additively, then the loading UI is destroyed.
/// </summary>
public class LoadManager : MonoBehaviour
{	
	public GameObject LoadingUI;
	public Image LoadingBackground;
	
	public void Start ()
	{
		StartCoroutine (LoadMainScene ());
	}

		
	IEnumerator LoadMainScene ()
	{
		yield return new WaitForSeconds (2.0f);

		//Start the MainScene
		AsyncOperation lobbyLoading = Application.LoadLevelAdditiveAsync ("MainScene");
		
		yield return lobbyLoading;
				
		Object.Destroy (LoadingUI);
		Object.Destroy (gameObject);
	}
}
