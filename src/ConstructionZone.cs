using UnityEngine;

public class ConstructionZone : MonoBehaviour {
	public int id;
	
	private StructuralElementHandler[] structures;
	private StructuralElementHandler builtStructure;
	private ItemData builtItemData;
	
	#region Properties
	/// <summary>
	/// Gets the structures the zone can hold
	/// </summary>
	public StructuralElementHandler[] Structures {
		get { return this.structures; }
	}
	
	/// <summary>
	/// Gets the structure built on the zone, or null
	/// </summary>
	public StructuralElementHandler BuiltStructure {
		get { return this.builtStructure; }
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called when the zone comes alive: its structures are hidden until built
	/// </summary>
	private void Awake() {
		this.structures = base.GetComponentsInChildren<StructuralElementHandler>(true);
		foreach (StructuralElementHandler structure in this.structures) {
			structure.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Previews the structures of the dragged item
	/// </summary>
	public void Show(int itemID) {
		foreach (StructuralElementHandler structure in this.structures) {
			if (structure.StructureID == itemID) {
				structure.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Hides the previews of the item, but the built structure
	/// </summary>
	public void Hide(int itemID) {
		foreach (StructuralElementHandler structure in this.structures) {
			if (structure.StructureID == itemID && structure != this.builtStructure) {
				structure.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Builds the structure of the dragged item on the zone
	/// </summary>
	/// <param name="itemData">Item data of the dragged item.</param>
	/// <param name="removeStack">If set to <c>true</c> the item loses one stack.</param>
	public void New(ItemData itemData, bool removeStack) {
		this.EraseBuiltStructure();
		
		foreach (StructuralElementHandler structure in this.structures) {
			if (structure.StructureID == itemData.item.itemID) {
				structure.gameObject.SetActive(true);
				this.builtStructure = structure;
				this.builtItemData = itemData;
				break;
			}
		}
		
		if (removeStack) {
			itemData.RemoveStacks();
		}
	}
	
	/// <summary>
	/// Erases the built structure and gives its stack back
	/// </summary>
	public void EraseBuiltStructure() {
		if (this.builtStructure == null) {
			return;
		}
		
		this.builtStructure.gameObject.SetActive(false);
		this.builtItemData.AddStacks();
		this.builtStructure = null;
		this.builtItemData = null;
	}
	#endregion
}
