using UI;
using UnityEngine;

/// <summary>
/// Sprite manager.
/// </summary>
public class SpriteManager : BaseSpriteManager
{
}
