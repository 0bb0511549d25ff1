using UnityEngine;
using UnityEngine.UI;

public class TheoryPanelHandler : MonoBehaviour {
	#region Methods
	/// <summary>
	/// Shows the theory instruction and link, leaving out what is empty
	/// </summary>
	public void Activate(string instruction, string link) {
		base.gameObject.SetActive(true);
		
		string text = string.Empty;
		if (!string.IsNullOrEmpty(instruction)) {
			text += "<color=" + LevelResultManager.Instance.TheoryTextColor.ToRGBAHex() + ">" + instruction + "</color>";
		}
		if (!string.IsNullOrEmpty(link)) {
			text += (text.Length > 0 ? "\n" : string.Empty) + "<color=" + LevelResultManager.Instance.LinkTextColor.ToRGBAHex() + ">" + link + "</color>";
		}
		base.transform.FindChild("Text").GetComponent<Text>().text = text;
	}
	
	/// <summary>
	/// Hides the panel
	/// </summary>
	public void Deactivate() {
		base.gameObject.SetActive(false);
	}
	#endregion
}
