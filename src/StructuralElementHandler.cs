using UnityEngine;

public class StructuralElementHandler : MonoBehaviour {
	[SerializeField]
	private int structureID;
	[SerializeField]
	private int positionID;
	[SerializeField]
	[Tooltip ("Only for environement structures")]
	private Scenario.Material material;
	
	private Vector3 initialPosition;
	private Quaternion initialRotation;
	
	#region Properties
	/// <summary>
	/// Gets the ID of the inventory item the structure is built from
	/// </summary>
	public int StructureID { get { return this.structureID; } }
	
	/// <summary>
	/// Gets the position ID; -1 for an environement structure
	/// </summary>
	public int PositionID { get { return this.positionID; } }
	
	public Scenario.Material Material { get { return this.material; } }
	#endregion
	
	#region Methods
	/// <summary>
	/// Called when the structure comes alive
	/// </summary>
	private void Awake() {
		this.initialPosition = base.transform.localPosition;
		this.initialRotation = base.transform.localRotation;
	}
	
	/// <summary>
	/// Hides the environement structure and puts it back as it was at start
	/// </summary>
	public void ResetEnvironementStructure() {
		base.gameObject.SetActive(false);
		base.transform.localPosition = this.initialPosition;
		base.transform.localRotation = this.initialRotation;
		Rigidbody rb = base.GetComponent<Rigidbody>();
		if (rb != null) {
			rb.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Shows the environement structure
	/// </summary>
	public void Activate() {
		base.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Plays the animation of the built construction
	/// </summary>
	public void SetEnvironementStructure(Scenario.ConstructionData constructionData) {
		base.GetComponent<Animator>().SetTrigger(constructionData.animationTriggerTag);
	}
	
	/// <summary>
	/// Lets the environement structure fall
	/// </summary>
	public void DropEnvironementStructure() {
		Rigidbody rb = base.GetComponent<Rigidbody>();
		if (rb != null) {
			rb.isKinematic = false;
		}
	}
	#endregion
}
