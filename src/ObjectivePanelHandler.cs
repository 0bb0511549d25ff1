/*
 * Shows one objective row: a two-colored rich-text line and either a gold or an empty star, and
 * records whether the objective was met. Activate shows the row and sets that flag; Deactivate
 * clears it and hides both stars and the row. Child references are looked up each time the object
 * is enabled, so the child paths must exist then.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePanelHandler : MonoBehaviour
{
    public enum ObjectiveType { TIME, SUCCESS, REPSECTABLE, BONUS }

    [SerializeField] private ObjectiveType type;
    [SerializeField] private Color headerColor, successColor, failureColor;

    public ObjectiveType Type { get { return type; } }
    /// <summary>
    /// CheckSucces counts rows whose flag is true when deciding whether to unlock the next level.
    /// </summary>
    public bool ObjectifAchieved { get {  return objectifAchieved; } }

    // PRIVATE M
    private Image emptyStar, goldStar;
    private Text objectiveText;
    private string headerText, hintText;
    private bool objectifAchieved;

    void OnEnable()
    {
        emptyStar = transform.FindChild("Stars Panel/Empty Star Image").GetComponent<Image>();
        goldStar = transform.FindChild("Stars Panel/Gold Star Image").GetComponent<Image>();
        objectiveText = transform.FindChild("Texts Panel/Text").GetComponent<Text>();
    }

    public void Activate(string title, string objective, bool isValid)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        Color hintColor = isValid ? successColor : failureColor;
        // Unity rich text with the title in headerColor on the first line and the objective on the
        // next line, in successColor or failureColor.
        objectiveText.text = "<color=" + headerColor.ToRGBAHex() + ">" + title + "</color>\n" + "<color=" + hintColor.ToRGBAHex() + ">" + objective + "</color>";

        // Exactly one of the two stars shows after Activate.
        goldStar.enabled = isValid;
        emptyStar.enabled = !isValid;

        objectifAchieved = isValid;
    }

    public void Deactivate()
    {
        // Clearing the flag first means a hidden row never counts as achieved.
        objectifAchieved = false;

        if (emptyStar.enabled)
        {
            emptyStar.enabled = false;
        }

        if (goldStar.enabled)
        {
            goldStar.enabled = false;
        }

        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
