/*
 * Chooses the 2x or 1x splash sprite from ApplicationSpriteManager.Use2X, shows it on the
 * background image, and clears this component's reference to the other one.
 */
using UnityEngine;

public class Splashscreen : MonoBehaviour
{
    public Sprite splash1x;
    public Sprite splash2x;
    public UnityEngine.UI.Image backgroundImage;

    void Start() 
    {
        if (ApplicationSpriteManager.Use2X)
        {
            backgroundImage.sprite = splash2x;
            splash1x = null;
        }
        else
        {
            backgroundImage.sprite = splash1x;
            splash2x = null;
        }
    }
}
