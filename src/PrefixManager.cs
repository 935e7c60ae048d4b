using UnityEngine;

public class PrefixManager : MonoBehaviour
{
    private const string FilePrefixAndroid = "";
    private const string FilePrefixOSX = "file://";
    private const string FilePrefixWin = "file:///";
    private const string FilePrefixIOS = "file://";

    public static PrefixManager Instance;

    private void Awake()
    {
        if (!Instance)
        {
          Instance = this;
        }
        else
        {
          // The first registered instance stays in place; later ones only log.
          Debug.LogError("PrefixManager should be singleton, but second instance found on " + gameObject.name + " and first on " + Instance.gameObject.name);
        }
    }

	public static string GetCurrentFilePrefix()
	{
    return FilePrefixWin;
	}

  public static string GetUserContentPrefix()
  {
    return GetCurrentFilePrefix();
  }

  public static bool IsNetworkPath(string path)
    {
    return path.StartsWith(@"\\");
  }

  public static string NormalizeFileURI(string uri)
  {
    if (uri.StartsWith("file:///\\\\"))
    {
      uri = "file://" + uri.Substring("file:///\\\\".Length);
    }

    uri = uri.Replace('\\', '/');
    return uri;
  }

  public static string FileURIToPath(string uri)
    {
    if (uri.StartsWith(PrefixManager.FilePrefixWin))
      {
      uri = uri.Substring(PrefixManager.FilePrefixWin.Length);
      }
    else if (uri.StartsWith("file://"))
    {
      uri = @"\\" + uri.Substring("file://".Length);
    }

    return uri;
  }

}
