/*
 * Handles pointer input on a lobby project tile. A short tap opens the project, and holding for
 * over a second without dragging shows the delete and duplicate buttons and puts the project ID in
 * place of the date. Drag events are forwarded to the enclosing scroll view, so the list can still
 * scroll when a drag starts on a tile. Hovering tints the tile and both previews.
 */
using Consts = UI.Consts;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI.Lobby
{
    public class LobbyProjectButton : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler {
        /// <summary>
        /// Seconds the pointer must stay down, measured in real time, before a long press fires.
        /// </summary>
        private const float LongPressTimeout = 1.0f;
        #region properties
        public LobbyProject LobbyProject;
        public Button ButtonClose;
        public Button ButtonDuplicate;
        public Text Title;
        public Text Date;
        public Image Image;
        /// <summary>
        /// These flags are shared by the pointer, drag and Update handlers. A long press fires only
        /// while the pointer is down and no drag is in progress, and a tap opens the project only
        /// if neither a long press nor a drag happened.
        /// </summary>
        private bool pointerDown = false;
        private bool longPressed = false;
        private bool isDragging = false;
        private float lastPress = -1.0f;
        ScrollRect scrollingContent;
        #endregion

        #region methods

        void Start()
        {
            // The scroll view is found among the parents as a CustomScrollRect; the drag handlers
            // below need it.
            scrollingContent = GetComponentInParent<CustomScrollRect>();
        }

        void Update()
        {
            // to enable long press functionality
            if (pointerDown && !isDragging && Time.realtimeSinceStartup - lastPress > LongPressTimeout)
            {
                    // This check makes the long press fire once per hold, not on every frame after
                    // the timeout.
                    if (!longPressed)
                    {
                        longPressed = true;
                        OnLongPress();
                    }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Image.color = Color.white;
            this.LobbyProject.CanvasPreview.color = Color.white;
            this.LobbyProject.SDTPreview.color = Color.white;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Image.color = Consts.LobbyButtonHighlightColor;
            this.LobbyProject.CanvasPreview.color = Consts.LobbyButtonHighlightColor;
            this.LobbyProject.SDTPreview.color = Consts.LobbyButtonHighlightColor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The lobby manager is notified before timing starts, so other tiles can react to this
            // press.
            LobbyManager.Instance.LobbyProjectButtonClicked (this);
            lastPress = Time.realtimeSinceStartup;
            pointerDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing after a long press or a drag does not open the project. Both flags reset
            // on release, but isDragging resets only in OnEndDrag.
            if (!longPressed && !isDragging) {
                this.LobbyProject.LoadProject ();
            }
            longPressed = false;
            pointerDown = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The event is sent to the scroll view by message, so it scrolls as if the drag had
            // started on it. Unrestricted movement is used while dragging.
            scrollingContent.SendMessage("OnBeginDrag", eventData);
            scrollingContent.movementType = ScrollRect.MovementType.Unrestricted;
            this.isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnEndDrag", eventData);
            this.isDragging = false;
            // Elastic movement is restored after the drag so the list springs back into its
            // bounds.
            scrollingContent.movementType = ScrollRect.MovementType.Elastic;
        }

        public void OnDrag(PointerEventData eventData)
        {
            scrollingContent.SendMessage("OnDrag", eventData);
        }

        private void OnLongPress()
        {
            SetLongPressState (true);
        }

        public void Delete()
        {
            this.LobbyProject.DeleteProject (this);
        }

        public void Duplicate()
        {
            this.LobbyProject.DuplicateProject ();
            // After duplicating, the tile leaves long-press mode and shows the date again.
            SetLongPressState (false);
        }

        public void SetLongPressState(bool state)
        {
            // The date is shown only when not in long-press mode; while active, the project ID
            // takes its place.
            this.LobbyProject.SetProjectDate (!state);
            ButtonClose.gameObject.SetActive (state);
            ButtonDuplicate.gameObject.SetActive (state);
        }
        #endregion
    }
}
