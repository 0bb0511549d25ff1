using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Inventory : MBSingletonGlobal<Inventory> {
	[HideInInspector]
	public List<InventoryItem> items = new List<InventoryItem>();	
	[SerializeField]
	private InventoryItemList inventoryItemList;
	[SerializeField]
	private GameObject inventorySlot;
	[SerializeField]
	private GameObject inventoryItem;
	
	private GameObject inventoryHandler;
	private GameObject inventoryPanel;
	private GameObject slotPanel;
	
	private List<GameObject> slots = new List<GameObject>();
	
	private int slotAmount;
	private bool isActive;
	
	#region Properties
	/// <summary>
	/// Gets a value indicating whether the inventory is active
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsActive {
		get { return this.isActive; }
	}
	#endregion
	
	#region Methods
	/// <summary>
	/// Called at start
	/// </summary>
	private void Start() {
		// Retrieve references
		this.inventoryHandler = GameObject.Find("Inventory Handler");
		// These child names must match the hierarchy. If FindChild finds nothing, reading
		// gameObject throws before the handler is hidden.
		this.inventoryPanel = this.inventoryHandler.transform.FindChild("Inventory Panel").gameObject;
		this.slotPanel = this.inventoryPanel.transform.FindChild("Slot Panel").gameObject;

		// Hides the Inventory Handler
		this.inventoryHandler.SetActive(false);
		// The handler starts hidden, so the first Toggle shows it.
		this.isActive = false;
	}
	
	/// <summary>
	/// Draws the inventory
	/// </summary>
	public void Draw() {
		// Rebuilds the inventory from scratch
		foreach (GameObject slot in this.slots) {
			// Destroy only takes effect at the end of the frame, so old slots may still sit under
			// the slot panel while the new ones are added.
			Destroy(slot);
		}
		
		this.items.Clear();
		this.slots.Clear();
		
		Level.LevelID lvlID = GameManager.Instance.CurrentLevel.LevelID;
		
		for (int i = 0; i < this.inventoryItemList.itemList.Count; i++) {
			for (int j = 0; j < this.inventoryItemList.itemList[i].itemLevels.Length; j++) {
				// There is no break after a match, so an item listing the current level twice gets
				// two entries and two slots.
				if (this.inventoryItemList.itemList[i].itemLevels[j] == lvlID) {
					// only add the items that appear on the level
					items.Add(this.inventoryItemList.itemList[i]);
				
					// Items and slots grow in step, so index i means the same item in both lists.
					// AddItems and ExpandItemInfo rely on this.
					GameObject slot = Instantiate(this.inventorySlot);				
					this.slots.Add(slot);
				
					slot.transform.SetParent(this.slotPanel.transform);
					// SetParent keeps world scale by default, so the local scale is reset to match
					// the slot panel.
					slot.transform.localScale = Vector3.one;
				} 
			}
		}
	
		this.AddItems();
	}
	
	/// <summary>
	/// Toggles the inventory 
	/// </summary>
	public void Toggle() {
		this.isActive = !this.isActive;
		this.inventoryHandler.SetActive(this.isActive);
	}
	
	/// <summary>
	/// Expands the item info.
	/// </summary>
	/// <param name="itemPosition">Item position.</param>
	public void ExpandItemInfo(int itemPosition) {
		// An item with no data has nothing to expand, so a click on it does nothing.
		if (this.items[itemPosition].itemData.Length == 0) {
			return;
		}
		
		GameObject expansionPanel = slots[itemPosition].transform.GetChild(0).FindChild("Expand").gameObject;
		expansionPanel.SetActive(!expansionPanel.activeSelf);
		
		RectTransform arrowImage = slots[itemPosition].transform.GetChild(0).FindChild("Base/Header/Expand Arrow Image").GetComponent<RectTransform>();
		
		// Each toggle adds 180 degrees to the arrow. For example 0 becomes 180, then 360, which
		// looks the same as 0.
		arrowImage.rotation = Quaternion.Euler(new Vector3(0, 0, arrowImage.rotation.eulerAngles.z + 180));
	
		// Only expanding the last slot moves the panel. It moves up by the expansion's min height,
		// for example 80 units, so the newly shown content comes into view.
		if (itemPosition == this.slots.Count - 1 && expansionPanel.activeSelf) {
			
			// update panel to show new content
			RectTransform panel = slotPanel.GetComponent<RectTransform>();
			float minHeight = expansionPanel.GetComponent<LayoutElement>().minHeight;
			panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, panel.anchoredPosition.y + minHeight);
			
			// Forces a layout pass so the moved panel is shown at once.
			Canvas.ForceUpdateCanvases();
		
		}
	}
	
	/// <summary>
	/// Add the items to the inventory handler
	/// </summary>
	private void AddItems() {
		
		// enable the object to enable the script on it to be start() before
		// executing the next few lines, otherwise, when the level is being set,
		// the program will crash due to null pointers.
		this.inventoryHandler.SetActive(true);
		
		// Both arrays are collected before any item is created, so only these components are
		// hidden and then shown again.
		Image[] images = this.inventoryHandler.GetComponentsInChildren<Image>();
		Text[] texts = this.inventoryHandler.GetComponentsInChildren<Text>();
		
		// disable rendering of slot background
		foreach (Image image in images) {
			image.enabled = false;
		}
		
		// disable rendering of text
		foreach (Text text in texts) {
			text.enabled = false;
		}
			
		// loop creating items
		for (int i = 0; i < this.items.Count; i++) {
			// Create item
			GameObject item = Instantiate(this.inventoryItem);
			
			item.name = this.items[i].itemName;
			item.transform.SetParent(this.slots[i].transform);
			item.transform.position = Vector2.zero;
			item.transform.localScale = Vector3.one;
			
			// Create item icon
			Image itemIcon = item.transform.FindChild("Base/Icon").GetComponent<Image>();
			itemIcon.sprite = this.items[i].itemIcon;
		
			// Create item name
			Text itemName = item.transform.FindChild("Base/Header/Title").GetComponent<Text>();		
			itemName.text = this.items[i].itemName;
		
			// Creates item data
			string text_content = null;
			if (this.items[i].itemData.Length > 0) {
				for (int j = 0; j < this.items[i].itemData.Length; j++) {
					string toDisplay = this.items[i].itemData[j];
						
					// handle special cases for values to display
					if (toDisplay.StartsWith("P$")) {
						// The text after the first '$' must parse as a density. If it does not, an
						// ArgumentException stops the whole build.
						string value = toDisplay.Substring(toDisplay.IndexOf("$")+1);
							
						float density;
						float length = 0;
						if (float.TryParse(value, out density)) {
							// fetch the construction length
							Statement[] statements = GameManager.Instance.CurrentLevel.CurrentScenario.statements;
							// Every matching statement overwrites toDisplay, so the last match
							// wins. With no match, the raw entry is shown unchanged.
							foreach (Statement statement in statements) {
								foreach (Statement.Data data in statement.data) {
									if (data.header.Contains("Longueur") || data.header.Contains("Distance")) {
										string value2 = data.data;
										// Keep the text before the first space, or before the
										// first 'm' if there is no space. For example "12.5 m" and
										// "12.5m" both give "12.5". A cut point of 0 leaves the
										// string whole.
										int end = value2.IndexOf(" ");
										
										if (end < 0) {
											end = value2.IndexOf("m");
										}
										
										if (end > 0) {
											value2 = value2.Substring(0, end);
										}
										
										if (float.TryParse(value2, out length)) {
											// For example, a density of 7.85 and a length of 12
											// give 94.2.
											float weight = density * length;
											toDisplay = "Poids : " + weight.ToString() + " kgF/m3";
										} else {
											throw new System.ArgumentException("Could not extract float from "+data.data);
										}
									}
								}
							}
						} else {
							throw new System.ArgumentException("Could not extract float from "+toDisplay);
						}
					} else if (toDisplay.StartsWith("L$")) {
						// fetch the construction length
						Statement[] statements = GameManager.Instance.CurrentLevel.CurrentScenario.statements;
						foreach (Statement statement in statements) {
							foreach (Statement.Data data in statement.data) {
								if (data.header.Contains("Longueur") || data.header.Contains("Distance")) {
									float length = 0;
									string value2 = data.data;
									int end = value2.IndexOf(" ");
									
									if (end < 0) {
										end = value2.IndexOf("m");
									}
									
									if (end > 0) {
										value2 = value2.Substring(0, end);
									}
									
									if (float.TryParse(value2, out length)) {
										// Metres to centimetres: for example 12.5 becomes 1250.
										length = length * 100;
										toDisplay = "Longueur : " + length.ToString() + " cm";
									} else {
										throw new System.ArgumentException("Could not extract float from "+data.data);
									}
								}
							}
						}
					}
				
					// Entries are separated by a blank line, with none after the last one.
					if (j == this.items[i].itemData.Length - 1) {
						text_content += toDisplay;
					} else {
						text_content += toDisplay + "\n\n";
					}
				}

				// Create item data
				Text itemData = item.transform.FindChild("Expand/Description Panel/Description").GetComponent<Text>();
				itemData.text = text_content;
				
				// The forced layout pass updates sizeDelta from the new text before it is read.
				// The extra 9 units pad the expansion height.
				Canvas.ForceUpdateCanvases();
				item.transform.FindChild("Expand").GetComponent<LayoutElement>().minHeight = itemData.GetComponent<RectTransform>().sizeDelta.y + 9;
					
				// The expansion starts collapsed; ExpandItemInfo toggles it.
				item.transform.FindChild("Expand").gameObject.SetActive(false);
			} else {
				// An item without data hides its expand arrow, matching the early return in
				// ExpandItemInfo.
				this.slots[i].transform.GetChild(0).FindChild("Base/Header/Expand Arrow Image").GetComponent<Image>().enabled = false;
				item.transform.FindChild("Expand").gameObject.SetActive(false);
			}
		
			// Set item properties from items data
			ItemData data_ = item.GetComponent<ItemData>();
			data_.item = this.items[i];
			data_.stackAmount = this.items[i].stacks;

			// Create a stack text
			Text stackText = data_.transform.FindChild("Base/Header/Stack").GetComponent<Text>();
			// A stack amount of -1 means unlimited stacks, so no count is shown.
			stackText.text = (data_.stackAmount == -1) ? string.Empty : data_.stackAmount.ToString();
		}
		
		// resume rendering of slot background
		foreach (Image image in images) {
			image.enabled = true;
		}
		
		// resume rendering of text
		foreach (Text text in texts) {
			text.enabled = true;
		}
		
		// The handler always ends hidden once the items are built.
		this.inventoryHandler.SetActive(false);
	}
	#endregion
}
