using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Sits on each inventory item. Dropping the item on a construction zone hands it to that zone.
/// </summary>
public class ItemData : MonoBehaviour, IBeginDragHandler, IDragHandler, IPointerClickHandler {
	public InventoryItem item;
	public int stackAmount;
	
	private Text stackText;
	private List<ConstructionZone> constructionZones = new List<ConstructionZone>();
	
	#region Methods
	/// <summary>
	/// Called when player begins dragging
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData) {
		// if the player is in play mode, then the routine is aborted
		if (GameManager.Instance.IsPlayMode) {
			return;
		}
		
		// if a drag can be done
		if (this.item != null && this.stackAmount != 0) {
			// EndDrag is passed as the callback for when this drag ends.
			PointerManager.Instance.BeginDrag(eventData, this, EndDrag);
		
			// Stops the dragged item from catching raycasts so the pointer reaches what lies
			// beneath it. EndDrag turns this back on.
			base.GetComponent<CanvasGroup>().blocksRaycasts = false;
		
			foreach (ConstructionZone zone in this.constructionZones) {
				zone.Show(this.item.itemID);
			}
		}
	}
		
	public void OnDrag(PointerEventData eventData) {
		// nothing in particular
	}
	
	/// <summary>
	/// Called when player clicks on the element
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
		// The parent slot's sibling index is used as this item's index in Inventory's lists.
		Inventory.Instance.ExpandItemInfo(base.transform.parent.GetSiblingIndex());
	}
	
	/// <summary>
	/// Called at start
	/// </summary>
	private void Start() {
		this.stackText = base.transform.FindChild("Base/Header/Stack").GetComponent<Text>();
		
		// Only zones that can hold this item's structure are kept, so a drag shows just those
		// zones.
		foreach (ConstructionZone zone in GameManager.Instance.CurrentLevel.ConstructionZones) {
			foreach (StructuralElementHandler element in zone.Structures) {
				if (element.StructureID == this.item.itemID) {
					this.constructionZones.Add(zone);
				}
			}
		}
	}
	
	/// <summary>
	/// Called when player stops dragging the item
	/// </summary>
	private void EndDrag(Vector2 screenPosition) {
		// if the player is in play mode, then the routine is aborted
		if (GameManager.Instance.IsPlayMode) {
			return;
		}
		
		// Same test as in OnBeginDrag, so this cleanup matches what that method set up.
		if (this.item != null && this.stackAmount != 0) {
			this.CheckDropZone(screenPosition);
			
			base.GetComponent<CanvasGroup>().blocksRaycasts = true;
		
			foreach (ConstructionZone zone in this.constructionZones) {
				zone.Hide(this.item.itemID);
			}
		}
	}
	
	/// <summary>
	/// Check if an item is dropped on a construction zone
	/// </summary>
	/// <param name="position">Position of the pointer.</param>
	private void CheckDropZone(Vector2 position) {
		Ray ray = CameraManager.Instance.CurrentCamera.ScreenPointToRay(position);
			
		RaycastHit hit;
		// Bit mask that selects only the ConstructionZone layer.
		LayerMask mask = 1 << LayerMask.NameToLayer("ConstructionZone");
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask)) {
			Transform obj = hit.collider.transform;
				
			// find the composite object's parent for instantiate to work upon
			ConstructionZone construction = null;
			// The hit collider may belong to a child, so walk up to the nearest ancestor that has
			// a ConstructionZone.
			while (obj != null) {
				if (obj.GetComponent<ConstructionZone>() != null) {
					construction = obj.GetComponent<ConstructionZone>();
					break;
				} else {
					obj = obj.parent;
				}
			}
			
			if (construction != null) {
				construction.New(this, true);
			}
		}
	}
	
	/// <summary>
	/// Adds the stacks amount to the inventory item
	/// </summary>
	public void AddStacks() {
		// if the item has infinite stacks
		if (this.stackAmount == -1) {
			return;
		}
		
		this.stackAmount++;
	
		this.stackText.text = this.stackAmount.ToString();
	}
	
	/// <summary>
	/// Remove Stacks from the inventory item
	/// </summary>
	public void RemoveStacks() {
		// The count never drops below zero, and -1 (unlimited) is left as it is.
		if (this.stackAmount <= 0) {
			return;
		}
			
		this.stackAmount--;
		
		this.stackText.text = this.stackAmount.ToString();
	}
	#endregion
}
