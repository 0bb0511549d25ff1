using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a scenario's construction options ranked in four arrays, plus its statements.
/// </summary>
public class Scenario : MonoBehaviour {

	public enum Material {
		WOOD,
		STEEL,
	};

	public TimeStamp time;
	public ConstructionData[] optimals;
	public ConstructionData[] preferables;
	public ConstructionData[] reasonables;
	public ConstructionData[] minimals;
	public Statement[] statements;

	[Tooltip ("Only for Level 3")][Space (20)]
	public Material material;

	/// <summary>
	/// Rebuilt in Start, so it only holds the combined list once Start has run.
	/// </summary>
	[HideInInspector]
	public List<ConstructionData> allConstructions;

	#region Unity functions
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {

		// Add all constructions in a list
		allConstructions = new List<ConstructionData>();
		// The type is always taken from the array an entry sits in, so the inspector arrays decide
		// the rank. The list order is optimal, preferable, reasonable, then minimal.
		foreach (ConstructionData construction in optimals) {
			construction.type = ConstructionData.ConstructionType.OPTIMAL;
			allConstructions.Add (construction);
		}

		foreach (ConstructionData construction in preferables) {
			construction.type = ConstructionData.ConstructionType.PREFERABLE;
			allConstructions.Add (construction);
		}

		foreach (ConstructionData construction in reasonables) {
			construction.type = ConstructionData.ConstructionType.REASONABLE;
			allConstructions.Add (construction);
		}

		foreach (ConstructionData construction in minimals) {
			construction.type = ConstructionData.ConstructionType.MINIMAL;
			allConstructions.Add (construction);
		}
	}
	#endregion

	[System.Serializable]
	public class ConstructionData {

		/// <summary>
		/// Construction type.
		/// </summary>
		public enum ConstructionType {
			OPTIMAL,
			PREFERABLE,
			REASONABLE,
			MINIMAL,
		};

		/// <summary>
		/// ID of the construction zone.
		/// </summary>
		public int constructionZoneID;

		/// <summary>
		/// ID of the structure.
		/// </summary>
		public int structID;

		/// <summary>
		/// Name of the animation.
		/// </summary>
		public string animationName;

		/// <summary>
		/// Animation trigger tag.
		/// </summary>
		public string animationTriggerTag;

		/// <summary>
		/// Title of the objective.
		/// </summary>
		public string objectiveTitle;

		/// <summary>
		/// Objective data.
		/// </summary>
		public string objectiveData;

		/// <summary>
		/// ID of the situation/construction.
		/// </summary>
		public int situationID;

		/// <summary>
		/// Type of the construction.
		/// </summary>
		[HideInInspector]
		public ConstructionType type;
	}
}
