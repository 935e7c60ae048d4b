/*
 * Feeds a block's snap logic from the trigger on its left side. When this trigger overlaps or
 * leaves a static collider tagged with ColliderInfo, the tag's type decides whether the touched
 * instruction becomes, or stops being, a left-snap candidate or an inside-loop candidate on the
 * parent view's Snap. Untagged colliders are logged as errors, and unexpected types are only
 * logged.
 */
using UnityEngine;
using Managers;
using Model;

namespace Views {
	public class LeftCollider : MonoBehaviour {
		public BlockView ParentBlockView;

		void OnTriggerEnter2D(Collider2D staticViewBodyCollider){
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();
		
			// The implicit Unity bool is false when the collider carries no ColliderInfo
			// component.
			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType) {
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic: // if there is an instruction that gets squeezed inside the right side of a loop
						ParentBlockView.Snap.SetLeftSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
						break;
					case ColliderType.LoopInsideStatic:
						ParentBlockView.Snap.SetInsideSnapCandidate(colliderInfo.InstructionBlockView.Instruction, colliderInfo.transform);
						break;
					default:
						Debug.Log("Left Entered Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
						break;
				}			
			}
			else
			{
				Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
			}
		}

		/// <summary>
		/// Mirrors OnTriggerEnter2D with the same type grouping, so a candidate added on entry is
		/// removed by its instruction on exit.
		/// </summary>
		void OnTriggerExit2D(Collider2D staticViewBodyCollider){
			ColliderInfo colliderInfo = staticViewBodyCollider.GetComponent<ColliderInfo>();

			if (colliderInfo)
			{
				switch (colliderInfo.ColliderType) {
					case ColliderType.InstructionStatic:
					case ColliderType.LoopRightStatic:
						ParentBlockView.Snap.RemoveLeftSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
						break;
					case ColliderType.LoopInsideStatic:
						ParentBlockView.Snap.RemoveInsideSnapCandidate(colliderInfo.InstructionBlockView.Instruction);
						break;
					default:
						Debug.Log("Left Exited Unexpected Case " + staticViewBodyCollider.name + " " + colliderInfo.ColliderType);
						break;
				}			
			}
			else
			{
				Debug.LogError("StaticCollider Hit without ColliderInfo on " + staticViewBodyCollider.name);
			}
		}
	}

}
