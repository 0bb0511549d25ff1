using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Singleton that shows the dragged item's icon under the pointer and calls a drop callback when
/// the drag ends.
/// </summary>
public class PointerManager : MBSingletonGlobal<PointerManager> {

	#region Variables

	public delegate void EndDragMethod(Vector2 screenPosition);    // Delegate for drag and drop data
	public ItemData ItemData { get { return itemData; } }           // Item data
	public bool IsActive { get { return isActive; } }               // Drag and drop check

	[SerializeField] private Image pointerBorder;                   // Reference to the pointer border
	[SerializeField] private Color defaultColor;                    // Default border color
	[SerializeField] private Color constructionColor;               // Color to show when on a construction zone

	private EndDragMethod endMethodDelegate;                        // Method to do at the end of the drag (drop)
	private Image pointerIcon;                                      // Reference to the pointer icon
	private ItemData itemData;                                      // Data of the item currently dragging
	private bool isActive;                                          // Item currently been dragged
	private PointerEventData eventData;                             // Reference to the event data (Drag)

	#endregion

	#region Unity Functions

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {

		// Init assets
		pointerBorder.enabled = false;
		// The icon must be the first child of the border object; GetChild(0) throws if the border
		// has no children.
		pointerIcon = pointerBorder.transform.GetChild(0).GetComponent<Image>();
		pointerIcon.enabled = false;
		isActive = false;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {

		// The drag is driven by polling: the drop is detected here when eventData.dragging turns
		// false, not by a drag-end event.
		if (isActive && eventData != null) {

			// Check if the pointer is on a construction zone
			CheckDropZone();

			if (eventData.dragging) {
                
				// Set pointer position to the pointer event data
				pointerBorder.transform.position = eventData.position;
			} else {

				// End the drag
				EndDrag(eventData.position);
			}
		}
	}
	#endregion

	#region Methods

	/// <summary>
	/// Begin the drag.
	/// </summary>
	/// <param name="eventData">Pointer event data.</param>
	/// <param name="itemData">Item data.</param>
	/// <param name="endMethod">End method delegate.</param>
	public void BeginDrag(PointerEventData eventData, ItemData itemData, EndDragMethod endMethod) {

		// Only one drag at a time; a BeginDrag while active is ignored, keeping the first drag's
		// item and callback.
		if (isActive) {
			return;
		}

		// Set item data
		this.itemData = itemData;

		// Set pointer icon
		pointerIcon.sprite = itemData.item.itemIcon;

		// Set event data
		this.eventData = eventData;

		// Set end method delegate
		endMethodDelegate = endMethod;

		// Set pointer position at the mouse
		pointerBorder.transform.position = eventData.position;
		pointerBorder.enabled = true;
		pointerIcon.enabled = true;

		isActive = true;
	}

	/// <summary>
	/// Cancels the current drag.
	/// </summary>
	public void CancelCurrentDrag() {

		// Unlike EndDrag, cancelling never invokes the drop callback.
		endMethodDelegate = null;
		eventData = null;
		itemData = null;

		pointerBorder.enabled = false;
		pointerIcon.enabled = false;

		isActive = false;
	}

	/// <summary>
	/// End the drag.
	/// </summary>
	/// <param name="screenPosition">Screen position.</param>
	private void EndDrag(Vector2 screenPosition) {

		// Delegate
		if (endMethodDelegate != null) {
			// The callback runs before the reset, so inside it ItemData and IsActive still
			// describe the drag being dropped.
			endMethodDelegate(screenPosition);
		}

		// Reset data
		endMethodDelegate = null;
		eventData = null;
		itemData = null;

		// Disable pointer
		pointerBorder.enabled = false;
		pointerIcon.enabled = false;

		isActive = false;
	}

	/// <summary>
	/// Checks if the pointer is on a construction zone.
	/// </summary>
	private void CheckDropZone() {

		// Send a raycast to see if the pointer is above a construction zone
		Ray ray = CameraManager.Instance.CurrentCamera.ScreenPointToRay(eventData.position);
		RaycastHit hit;

		// Set up the layer mask so the raycast only return the construction zone layer
		LayerMask layerMask = (1 << LayerMask.NameToLayer("ConstructionZone"));

		// Raycast perform, look at the construction zone layer
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {

			// Search for a construction zone
			Transform parent = hit.collider.transform;
			ConstructionZone zone = null;
			// Walk up from the hit collider so a ConstructionZone on any ancestor counts, letting
			// child colliders of a zone match.
			while (parent != null) {
				if (parent.GetComponent<ConstructionZone>() != null) {
					zone = parent.GetComponent<ConstructionZone>();
					break;
				}
				parent = parent.parent;
			}

			// Set pointer to the construction color
			if (zone != null) {
				pointerBorder.color = constructionColor;
			}

		} else {
			// Default color
			pointerBorder.color = defaultColor;
		}
	}

	#endregion
}
