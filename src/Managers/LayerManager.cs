/*
 * Caches the Unity built-in "Ignore Raycast" layer index once, statically.
 */
using UnityEngine;

namespace Managers
{
	public static class LayerManager
	{
		public static int RaycastIgnoreLayer;

		static LayerManager()
		{
			RaycastIgnoreLayer = LayerMask.NameToLayer("Ignore Raycast");
		}
	}
}
