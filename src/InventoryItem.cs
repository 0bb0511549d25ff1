/*
 * Serializable item record; construction zones match its itemID against structure IDs.
 */
using UnityEngine;

[System.Serializable]
public class InventoryItem {
	public int itemID;
	public string itemName;
	public Sprite itemIcon;
	public string[] itemData;
	public Level.LevelID[] itemLevels;
	public int stacks;
}
