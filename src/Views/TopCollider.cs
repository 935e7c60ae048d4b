/*
 * Turns 2D trigger enters and exits against instruction or loop-right bodies into top snap
 * candidates on the parent block's own Snap. A candidate is added with the touched collider's
 * transform and removed by instruction.
 */
using UnityEngine;

namespace Views {
	public class TopCollider:MonoBehaviour {
		public BlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo) {
				switch(colliderInfo.ColliderType) {
					// Only InstructionStatic and LoopRightStatic count; other tagged types are
					// logged, and a collider without ColliderInfo is logged as an error.
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:
						ParentBlockView.Snap.SetTopSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform); 
						break;
					default: Debug.Log ("Top Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType); break;
				}
			} else {
				Debug.LogError("StaticCollider Hit without ColliderInfo on "+staticViewBodyCollider.name);
			}
		}

		void OnTriggerExit2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo) {
				switch(colliderInfo.ColliderType) {
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:
						// Exit applies the same type filter as enter, so exits of other colliders
						// remove nothing.
						ParentBlockView.Snap.RemoveTopSnapCandidate(colliderInfo.InstructionBlockView.Instruction); 
						break;
					default: Debug.Log ("Top Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType); break;
				}
			} else {
				Debug.LogError("StaticCollider Hit without ColliderInfo on "+staticViewBodyCollider.name);
			}
		}
	}
}
