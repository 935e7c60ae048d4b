using UnityEngine;
using Views;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI {
	/// <summary>
	/// Custom scroll rect.
	/// </summary>
	public class CustomScrollRect : ScrollRect {

		/// <summary>
		/// The rect transform.
		/// </summary>
		private RectTransform rectTransform;

		/// <summary>
		/// Gets or sets the selected palette view.
		/// </summary>
		/// <value>The selected palette view.</value>
		public PaletteView SelectedPaletteView { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the view was instantiated.
		/// </summary>
		/// <value><c>true</c> if instantiated view; otherwise, <c>false</c>.</value>
		public bool InstantiatedView { get; set; }

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake() {
			base.Awake();
			rectTransform = transform as RectTransform;
		}

		/// <summary>
		/// Raises the drag event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public override void OnDrag(PointerEventData eventData) {
			// Ignore drag if we've already spawned a real block for this drag
			if (!InstantiatedView)
				base.OnDrag(eventData);

			Vector3 screenPos = Utils.PositionHelper.GetTouchPosition();
			if (SelectedPaletteView != null
			    && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform,
			                                                          new Vector2 (screenPos.x, screenPos.y),
			                                                          Camera.main)
			    // Don't spawn me on top of my chronological brethren
			    && !PanelContainer.Instance.ContainsPoint(new Vector2(screenPos.x, screenPos.y))) {
				screenPos = Camera.main.ScreenToWorldPoint(screenPos);
				SelectedPaletteView.InstantiateView(screenPos, eventData);
				SelectedPaletteView = null;
				InstantiatedView = true;
				// Bit of a hack to cause a pseudo click event
				ExecuteEvents.Execute<IPointerUpHandler>(gameObject, eventData, ExecuteEvents.pointerUpHandler);
			}
		}
	}
}
