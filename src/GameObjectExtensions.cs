/*
 * Returns the first T found on a direct child, skipping the object itself, or null when no direct
 * child has one.
 */
using UnityEngine;

public static class GameObjectExtensions {
	public static T GetComponentInChildrenExcludingSelf<T>( this GameObject gameObject ) where T : Component {
		foreach( Transform tChild in gameObject.transform ) {
			if ( !tChild.Equals( gameObject.transform ) ) {
				T childObjectComponent = tChild.GetComponent<T>();
				if ( childObjectComponent != null ){
					return childObjectComponent;
				}
			}
		}

		return null;
	}
}
