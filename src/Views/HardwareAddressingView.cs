/*
 * Builds a grid of background cells for a hardware port and places an index image on the cell that
 * matches the port's hub and connector side. DrawView creates the rows and columns under the child
 * VerticalLayoutGroup and stores the size of one cell. MoveIndexImage reads those stored sizes to
 * compute the image's offset. Setting Port repositions the image at once, OnEnable redraws and
 * repositions when a port is set, and a tap raises DidSingleTap.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Hardware;

namespace Views
{
	public class HardwareAddressingView:MonoBehaviour
	{
		/// <summary>
		/// Gap between cells and between rows; it also enters the cell size and the step the index
		/// image moves by.
		/// </summary>
		private const float PanelSpacing = 1f;

		public Image IndexImage;

		private HorizontalLayoutGroup horizontalLayoutGroup;
		/// <summary>
		/// These are only defaults; DrawView overwrites noOfRows from the port's connector side
		/// when it builds the grid, replacing any value set through NoOfRows.
		/// </summary>
		private int noOfRows = 2;
		private int noOfColumns = 3;
		/// <summary>
		/// Width and height of one cell as last computed by DrawView; they stay 0 until a grid has
		/// been built with a port set, and MoveIndexImage multiplies by them.
		/// </summary>
		private float singleHardwarePanelSizeDeltaX;
		private float singleHardwarePanelSizeDeltaY;

		public event EventHandler DidSingleTap;

		public int NoOfRows
		{
			get{ return noOfRows; }
			set{ noOfRows = value; }
		}

		public int NoOfColumns
		{
			get{ return noOfColumns; }
			set{ noOfColumns = value; }
		}

		private HardwarePort port;

		public HardwarePort Port
		{
			get{ return port; }
			set
			{
				// The image is moved on every assignment, including null, in which case
				// MoveIndexImage does nothing.
				port = value;
				MoveIndexImage();
			}
		}
			
		void OnEnable()
		{
			if (Port != null) {
				DrawView();
				MoveIndexImage();
			}
		}

		void Awake()
		{
			// Before a port is assigned this draws nothing, since DrawView requires Port; OnEnable
			// draws again once a port exists.
			DrawView();
		}

		public void DrawView()
		{
			RectTransform ownRectTransform = GetComponent<RectTransform>();
			VerticalLayoutGroup verticalLayoutGroup = gameObject.GetComponentInChildren<VerticalLayoutGroup>();

			// Building happens only when a port is set and the vertical group has no
			// HorizontalLayoutGroup child yet, so repeated calls from OnEnable neither add rows
			// twice nor recompute the cell sizes.
			if (Port != null && verticalLayoutGroup.GetComponentInChildren<HorizontalLayoutGroup>() == null) {
				// Internal connector sides get a single row, every other side gets two.
				if (Port != null && Port.ConnectorSide != HardwarePort.HardwarePortHubConnectorSide.Internal) {
					noOfRows = 2;
				} else {
					noOfRows = 1;
				}

				verticalLayoutGroup.spacing = PanelSpacing;

				for (int row = 0; row < noOfRows; row++) {
					GameObject horizontalGroupGameObject = new GameObject ("HorizontalGroup" + row);

					horizontalLayoutGroup = horizontalGroupGameObject.AddComponent<HorizontalLayoutGroup> ();
					horizontalLayoutGroup.spacing = PanelSpacing;

					horizontalGroupGameObject.transform.SetParent (verticalLayoutGroup.transform, false);
					horizontalLayoutGroup.transform.localPosition = Vector3.zero;

					for (int col = 0; col < noOfColumns; col++) {
						GameObject indexPanel = new GameObject ("IndexPanel1" + col);
						RectTransform indexPanelRectTransform = indexPanel.AddComponent<RectTransform> ();

						Image backgroundImage = indexPanel.AddComponent<Image> ();
						backgroundImage.sprite = ApplicationSpriteManager.Instance.Load("HWAddressingCellBackground");
						backgroundImage.type = Image.Type.Sliced;

						indexPanel.transform.SetParent (horizontalLayoutGroup.transform, false);
						indexPanel.transform.localPosition = Vector3.zero;
					}
				}

				// Each spacing total adds 2 to the gaps between cells. Example: a 100 by 50 view
				// with 3 columns and 2 rows gives totalX = 2 + 2 = 4 and totalY = 1 + 2 = 3, so a
				// cell is (100 - 4) / 3 = 32 wide and (50 - 3) / 2 = 23.5 high.
				float totalPanelSpacingX = (noOfColumns == 1 ? 0f : (noOfColumns - 1) * PanelSpacing) + 2f;
				float totalPanelSpacingY = (noOfRows == 1 ? 0f : (noOfRows - 1) * PanelSpacing) + 2f;
				singleHardwarePanelSizeDeltaX = (ownRectTransform.sizeDelta.x - totalPanelSpacingX) / noOfColumns;
				singleHardwarePanelSizeDeltaY = (ownRectTransform.sizeDelta.y - totalPanelSpacingY) / noOfRows;
			} 
		}

		// somehow UnityEvents assigning OnPointerDown(BaseEventData eventData) from InputField does not work. Have to reimplement here.
		public void OnPointerDown(BaseEventData eventData)
		{
			// The event data is ignored; every pointer-down becomes one DidSingleTap with empty
			// arguments.
			OnSingleTap(EventArgs.Empty);
		}

		private void MoveIndexImage()
		{
			if (Port != null) {
				// Hub picks the column offset: One moves one cell plus spacing to the left, Two
				// stays at the view's own x, Three moves one cell plus spacing to the right.
				// Connector side picks the row offset: Left and Internal move down half a row
				// step, Right one and a half. Each offset goes through
				// TranslateVectorToCanvasVector before being added to the world position. A hub
				// other than these three leaves sprite and position unchanged without a warning.
				switch (Port.Hub) {
				case HardwarePort.HardwarePortHub.One:
					switch (Port.ConnectorSide) {
					case HardwarePort.HardwarePortHubConnectorSide.Left:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_11");

						// Example: with 32 by 23.5 cells the local offset is (-(32 + 1), -(23.5 +
						// 1) * 0.5) = (-33, -12.25).
						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector ((-1f) * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
							+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Right:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_12");

						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector ((-1f) * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
							+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Internal:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_11");

						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector ((-1f) * Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
							+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					default:
						Debug.LogWarning ("Unsupported connector side when determining hardware addressing image index position");
						break;
					} 
					break;
				case HardwarePort.HardwarePortHub.Two:
					switch (Port.ConnectorSide) {
					case HardwarePort.HardwarePortHubConnectorSide.Left:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_21");

						IndexImage.transform.position = transform.position + Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Right:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_22");

						IndexImage.transform.position = transform.position + Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Internal:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_21");

						IndexImage.transform.position = transform.position + Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					default:
						Debug.LogWarning ("Unsupported connector side when determining hardware addressing image index position");
						break;
					} 
					break;
				case HardwarePort.HardwarePortHub.Three:
					switch (Port.ConnectorSide) {
					case HardwarePort.HardwarePortHubConnectorSide.Left:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_31");

						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
								+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Right:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_32");

						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
								+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 1.5f);
						break;
					case HardwarePort.HardwarePortHubConnectorSide.Internal:
						IndexImage.sprite = ApplicationSpriteManager.Instance.Load ("hw_adr_31");

						IndexImage.transform.position = transform.position 
							+ Managers.ViewManager.TranslateVectorToCanvasVector (Vector3.right * (singleHardwarePanelSizeDeltaX + PanelSpacing) 
								+ Vector3.down * (singleHardwarePanelSizeDeltaY + PanelSpacing) * 0.5f);
						break;
					default:
						Debug.LogWarning ("Unsupported connector side when determining hardware addressing image index position");
						break;
					} 
					break;
				default:
					break;
				}
			}
		}

		public void OnSingleTap(EventArgs e)
		{
			// Copying the delegate first means the null test and the call use the same subscriber
			// list.
			EventHandler handler = DidSingleTap;
			if (handler != null)
				handler (this, e);
		}
	}
}
