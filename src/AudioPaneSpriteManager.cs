/*
 * Inherits all name-indexed sprite lookup from BaseSpriteManager unchanged.
 */
using UnityEngine;

public class AudioPaneSpriteManager : BaseSpriteManager
{
}
