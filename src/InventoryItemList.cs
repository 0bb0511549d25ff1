using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class used to store a list of inventory items and save it to disk
/// </summary>
public class InventoryItemList : ScriptableObject {
	/// <summary>
	/// Inventory.Draw walks this list in order, so the list order sets the slot order.
	/// </summary>
	public List<InventoryItem> itemList;
}
