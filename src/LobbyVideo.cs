/*
 * Sets the lobby's video preview image and play button sprite. When toggled, it asks the app
 * manager to play the lobby video full screen, unless a plugin is already playing a movie.
 */
using UnityEngine;
using UnityEngine.UI;
using Managers;
using UI;

public class LobbyVideo : MonoBehaviour 
{
    #region properties
    public Image Image;
    public Image ButtonPlay;
    private const float AndroidBlockVideoTimeout = 1.0f;
    private float lastPlayTime = 0;
    #endregion

    #region methods
    public void ShowVideoPreview()
    {
        Image.sprite = ApplicationSpriteManager.Instance.Load ("videoPreview");
        ButtonPlay.sprite = ApplicationSpriteManager.Instance.Load ("AudioPlay");
    }
    public void ToggleVideo()
    {
            // No new playback starts while the plugin reports a movie is playing. The path is
            // built from the current file prefix, then the streaming assets folder, then the lobby
            // video name.
            if (!AppManager.Instance.PlayingMovieThroughPlugin()){
            AppManager.Instance.PlayVideoInFullscreen (PrefixManager.GetCurrentFilePrefix () + Application.streamingAssetsPath + "/" + Consts.LobbyVideoWin7, false);
            }
    }
    #endregion
}
