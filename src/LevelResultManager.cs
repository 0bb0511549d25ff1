/*
 * Builds and shows the level result screen. Start finds the objective rows under the result panel,
 * keeps one per objective type, hides them and keeps the full list. Display(true) sizes the main
 * panel to its content and shows either the next-level button or its locked version, depending on
 * how many rows report an achieved objective. That count is read when Display(true) runs, so rows
 * must be activated before that call. A separate end-game panel shows the current level's theory
 * text and link.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelResultManager : MBSingletonGlobal<LevelResultManager>
{
    /// <summary>
    /// Number of achieved objectives needed to unlock the next level on experimentation levels; 0
    /// unlocks it without counting.
    /// </summary>
    [SerializeField] [Range(0, 3)] private int experimentationLevelsGoldStarRequirement;
    [SerializeField] [Range(0, 3)] private int nonExperimentationLevelsGoldStarRequirement;
    [SerializeField] private GameObject levelResultHandler;
    [SerializeField] private GameObject endGamePanelHandler;
    [SerializeField] private Color theoryTextColor;
    [SerializeField] private Color linkTextColor;
    [SerializeField] private GameObject btnNextLevel, btnLockedNextLevel;

    public ObjectivePanelHandler TimeObjPanel { get { return timeObjPanel; } }
    public ObjectivePanelHandler SuccessObjPanel { get { return successObjPanel; } }
    public ObjectivePanelHandler RespectableObjPanel { get { return respectableObjPanel; } }
    public ObjectivePanelHandler BonusObjPanel { get { return bonusObjPanel; } }
    public TheoryPanelHandler TheoryObjPanel { get { return theoryObjPanel; } }
    public Color TheoryTextColor { get { return theoryTextColor; } }
    public Color LinkTextColor { get { return linkTextColor; } }

    /// <summary>
    /// Assigned in Start by each row's Type; if two rows share a type, the last one found is kept
    /// here, but both stay in objectivePanels.
    /// </summary>
    private ObjectivePanelHandler timeObjPanel, respectableObjPanel, successObjPanel, bonusObjPanel;
    private TheoryPanelHandler theoryObjPanel, theoryEndGamePanel;
    private RectTransform mainPanel, contentPanel;
    private List<ObjectivePanelHandler> objectivePanels = new List<ObjectivePanelHandler>();

    // Use this for initialization
    void Start ()
    {
        objectivePanels.Clear();

        // The objective rows are looked up by this fixed hierarchy path under levelResultHandler.
        Transform objectivesPanel = levelResultHandler.transform.FindChild("Level Result Panel/Content Panel/Objectives Panel");
        ObjectivePanelHandler[] ops = objectivesPanel.GetComponentsInChildren<ObjectivePanelHandler>();

        // Every row found is hidden on start, so none shows until something activates it.
        foreach (ObjectivePanelHandler op in ops)
        {
            switch (op.Type)
            {
                case ObjectivePanelHandler.ObjectiveType.TIME: timeObjPanel = op; timeObjPanel.Deactivate(); break;
                case ObjectivePanelHandler.ObjectiveType.SUCCESS: successObjPanel = op; successObjPanel.Deactivate(); break;
                case ObjectivePanelHandler.ObjectiveType.REPSECTABLE: respectableObjPanel = op; respectableObjPanel.Deactivate(); break;
                case ObjectivePanelHandler.ObjectiveType.BONUS: bonusObjPanel = op; bonusObjPanel.Deactivate(); break;
                default: break;
            }

            // Rows of any type are listed, and CheckSucces counts each of them.
            objectivePanels.Add(op);
        }

        theoryObjPanel = levelResultHandler.GetComponentInChildren<TheoryPanelHandler>();
        theoryEndGamePanel = endGamePanelHandler.GetComponentInChildren<TheoryPanelHandler>();

        // mainPanel is the first child of the result handler, and contentPanel is found by name
        // directly under it.
        mainPanel = levelResultHandler.transform.GetChild(0).GetComponent<RectTransform>();
        contentPanel = mainPanel.FindChild("Content Panel").GetComponent<RectTransform>();
	}

    public void Display(bool value)
    {
        levelResultHandler.SetActive(value);

        if (value)
        {
            // Forcing the canvas update lets the content layout settle, so its current width is
            // copied to mainPanel; mainPanel keeps its own height.
            Canvas.ForceUpdateCanvases();
            mainPanel.sizeDelta = new Vector2(contentPanel.sizeDelta.x, mainPanel.sizeDelta.y);

            CheckSucces();
        }
        else
        {
            // Deactivating every row also clears its achieved flag, so the next result starts from
            // zero stars.
            foreach (ObjectivePanelHandler obj in objectivePanels)
            {
                obj.Deactivate();
            }
        }
    }

    public void EndGamePanelDisplay(bool value)
    {
        endGamePanelHandler.SetActive(value);

        if (value)
        {
            // The end-game panel gets the current level's instruction and link before the canvas
            // update, so its layout reflects the new text.
            theoryEndGamePanel.Activate(GameManager.Instance.CurrentLevel.TheoryInstruction, GameManager.Instance.CurrentLevel.TheoryLink);
            Canvas.ForceUpdateCanvases();
        }
    }

    private void CheckSucces()
    {
        bool success = true;
        // Example: a requirement of 2 with three achieved rows goes 2, 1, 0, -1, which is not
        // above 0, so the level counts as a success; with one achieved row, 1 remains and the
        // locked button shows.
        int neededStars = GameManager.Instance.CurrentLevel.IsExperimentationLevel ? experimentationLevelsGoldStarRequirement : nonExperimentationLevelsGoldStarRequirement;

        if (neededStars > 0)
        {
            foreach (ObjectivePanelHandler objective in objectivePanels)
            {
                if (objective.ObjectifAchieved)
                {
                    neededStars--;
                }
            }

            if (neededStars > 0)
            {
                success = false;
            }
        }

        // Exactly one of the two buttons is active after this.
        btnNextLevel.SetActive(success);
        btnLockedNextLevel.SetActive(!success);
    }
}
