/*
 * Indexes a sprite list filled in the inspector by sprite name, so lookups by name become
 * dictionary hits. Initialize must run before Load or FindSpriteByName, because both read the
 * dictionary it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using Managers;

public abstract class BaseSpriteManager : Manager
{
    protected Dictionary<string, Sprite> SpriteDictionary;
    public List<Sprite> sprites = new List<Sprite>();

    protected BaseSpriteManager()
    {
    }

    public Sprite Load(string spriteName)
    {
        return FindSpriteByName(spriteName);
    }

    /// <summary>
    /// Builds the index only once; later calls do nothing, so sprites added to the list afterwards
    /// are never indexed. Null entries are skipped. When two sprites share a name, the first entry
    /// is kept and each later one is logged as an error.
    /// </summary>
    public override void Initialize()
    {
        if (this.SpriteDictionary == null)
        {
            this.SpriteDictionary = new Dictionary<string, Sprite>(this.sprites.Count);

            for (int i = 0; i < this.sprites.Count; i++)
            {
                if (this.sprites[i] != null)
                {
                    if (!this.SpriteDictionary.ContainsKey(this.sprites[i].name))
                        this.SpriteDictionary.Add(this.sprites[i].name, this.sprites[i]);
                    else
                        Debug.LogError("Sprite repository doesn't support two sprites with the same name: Double sprite: " + this.sprites[i].name);
                }
            }
        }
    }

    /// <summary>
    /// For a name that is not indexed, logs an error and returns null instead of throwing.
    /// </summary>
    public Sprite FindSpriteByName(string spriteName)
    {
        if (this.SpriteDictionary.ContainsKey(spriteName))
        {
            return this.SpriteDictionary[spriteName];
        }

        Debug.LogError("SpriteRepo.FindSpriteByName: Didn't find sprite with name: " + spriteName);
        return null;
    }
}
