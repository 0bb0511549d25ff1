using UnityEngine;

public class InterfaceManager : MBSingletonGlobal<InterfaceManager> {
	private GameObject interfaceHandler;
	private bool isDisplayed;
	private GameObject pausePanel;
	
	#region Methods
	/// <summary>
	/// Called at start
	/// </summary>
	private void Start() {
		// Retrieve the needed objects
		this.interfaceHandler	= GameObject.Find("Interface Handler");
		
		this.isDisplayed		= this.interfaceHandler.activeSelf;
	}
	
	/// <summary>
	/// Display or not the interface
	/// </summary>
	/// <param name="value"></param>
	public void Display(bool value) {
		// Return early when the requested state is already shown. The cached flag is only written
		// together with SetActive, so the two stay in step.
		if (this.isDisplayed == value) {
			return;
		}
		
		this.interfaceHandler.SetActive(value);
		this.isDisplayed = value;
	}
	#endregion
}
