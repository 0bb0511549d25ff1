using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Builds one panel per statement of the current scenario and shows them as a carousel.
/// </summary>
public class StatementManager : MBSingletonGlobal<StatementManager> {

	#region Variables

	[SerializeField] private GameObject statementPrefab;                // Prefab reference of the statement
	[SerializeField] private Sprite defaultStatementImage;              // Default statement image
	[SerializeField] private Color headerColor;										    // Color of the header
	[SerializeField] private Color dataColor;												    // Color of the data

	[HideInInspector] public List<Statement> statements = new List<Statement>();    // List of statements to open

	public bool IsActive { get { return isDisplayed; } }              // Statement manager displayed

	private GameObject statementHandler;                            // Reference of the statement handler
	private RectTransform contentStatementPanel;                    // Reference of the content statement
	private GameObject buttonLeft;                                  // Reference of the left button
	private GameObject buttonRight;                                 // Reference of the right button

	private bool isDisplayed;																				// Statement manager display
	private List<GameObject> statementPanels = new List<GameObject>();              // Statement panels to show


	#endregion

	#region Unity Functions

	private void Start () 
	{
		// Find assets and init variables
		statementHandler = GameObject.Find("Statement Handler");
		// GameObject.Find only finds active objects, so the handler must start active; it is
		// hidden only after its children are looked up.
		contentStatementPanel = statementHandler.transform.FindChild("Statement Panel/Content Panel").GetComponent<RectTransform>();  
		buttonLeft = statementHandler.transform.FindChild("Button Left").gameObject;
		buttonRight = statementHandler.transform.FindChild("Button Right").gameObject;
		statementHandler.SetActive(false);
		isDisplayed = false;
	}
	#endregion

	#region Methods

	/// <summary>
	/// Draw all statement panels.
	/// </summary>
	public void Draw()
	{
		// Destroy all statement panels before drawing others
		foreach (GameObject statement in statementPanels)
		{
			// Destroy takes effect at the end of the frame, so the old panels remain children of
			// the content panel until then.
			Destroy(statement);
		}

		// Lets clear all data on this list
		statements.Clear();
		statementPanels.Clear();

		// This list will have the statements of the current scenario to open
		foreach (Statement statement in GameManager.Instance.CurrentLevel.CurrentScenario.statements)
		{
			statements.Add(statement);
		}

		//If the list count is less than 2 don't show left and right buttons
		if (statements.Count < 2)
		{
			buttonLeft.SetActive (false);
			buttonRight.SetActive (false);
		}
		else
		{
			//If there are at least 2 statements to show, enable both buttons
			buttonLeft.SetActive (true);
			buttonRight.SetActive (true);
		}

		//Start drawing our statements
		AddStatements();
	}

	/// <summary>
	/// Swaps the statement panel.
	/// </summary>
	/// <param name="clockwise">If set to <c>true</c> clockwise.</param>
	public void SwapStatementPanel(bool clockwise)
	{
		//Clockwise moves the first panel to the end, otherwise the last panel moves to the start
		for (int i = 0; i < statementPanels.Count; ++i)
		{			
			// One panel moves per call, rotating by one: clockwise sends the panel at sibling
			// index 0 to the end, otherwise the last one goes first. This relies on the panels
			// being the content panel's only children.
			int siblingIndex = statementPanels[i].transform.GetSiblingIndex ();
			if (clockwise && siblingIndex == 0)
			{
	            siblingIndex = statementPanels.Count - 1;
	            statementPanels[i].transform.SetSiblingIndex (siblingIndex);
				break;
	        }	
			else if (!clockwise && siblingIndex == statementPanels.Count - 1)
			{
				siblingIndex = 0;
				statementPanels[i].transform.SetSiblingIndex (siblingIndex);
				break;
			}
		}
	}

	/// <summary>
	/// Show or Hide statement manager.
	/// </summary>
	/// <param name="value">If set to <c>true</c>, show, otherwise hide the statement.</param>
	public void Display(bool value)
	{
		// Repeated calls with the same value do nothing, so the fade and the interface toggle run
		// only on a real change.
		if (isDisplayed == value) {
			return;
		}

		// Send to the screen the statement handler
		statementHandler.SetActive(value);

		// Hide the interface and inventory while the statements are shown
		InterfaceManager.Instance.Display(!value);
		// The inventory is closed when showing, but hiding never reopens it.
		if (value && Inventory.Instance.IsActive) {
			Inventory.Instance.Toggle();
		}

		isDisplayed = value;

		// Do a little fade out
		CanvasEffects.Instance.FadeOut(0.5f, 0f, false, AffectUI.DEFAULT);
	}

	/// <summary>
	/// Adds the statements.
	/// </summary>
	private void AddStatements()
	{

		for (int i = 0; i < statements.Count; i++)
		{
			//Create a new panel (statement)
			GameObject newStatement = Instantiate(statementPrefab);
			statementPanels.Add(newStatement);

			//Settings for the panel
			newStatement.name = "Statement " + i;

			//Parent for the new panel
			newStatement.transform.SetParent(contentStatementPanel.transform);
			newStatement.transform.position = Vector2.zero;
			newStatement.transform.localScale = Vector3.one;

			//Now lets put the data of the statement
			GameObject image = newStatement.transform.FindChild("Image").gameObject;
			// A statement without an image falls back to the default sprite.
			image.GetComponent<Image>().sprite = statements[i].image != null ? statements[i].image : defaultStatementImage;

			Text statementText = newStatement.transform.FindChild("Text").GetComponent<Text>();
			statementText.text = string.Empty;
			foreach (Statement.Data data in statements[i].data) {
				// Rich text tags colour each header and value. Every data entry becomes one line,
				// ending with a newline.
				statementText.text += "<color=" + headerColor.ToRGBAHex () + ">" + data.header + "</color> <color=" + dataColor.ToRGBAHex () + ">" + data.data + "</color>\n";
			}
		}

		//Since we add the statements here now we can do our calculations to see where this panel will be place by default.
		float panelWidth = contentStatementPanel.GetComponent<GridLayoutGroup>().cellSize.x * statements.Count;
		// Shifts the content by half the total width. Example: 3 statements with 400-wide cells
		// give 1200, so x is 600.
		contentStatementPanel.anchoredPosition = new Vector2(panelWidth / 2, 0.0f);
	}
	#endregion
}
