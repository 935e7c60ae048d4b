/*
 * Reports 2D trigger contacts with instruction or loop-inside bodies as right snap candidates, but
 * registers them on the left-most instruction of this block's strip rather than on this block.
 * Leaving removes the candidate there by instruction.
 */
using UnityEngine;

namespace Views {
	public class RightCollider:MonoBehaviour {
		public InstructionBlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider)
		{
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
			if (colliderInfo) {
				switch(colliderInfo.ColliderType) {
					case ColliderType.InstructionStatic: 
					case ColliderType.LoopInsideStatic: 
						// For a strip of several blocks the candidate is therefore kept by the
						// first block's Snap, not by the block whose collider touched.
						ParentBlockView.Instruction.GetLeftMostInstructionInStrip().View.Snap.SetRightSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform); 
						break;
					// Other tagged types are only logged; a collider without ColliderInfo is
					// logged as an error.
					default: Debug.Log ("Right Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType); break;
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
					case ColliderType.LoopInsideStatic: 
						ParentBlockView.Instruction.GetLeftMostInstructionInStrip().View.Snap.RemoveRightSnapCandidateView(colliderInfo.InstructionBlockView.Instruction); 
						break;
					default: Debug.Log ("Right Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType); break;
				}
			} else {
				Debug.LogError("StaticCollider Hit without ColliderInfo on "+staticViewBodyCollider.name);
			}
		}
	}
}
