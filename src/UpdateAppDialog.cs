/*
 * Holds an update link set by the caller; opening it launches the URL, then closes the dialog as
 * OK does.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class UpdateAppDialog : MonoBehaviour
{
	private string updateAppURL;

	public void SetUpdateAppURL(string url)
	{
		updateAppURL = url;
	}
	public void OpenUpdateAppURL()
	{
		Application.OpenURL(updateAppURL);
		OkPressed();
    }
	public void OkPressed()
	{
		DialogManager.instance.DialogOKPressed();
	}
}
