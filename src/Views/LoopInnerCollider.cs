/*
 * Forwards 2D trigger contacts with instruction bodies to the parent block's snap logic as inner
 * snap candidates: entering registers the touched instruction together with the collider's
 * transform, and leaving removes it by instruction alone.
 */
using UnityEngine;

namespace Views {
	public class LoopInnerCollider:MonoBehaviour {
		public BlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo) {
				ColliderType colliderType = colliderInfo.ColliderType;
				// Only InstructionStatic colliders count; other tagged types are logged and
				// ignored, and a collider without ColliderInfo is logged as an error.
				if (colliderType == ColliderType.InstructionStatic) {
					ParentBlockView.Snap.SetInnerSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform); 

				} else {
					Debug.Log ("LoopInner Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
				}

			} else {
				Debug.LogError("StaticCollider Hit without ColliderInfo on "+staticViewBodyCollider.name);
			}
		}

		void OnTriggerExit2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo) {
				ColliderType colliderType = colliderInfo.ColliderType;
				// Exit applies the same type filter as enter, so only colliders that could have
				// been added here are removed.
				if (colliderType == ColliderType.InstructionStatic) {
					ParentBlockView.Snap.RemoveInnerSnapCandidate(colliderInfo.InstructionBlockView.Instruction); 

				} else {
					Debug.Log ("LoopInner Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
				}

			} else {
				Debug.LogError("StaticCollider Hit without ColliderInfo on "+staticViewBodyCollider.name);
			}
		}
	}
}
