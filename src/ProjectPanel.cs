/*
 * Lays out the lobby's project grid so the cells fit the canvas width with at least a minimum gap
 * between them, then sizes the content panel tall enough for every row. The layout is recomputed
 * whenever the resolution manager reports a new screen size, and can also be triggered directly. A
 * pointer press anywhere on the panel tells the lobby manager to reset all button states.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProjectPanel : MonoBehaviour, IPointerDownHandler 
{
	#region properties
	private const int minimumCellSpacing = 42;

	public GridLayoutGroup GridLayoutGroup;
	public RectTransform canvasRectTransform;
	public RectTransform ContenRectTransform;
	/// <summary>
	/// Number of cells per row from the last layout pass; it is zero until
	/// UpdateContentWidthAndHeight has run.
	/// </summary>
	public int CurrentWidthCount;
	#endregion

	#region methods
	public void OnPointerDown (PointerEventData eventData)
	{
		LobbyManager.Instance.ResetAllButtonStates ();
	}

	// Use this for initialization
	void Start () 
	{
		// The subscription is removed in OnDestroy, so the manager does not keep calling into a
		// destroyed panel.
		ScreenResolutionManager.Instance.OnScreenResolutionChanged += OnScreenResolutionChanged;
	}

    void OnDestroy()
    {
        // The manager may already be gone during scene teardown, so it is checked before
        // unsubscribing.
        if(ScreenResolutionManager.Instance)
        {
            ScreenResolutionManager.Instance.OnScreenResolutionChanged -= OnScreenResolutionChanged;
        }
    }

	void OnScreenResolutionChanged (int newWidth, int newHeight)
	{
		UpdateContentWidthAndHeight ();
	}

	public void UpdateContentWidthAndHeight()
	{
		// If no canvas was assigned, it is looked up by tag and kept for later calls; if none is
		// found, the layout is left unchanged.
		if (!canvasRectTransform) {
			canvasRectTransform = GameObject.FindGameObjectWithTag (TagManager.PaletteCanvas).GetComponent<RectTransform> ();
		}

		if (canvasRectTransform) {
			float availableWidth = canvasRectTransform.sizeDelta.x - GridLayoutGroup.padding.left - GridLayoutGroup.padding.right;
			float cellSize = GridLayoutGroup.cellSize.x;

			//calculates current width count for all projects (including "new  project button")
			CurrentWidthCount = Mathf.FloorToInt (availableWidth / cellSize);

			//calculate remaining space
			float remainingSpace = availableWidth % cellSize;
			// The leftover width is spread over the gaps between cells, and there is one fewer gap
			// than cells. Example: an available width of 1000 with a cell width of 200 gives 5
			// cells with 0 leftover, so the spacing is 0.
			int centerSpaceIndex = CurrentWidthCount - 1;

			//calculate grid spacing
			float gridSpacing = remainingSpace / ((float)centerSpaceIndex);

			//if spacing is smaller than allowed minimum spacing, reduce number of projects in a line
			if (gridSpacing < minimumCellSpacing) {
				// Dropping one cell frees a full cell's width for the gaps. In the example, 4
				// cells leave 200 over 3 gaps, about 66.7, which is above the 42 minimum. Only one
				// cell is ever dropped.
				CurrentWidthCount = CurrentWidthCount - 1;
				remainingSpace = availableWidth - CurrentWidthCount * cellSize;
				gridSpacing = remainingSpace / ((float)(CurrentWidthCount - 1));
			}

			// Only the horizontal spacing is recalculated; the vertical spacing keeps its
			// configured value.
			GridLayoutGroup.spacing = new Vector2 (gridSpacing, GridLayoutGroup.spacing.y);

			//calculate height
			int currentHeightCount = Mathf.CeilToInt ((float)(LobbyManager.Instance.lobbyButtons.Count + 1) / (float)CurrentWidthCount);
			float contentHeight = currentHeightCount * GridLayoutGroup.cellSize.y + (currentHeightCount - 1) * GridLayoutGroup.spacing.y + GridLayoutGroup.padding.top + GridLayoutGroup.padding.bottom;

			//set panel height
			ContenRectTransform.sizeDelta = new Vector2(ContenRectTransform.sizeDelta.x, contentHeight);
		}
	}
	#endregion
}
