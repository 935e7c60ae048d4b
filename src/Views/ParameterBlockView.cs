/*
 * Presents one Parameter as a small block under an instruction and keeps its text, mode icon and
 * hardware port view in step with the model. Initialize binds this view as the parameter's
 * listener and creates a hidden hardware addressing view. The IParameterListener callbacks then
 * refresh the text, character limit, port and icon. A single tap toggles modes or opens a keyboard
 * or adorner, depending on the parameter type and the owning instruction's format. A long press
 * shows the port view, and the notification methods reparent the block and its ghost when the
 * owning instruction is removed or added.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Views.Ghosts;
using Model;
using Managers;
using Messaging;
using Hardware;
using UI;
using System.Text.RegularExpressions;

namespace Views {
	public class ParameterBlockView : BlockView, IParameterListener
	{
		public GameObject HardwareAddressingViewPrefab;

		public Text Text;

		public Transform HardwareAddressingTouchPoint;

		private int changeCounter;
		/// <summary>
		/// ShrinkAndDestroy samples this curve from 0 to 1, and its values set the uniform local
		/// scale while the block shrinks away.
		/// </summary>
		public AnimationCurve DestroyAnimationSize = new AnimationCurve();

		//--------------------------------------------------
		// PUBLIC PROPERTIES
		//--------------------------------------------------

		public override float TopWhiteSpace {
			get {
				return 5f / PPUScale;
			}
		}
		
		public override float BottomWhitespace
		{
			get { return (PixelMeasureFactor * 22f) / PPUScale; }
		}
		
		public Parameter Parameter { get; private set; }
		
		private HardwareAddressingView HardwareAddressingView {
			get; 
			set;
		}

		public override void OnDestroy(){
			base.OnDestroy();
		
			// The parameter's port is cleared whenever its view is destroyed.
			if (Parameter != null && Parameter.Port != null) {
				Parameter.Port = null;
			}
		}

		//--------------------------------------------------
		// PUBLIC METHODS
		//--------------------------------------------------
		
		public override void PostFactoryInitialize () {
			base.PostFactoryInitialize();
		}
	
		protected override void ConfigureDynamicColliders () {
			base.ConfigureDynamicColliders ();

			// Parameter blocks keep no side triggers, so the left and right colliders made by the
			// base class are removed. Destroy takes effect at the end of the frame.
			if (LeftCollider != null) { 
				Destroy (LeftCollider.gameObject);
			}
			if (RightCollider != null) { 
				Destroy (RightCollider.gameObject);
			}
		}
		
		public void Initialize(Parameter parameter) {
			Initialize();
			Parameter = parameter;
			Parameter.ParameterListener = this;
			// The initial text is shown in shortened form; see UpdateViewText.
			UpdateViewText(Parameter.Value, true);
			
			// The addressing view is created at the block's position, then hidden and parented to
			// the touch point until a long press activates it.
			GameObject hardwareAddressingViewGameObject = Instantiate(HardwareAddressingViewPrefab, transform.position, transform.rotation) as GameObject;

			UpdateInputFieldCharacterLimit();

			if (hardwareAddressingViewGameObject != null)
			{
				hardwareAddressingViewGameObject.SetActive(false);
				HardwareAddressingView = hardwareAddressingViewGameObject.GetComponent<HardwareAddressingView>();
				HardwareAddressingView.transform.SetParent(HardwareAddressingTouchPoint.transform);
				HardwareAddressingView.transform.localPosition = Vector3.zero;
				HardwareAddressingView.Port = Parameter.Port;
				// Taps on the addressing view toggle the parameter's port through
				// HardwareAddressingViewWasSingleTapped.
				HardwareAddressingView.DidSingleTap += HardwareAddressingViewWasSingleTapped;
			}
			else
			{
				Debug.LogError("Failed to instantiate HardwareAddressingView");
			}
		}
		
		public void OnInputTextEndEdit(string value) {
			// Stores the edited value, shows it shortened and hides the selection highlight. When
			// BTKeyboardDetectionManager exists, it is made first responder again.
			SetParameterValue(value);
			UpdateViewText(value, true);
			SelectionHighlighter.Instance.Hide (this);

			if (AppManager.Instance.BTKeyboardDetectionManager != null) {
				AppManager.Instance.BTKeyboardDetectionManager.BecomeFirstResponder (true);
			}
		}
			
		public void SetParameterValue(string value) {
			Parameter.Value = value;

			if (InputField) {
				// After the value is set, the field stays disabled until ShowKeyboard enables it
				// again.
				InputField.enabled = false;
			}
		}
		
		//--------------------------------------------------
		// PROTECTED METHODS
		//--------------------------------------------------

		public override float TotalVisualSizeX() {
			// A parameter block's width never includes neighbours; it is always its initial visual
			// width.
			return OwnInitialVisualSizeX;
		}

		public override GhostView GetGhostRepresentation () {
			return Ghost;
		}
		
		//--------------------------------------------------
		// ADDITIONAL LOGIC
		//--------------------------------------------------
		
		public void OnChangeValue(string value) {
			UpdateViewText(value, false);
		}
			
		// Parameter.Instruction NotificationCenter receive
		public void OnPreInstructionRemove() {
			// Drops the instruction view's back-reference first. It then moves the block to the
			// canvas content and its ghost to the shared ghost container, so neither stays
			// parented under the instruction.
			if (Parameter.Instruction != null && Parameter.Instruction.View && Parameter.Instruction.View.InstructionView) {
				Parameter.Instruction.View.InstructionView.ParameterBlockView = null;
			}
			
			Parameter.View.SetParentTransform(ProgrammingCanvas.Instance.Content.transform);
			Ghost.transform.SetParent(ProgrammingCanvas.Instance.GhostContainer.transform, false);
		}

		public void OnPostInstructionAdded() {
			// This reverses OnPreInstructionRemove: the block registers with the instruction view,
			// is parented and snapped instantly to the bottom attach point, and nests its ghost in
			// the instruction's ghost.
			if (Parameter.Instruction.View && Parameter.Instruction.View.InstructionView) {
                Parameter.Instruction.View.InstructionView.ParameterBlockView = this;
				SetParentTransform(Parameter.Instruction.View.BottomAttachPoint);
				SetPositionInstantly(Parameter.Instruction.View.BottomAttachPoint.position);
				Ghost.transform.SetParent(Parameter.Instruction.View.InstructionView.GetGhostRepresentation().transform);
			}
		}
		
		public void OnDetachedAndDestroy() {
			StartCoroutine(ShrinkAndDestroy());
		}
		
		IEnumerator ShrinkAndDestroy() {
			float progress = 0;
			while (progress < 1) {
				// The shrink runs over 3 × SnapSpeedInSeconds, for example 0.6 s when the snap
				// speed is 0.2 s. The object is destroyed on the frame after progress reaches 1.
				progress = Mathf.Clamp01(progress + Time.deltaTime / (3f * Consts.SnapSpeedInSeconds));
				transform.localScale = Vector3.one * DestroyAnimationSize.Evaluate(progress);
				yield return null;
			}
			
			Destroy(gameObject);
		}
		
		private void UpdateViewText(string value, bool concatinateString) {
			string valueToLocalize = value;

			// A null value leaves both the input field and the label unchanged.
			if (valueToLocalize != null) {
				// Shorten long values, unless they contain surrogate characters.
				if(concatinateString && valueToLocalize.Length >= 6 && !Regex.Match(valueToLocalize, "\\p{Cs}").Success){
					// For example, "Distance" (8 characters) becomes "Dista..", while values of 5
					// or fewer characters stay whole. Skipping values with surrogates means a
					// surrogate pair is never cut at index 5.
					valueToLocalize = valueToLocalize.Substring(0, 5) + "..";
				}

				// The input field gets the plain string, while the label gets LanguageManager's
				// left-to-right compensated form.
				LanguageManager.LocalizedString localizedString = LanguageManager.CompensateLeftToRight (valueToLocalize);

				if (InputField != null) {
					InputField.text = valueToLocalize;
				}
				
				if (Text != null) {
					Text.text = localizedString.Value;
				}
			}
		}

		public override void UpdateGhostPosition () {
			// The ghost simply follows the block's world position.
			if (ghostRectTransform) {
				ghostRectTransform.position = transform.position;
			}
		}
		
		//--------------------------------------------------
		// INTERFACE IMPLEMENTATIONS
		//--------------------------------------------------
		
		// IParameterListener
		public void DidChangeValue(string value) {
			// Value changes from the model show the shortened form, while OnChangeValue shows the
			// value in full.
			UpdateViewText(value, true);
		}
		
		public void DidChangeParameterFormat(ParameterFormat parameterFormat) {
			UpdateInputFieldCharacterLimit();
		}

		private void UpdateInputFieldCharacterLimit() {
			if (InputField != null) {
				InputField.characterLimit = 0; // No character limit, since we limit after the "..".
			}
		}
		
		public void DidChangePort(HardwarePort port) {
			// Nothing happens before Initialize has created the view. A null port hides the view
			// and announces the change; any other port is handed to the view.
			if (HardwareAddressingView != null) {

				if (port == null)
				{
					DeactivateParameterHardwareAddressingView();
					return;
				}

				HardwareAddressingView.Port = port;
			}
		}
		
		public void DidChangeMode(string mode) {			
			// The factory registers a sprite under each mode name; an unknown mode leaves the icon
			// unchanged.
			if (ModeImages != null && ModeImages.ContainsKey(mode)) {
				IconImage.sprite = ModeImages[mode];
			}
		}
		
		//--------------------------------------------------
		// EVENT LOGIC
		//--------------------------------------------------

		private void ShowKeyboard(BaseEventData eventData) {
			// Shows the full value for editing and positions the highlight. It then enables the
			// field with the caret at the end, forwards the pointer-down event to the field and
			// starts WaitForKeyboardAndAnimateBlockIntoView.
			UpdateViewText(Parameter.Value, false);

			SelectionHighlighter.Instance.SetPosition(this);
			InputField.enabled = true;
			InputField.MoveTextEnd(false);
			ExecuteEvents.Execute(InputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
			StartCoroutine (WaitForKeyboardAndAnimateBlockIntoView ());
		}

		
		private void ShowAdorner(BaseEventData eventData) {
			AdornerManager.Instance.ShowAdornerBasedOnParameter(eventData, Parameter);
		}
		
		public override void DidSingleTap (BaseEventData eventData) {
			// Any modes mean a tap only toggles them. Otherwise, when the block is attached to an
			// instruction, text and number inputs follow the instruction's format: String opens
			// the keyboard, and Float, NaturalInteger or PositiveFloat open the adorner. Detached
			// blocks fall back to their own type.
			if (Parameter.Modes != null && Parameter.Modes.Length > 0) {
				Parameter.ToggleModes ();
			} else {
				
				if (Parameter.Instruction != null) {
					if (Parameter.ParameterTypeDefinition.ParameterType == ParameterType.TextInput || Parameter.ParameterTypeDefinition.ParameterType == ParameterType.NumberInput) {
						if (Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.String) {
							ShowKeyboard(eventData);
						} else if (Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.Float || Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.NaturalInteger || Parameter.Instruction.InstructionTypeDefinition.ParameterFormatDefinition.SupportedFormat == ParameterFormat.PositiveFloat) {
							ShowAdorner(eventData);
						}
						
						// The method returns even when no format matched, so the type-based
						// fallback below is reached only by other types or by detached parameters.
						return;
					}
				}
				
				if(Parameter.ParameterTypeDefinition.ParameterType == ParameterType.TextInput) {
					ShowKeyboard(eventData);
				} else if (Parameter.ParameterTypeDefinition.ParameterType == ParameterType.NumberInput) {
					ShowAdorner(eventData);
				}
			}
		}
		
		public override void OnLongPress() {
			// Only hardware-sensible parameters react, and only while the addressing view is
			// hidden.
			if(Parameter.IsHardwareSensible && !HardwareAddressingView.gameObject.activeSelf) {
				
				ActivateParameterHardwareAddressingView();
			}
		}
		
		private void ActivateParameterHardwareAddressingView()
		{
			// A parameter without a port is given the hub One, left-side port before the view is
			// shown.
			if (Parameter.Port == null)
			{
				Parameter.Port = new HardwarePort(HardwarePort.HardwarePortHub.One, HardwarePort.HardwarePortHubConnectorSide.Left);
			}
			
			HardwareAddressingView.Port = Parameter.Port;
			HardwareAddressingView.gameObject.SetActive(true);
			// Other listeners are told the view is shown;
			// DeactivateParameterHardwareAddressingView sends false.
			NotificationCenter.Instance.OnHardwareAddressingViewChange(new NotificationCenter.HardwareAddressingViewChangeEventArgs(true));
		}
		
		private void DeactivateParameterHardwareAddressingView()
		{
			HardwareAddressingView.gameObject.SetActive(false);
			NotificationCenter.Instance.OnHardwareAddressingViewChange(
				new NotificationCenter.HardwareAddressingViewChangeEventArgs(false));
		}

		private void HardwareAddressingViewWasSingleTapped(object sender, EventArgs e)
		{
			HardwareAddressingView hardwareAddressingView = sender as HardwareAddressingView;
			
			// Taps from any addressing view other than this block's own are ignored.
			if (hardwareAddressingView != null && Parameter != null && hardwareAddressingView.Equals(HardwareAddressingView))
			{
				Parameter.TogglePort();
			}
		}
	}
}
