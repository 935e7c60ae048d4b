/*
 * Keeps the list of block views on the programming canvas and uses it to route outside triggers. A
 * LAN message starts each idle start-on-message strip whose parameter matches it. A keyboard
 * character, from the Bluetooth keyboard delegate or from OnKeyPressed, goes to every
 * start-on-key-press instruction. It also builds new parameter, instruction and comment blocks,
 * parents them under the canvas content, and sends pointer-down and begin-drag events to each new
 * block. This puts the block into the pointer's drag. Initialize registers it for LAN and keyboard
 * callbacks, and Update ticks the LAN controller.
 */
using System;
using System.Collections.Generic;

using Model;
using Views;

using UnityEngine;
using UnityEngine.EventSystems;

using Messaging;
using BTKeyboardDetection;

namespace Managers
{
	public class ViewManager : Manager, ILANControllerListener, IBTKeyboardDetectionManagerDelegate
	{
		/// <summary>
		/// Views registered through AddView and RemoveView; the LAN and key triggers scan it, and
		/// CanvasContentSizeManager measures the content bounds from it.
		/// </summary>
		public List <BlockView> ViewOnCanvas = new List <BlockView> ();

		public int count = 0;

		public ViewManager()
		{
			
		}

		/// <summary>
		/// Static so SnapRuleManager can read it without an instance; it iterates this list to
		/// validate snaps.
		/// </summary>
		public static List<BlockView> CurrentlyDraggedViews = new List<BlockView> ();

		//Help functions for different classes.
		public static Vector3 TranslateVectorToCanvasVector(Vector3 worldVector)
		{
			// TransformVector maps from the ghost container's local space to world space, applying
			// its rotation and scale but not its position, so the result is an offset rather than
			// a point.
			return ProgrammingCanvas.Instance.GhostContainer.transform.TransformVector(worldVector);
		}

		private void Update(){
			LANController.Instance.Tick();
		}

		public void DidReceiveLANMessage(string message){
			foreach (BlockView blockView in ViewOnCanvas) {
				var instructionView = blockView as InstructionBlockView;

				// A strip starts only if its start block listens for messages, has a parameter
				// whose value equals the message, and is not already running. For example, the
				// message "go" starts every idle such strip whose parameter value is "go" and
				// leaves running ones alone.
				if (instructionView != null &&
					instructionView.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnMessage &&
					instructionView.Instruction.Parameter != null &&
					instructionView.Instruction.Parameter.Value.Equals(message) &&
					!instructionView.Instruction.IsStripExecuting())
				{
					AnalyticsLogger.Instance.LogApplicationEvent("LAN Execution Started");
					AppManager.Instance.ExecutionEngine.StartStripExecution(instructionView.Instruction);
				}
			}
		}

		public void BTKeyboardCharacterChangeDetected(string character)
		{
			this.OnKeyPressed (character);
		}

		public void OnKeyPressed(string character)
		{
			// Every start-on-key-press instruction receives every character; any matching against
			// a chosen key happens inside OnKeyboardKeyPressed.
			foreach (BlockView blockView in ViewOnCanvas) 
			{
				var instructionView = blockView as InstructionBlockView;

				if (instructionView != null && instructionView.Instruction.InstructionTypeDefinition.InstructionType == InstructionType.StartOnKeyPress)
				{
					instructionView.Instruction.OnKeyboardKeyPressed(character);
				}
			}
		}
			
		public override void Initialize ()
		{
			// Registers for LAN messages and, when a keyboard detection manager exists, for
			// Bluetooth keyboard characters; until Initialize runs, neither trigger reaches this
			// class.
			LANController.Instance.Listener = this;

			if (AppManager.Instance.BTKeyboardDetectionManager != null) {
				AppManager.Instance.BTKeyboardDetectionManager.RegisterDelegate (this);
			}
		}
			
		public void AddView(BlockView view)
		{
			this.ViewOnCanvas.Add(view);
		}

		public void RemoveView(BlockView view)
		{
			this.ViewOnCanvas.TryRemove(view);
		}

		public void InitiateParameterDrag(Vector3 position, ParameterType parameterType, PointerEventData eventData)
		{
			// Analytics is logged only when the type definitions are loaded and include this type;
			// the parameter is created either way.
			if (ParameterFactory.Instance.ParameterTypeDefinitions != null && ParameterFactory.Instance.ParameterTypeDefinitions.ContainsKey(parameterType)) {
				AnalyticsLogger.Instance.LogApplicationEvent ("Added Parameter to canvas: " + ParameterFactory.Instance.ParameterTypeDefinitions [parameterType].DisplayNameEnglish);
			}

			ParameterBlockView newParameter = AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView (ParameterFactory.Instance.CreateParameter (parameterType));
			newParameter.transform.SetParent (ProgrammingCanvas.Instance.Content.transform, false);
			if (( newParameter) != null)
			{
				InitiateItemDrag(position, 
					newParameter.gameObject,
					newParameter.gameObject.GetComponent<ParameterBlockView>(), eventData);
			}
			else
			{
				Debug.LogError ("Tried to initiate parameter block but failed");
			}
		}
			
		private void CreateInstructionViewFromInstructionType(InstructionType instructionType, out InstructionView instructionView, out InstructionBlockView instructionBlockView)
		{
			GameObject newGameObject = AppManager.Instance.InstructionViewFactory.CreateView (instructionType);

			instructionView = newGameObject.GetComponent<InstructionView> ();

			instructionBlockView = AppManager.Instance.InstructionBlockViewFactory.CreateInstructionBlockView (
				instructionView, instructionType);
			
			newGameObject.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
		}

		public void InitiateInstructionDrag(Vector3 position, InstructionType instructionType, PointerEventData eventData)
		{
			// Same analytics rule as for parameters, keyed by instruction type.
			if (InstructionFactory.Instance.InstructionTypeDefinitions != null && InstructionFactory.Instance.InstructionTypeDefinitions.ContainsKey(instructionType)) {
				AnalyticsLogger.Instance.LogApplicationEvent ("Added Block to canvas: " + InstructionFactory.Instance.InstructionTypeDefinitions[instructionType].DisplayNameEnglish);
			}

			InstructionView instructionView;
			InstructionBlockView instructionBlockView;
			CreateInstructionViewFromInstructionType (instructionType, out instructionView, out instructionBlockView);

			// For types that attach a default parameter, the parameter object is taken from the
			// instruction and the instruction's slot is cleared before the factory receives that
			// object to build its view.
			if (instructionBlockView.Instruction.InstructionTypeDefinition.AttachDefaultParameter) {
				Parameter defaultParameter = instructionBlockView.Instruction.Parameter as Parameter;
				instructionBlockView.Instruction.Parameter = null;
				AppManager.Instance.InstructionBlockViewFactory.AttachDefaultParameterView (instructionBlockView.Instruction, defaultParameter);
			}
			
			if (instructionBlockView != null && instructionView != null)
			{
				InitiateItemDrag(position, 
					instructionView.gameObject,
					instructionBlockView, eventData);
			}
			else
			{
				Debug.LogError ("Tried to initiate instruction block but failed");
			}
		}

		public void InitiateCommentDrag(Vector3 position, PointerEventData eventData)
		{
			AnalyticsLogger.Instance.LogApplicationEvent ("Added Comment Bubble to canvas");

			CommentBlockView newComment = AppManager.Instance.CommentBlockViewFactory.CreateCommentBlockView();

			newComment.transform.SetParent (ProgrammingCanvas.Instance.Content.transform, false);
			if ((newComment) != null)
			{
				InitiateItemDrag(position, 
					newComment.gameObject,
					newComment, eventData);
			}
			else
			{
				Debug.LogError ("Tried to initiate comment block but failed");
			}
		}

		/// <summary>
		/// Places the block at the pointer plus its InitialDragPoint offset and marks it in
		/// eventData as the pressed, entered and dragged object. It then selects the block and
		/// sends pointer-down followed by begin-drag, so a block spawned from a palette continues
		/// the pointer's current drag.
		/// </summary>
		private void InitiateItemDrag(Vector3 position, GameObject newObject, BlockView blockView, PointerEventData eventData)
		{
			// Unity's bool conversion treats a null or destroyed GameObject as false.
			if (newObject)
			{
				//NOTE: Weird behaviour when one use begin drag and end drag on same frame
				//Snap Rule manager wont clear the drag. So items wont snap.
				blockView.SetPositionInstantly (new Vector2(position.x, position.y) + blockView.DragAndDrop.InitialDragPoint);

				eventData.dragging = true;
				eventData.pointerDrag = blockView.gameObject;
				eventData.pointerPress = blockView.gameObject;
				eventData.pointerEnter = blockView.gameObject;
				EventSystem.current.SetSelectedGameObject (blockView.gameObject);
				ExecuteEvents.Execute<IPointerDownHandler>(blockView.gameObject, eventData, ExecuteEvents.pointerDownHandler);
				ExecuteEvents.Execute<IBeginDragHandler>(blockView.gameObject, eventData, ExecuteEvents.beginDragHandler);
			}
		}

	}
}
