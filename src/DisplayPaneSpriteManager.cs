/*
 * Adds one large sprite, loaded on demand from Resources, to the name-indexed sprites. It keeps a
 * reference to at most one such sprite at a time.
 */
using UnityEngine;

public class DisplayPaneSpriteManager : BaseSpriteManager
{
    private Sprite currentHighresSprite;

    public void UnloadAllHighresImages()
    {
        if (currentHighresSprite)
        {
            Resources.UnloadAsset(currentHighresSprite);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Unloads the previous sprite first, then loads DisplayPaneImages/&lt;name&gt;; Resources.Load
    /// returns null when no asset matches.
    /// </summary>
    public Sprite RequestHighresImageLoad(string spriteName)
    {
        UnloadAllHighresImages();
        currentHighresSprite = Resources.Load<Sprite>("DisplayPaneImages/" + spriteName);
        return currentHighresSprite;
    }

    /// <summary>
    /// Returns false for a null name, and for every name before Initialize has built the
    /// dictionary.
    /// </summary>
    public bool ValidSpriteName(string spriteName)
    {
        return spriteName != null && SpriteDictionary != null && SpriteDictionary.ContainsKey(spriteName);
    }
}
