using UnityEngine;
using System.Collections.Generic;

public class LevelHandler : MonoBehaviour {
	public delegate void LevelHandlerEvent();
	/// <summary>
	/// Raised at the start of every SetLevel, before the scenario is chosen.
	/// </summary>
	public static event LevelHandlerEvent SetLevelEvent;
	
	[SerializeField]
	private Level.LevelID levelID;
	[SerializeField]
	private bool isExperimentationLevel;

	[SerializeField]
	private int startPointIndex;
	[SerializeField]
	private Camera levelCamera;
	[SerializeField]
	private float delayBeforeCharacterMoves;
	[SerializeField]
	private Vector3 playerCameraLocalPosition;
	[SerializeField]
	private Vector3 playerCameraLocalRotation;
	[SerializeField]
	[TextArea(3, 10)]
	private string theoryInstruction;
	[SerializeField]
	private string theoryLink;
	
	private ConstructionZone[] constructionZones;
	private List<StructuralElementHandler> environementStructures;
	private int builtEnvironementStructureIndex;
	private Scenario[] scenarii;
	private PathPoint[] playerPathPoints;
	
	private Scenario currentScenario;
	private List<Scenario.ConstructionData> constructionTypes = new List<Scenario.ConstructionData>();
	private int fallsAmount;
	
	private int situation; // level 3 only
	
	#region Properties
	public Level.LevelID LevelID { get { return this.levelID; } }
	
	public bool IsExperimentationLevel { get { return this.isExperimentationLevel; } }
	
	public ConstructionZone[] ConstructionZones { get { return this.constructionZones; } }
	
	public Scenario CurrentScenario { get { return this.currentScenario; } }
	
	
	/// <summary>
	/// Going past the authorized number of falls fails a regular level at once. Experimentation
	/// levels never fail from falls.
	/// </summary>
	public int FallsAmount { 
		get { return this.fallsAmount; } 
		set { 
			this.fallsAmount = value; 
			if (!this.isExperimentationLevel && this.fallsAmount > GameManager.Instance.NumberOfFallsAutorized) {
				this.Failure();	
			}
		} 
	}
	
	public Camera LevelCamera { get { return this.levelCamera; } }
	
	public float DelayBeforeCharacterMoves { get { return this.delayBeforeCharacterMoves; } }
	
	public string TheoryInstruction { get { return this.theoryInstruction; } }
	
	public string TheoryLink { get { return this.theoryLink; } }
	
	public int Situation { get { return this.situation; } }
	#endregion
	
	#region Methods
	/// <summary>
	/// Called when the level handler gets enabled
	/// </summary>
	private void OnEnable() {
		// Subscribe and unsubscribe in pairs so a disabled handler never receives PlayLevelEvent.
		GameManager.PlayLevelEvent += this.BuildConstructionTypesArray;
	}
	
	/// <summary>
	/// Called when the level handler gets disabled
	/// </summary>
	private void OnDisable() {
		GameManager.PlayLevelEvent -= this.BuildConstructionTypesArray;
	}
	
	/// <summary>
	/// Called at start
	/// </summary>
	private void Start() {
		this.constructionZones	= base.gameObject.GetComponentsInChildren<ConstructionZone>();
		this.scenarii			= base.gameObject.GetComponentsInChildren<Scenario>();
		this.playerPathPoints	= base.gameObject.GetComponentsInChildren<PathPoint>();
		
		// activate environements
		if (this.levelID == Level.LevelID.LEVEL_3 || this.levelID == Level.LevelID.LEVEL_4) {
			// Only levels 3 and 4 collect environment structures. Elsewhere the list stays null,
			// which BuildConstructionTypesArray checks.
			this.environementStructures = new List<StructuralElementHandler>();
			StructuralElementHandler[] elements = base.GetComponentsInChildren<StructuralElementHandler>();
			foreach (StructuralElementHandler element in elements) {
				// Structures with a PositionID of -1 are treated as environment structures.
				if (element.PositionID == -1) {
					this.environementStructures.Add(element);
				}
			}
		}
	}
	
	/// <summary>
	/// Set level (objects positions, timer, ...)
	/// </summary>
	/// <param name="teleport">If set to <c>true</c> teleport, else, walk</param>
	public void SetLevel(bool teleport) {
		if (LevelHandler.SetLevelEvent != null) {
			LevelHandler.SetLevelEvent();
		}

		// reset scenario value if necessary
		if (this.scenarii.Length > 1) {
			// The integer Random.Range leaves out its upper bound, so every index from 0 to
			// Length-1 can be chosen.
			int chosenScenario = Random.Range(0, this.scenarii.Length);
			this.currentScenario = this.scenarii[chosenScenario];
		} else if (this.scenarii.Length == 1) {
			this.currentScenario = this.scenarii[0];
		} else {
			// With no scenario, SetTimer hides the timer.
			this.currentScenario = null;
		}
		
		// reset construction zones if necessary
		foreach (ConstructionZone constructionZone in this.constructionZones) {
			if (constructionZone.BuiltStructure != null) {
				constructionZone.EraseBuiltStructure();
			}
		}
	
		// activates the proper environement (biomes in basic levels, situations in special cases)
		if (this.levelID == Level.LevelID.LEVEL_3 || this.levelID == Level.LevelID.LEVEL_4) {
			// On levels 3 and 4 a scenario is needed here because its material is read. If several
			// structures match, the last one's index is kept.
			for (int i = 0; i < this.environementStructures.Count; i++) {
				this.environementStructures[i].ResetEnvironementStructure();
				if (this.environementStructures[i].Material == this.currentScenario.material) {
					this.environementStructures[i].Activate();
					this.builtEnvironementStructureIndex = i;
				}
			}
		}
		
		// reset the timer and display it appropriately, if necessary
		this.SetTimer();
	
		// set the cameras appropriately
		CameraManager.Instance.SetPlayerCamera(this.playerCameraLocalPosition, this.playerCameraLocalRotation);
		CameraManager.Instance.SetLevelCamera(this.levelCamera);
	
		// reset the player to the start point
		PlayerController.Instance.SetPath(this.playerPathPoints, this.startPointIndex, teleport);
	}
	
	/// <summary>
	/// Reset the level. Only needed in experimentation level
	/// </summary>
	/// <param name="newScenario">If set to <c>true</c> then a new random scenario is to be chosen.</param>
	public void Reset(bool newScenario) {
		// Reset global variables
		this.fallsAmount = 0;
		
		// reset scenario value if necessary
		if (newScenario) {
			// When newScenario is false the current scenario is kept. fallsAmount was set through
			// the field, so the failure check in FallsAmount does not run.
			if (this.scenarii.Length > 1) {
				int chosenScenario = Random.Range(0, this.scenarii.Length);
				this.currentScenario = this.scenarii[chosenScenario];
			} else if (this.scenarii.Length == 1) {
				this.currentScenario = this.scenarii[0];
			} else {
				this.currentScenario = null;
			}
		}
		
		// reset construction zones if necessary
		foreach (ConstructionZone constructionZone in this.constructionZones) {
			constructionZone.EraseBuiltStructure();
		}
		
		// reset the timer and display it appropriately, if necessary
		this.SetTimer();
	}
	
	/// <summary>
	/// Sets the timer appropriately
	/// </summary>
	private void SetTimer() {
		// disable timer if experimentation level
		if (this.isExperimentationLevel) {
			// hide timer
			TimerManager.Instance.DisplayTimer(false);
			
			return;
		}
		
		// A scenario time of zero or less means the level has no timer.
		if (this.currentScenario != null && this.currentScenario.time.ToSeconds() > 0) {
			// match timer duration (if there is a timer)
			TimerManager.Instance.NewTimer(this.currentScenario.time);
		} else {
			// hide timer otherwise
			TimerManager.Instance.DisplayTimer(false);
		}
	}
	
	/// <summary>
	/// Validates the end of the level
	/// </summary>
	public void Success() {
		PlayerController.Instance.Success();
		
		if (this.isExperimentationLevel) {
			// The first construction type sets the ratings. OPTIMAL passes both bonus and
			// respectable, PREFERABLE passes only respectable, anything else passes neither. This
			// needs at least one construction type and one optimal.
			LevelResultManager.Instance.SuccessObjPanel.Activate(title: "Mission Réussie",
				objective: "Succès",
				isValid: true);
				
			// Validation of objectives.
			if (constructionTypes[0].type == Scenario.ConstructionData.ConstructionType.OPTIMAL) {
				// both optimal and respectable (modes cumulatifs)			
				LevelResultManager.Instance.BonusObjPanel.Activate(title: "Objectif bonus", 
					objective: this.currentScenario.optimals[0].objectiveTitle + " : " + this.currentScenario.optimals[0].objectiveData, 
					isValid: true);
				LevelResultManager.Instance.RespectableObjPanel.Activate(title: "Objectif respectable",
					objective: this.constructionTypes[0].objectiveTitle + " : " + this.constructionTypes[0].objectiveData,
					isValid: true);
			} else if (constructionTypes[0].type == Scenario.ConstructionData.ConstructionType.PREFERABLE) {
				// preferable
				LevelResultManager.Instance.BonusObjPanel.Activate(title: "Objectif bonus", 
					objective: this.currentScenario.optimals[0].objectiveTitle + " : " + this.currentScenario.optimals[0].objectiveData, 
					isValid: false);
				LevelResultManager.Instance.RespectableObjPanel.Activate(title: "Objectif respectable",
					objective: this.constructionTypes[0].objectiveTitle + " : " + this.constructionTypes[0].objectiveData,
					isValid: true);
			} else {
				// respectable
				LevelResultManager.Instance.BonusObjPanel.Activate(title: "Objectif bonus", 
					objective: this.currentScenario.optimals[0].objectiveTitle + " : " + this.currentScenario.optimals[0].objectiveData, 
					isValid: false);
				LevelResultManager.Instance.RespectableObjPanel.Activate(title: "Objectif respectable",
					objective: this.constructionTypes[0].objectiveTitle + " : " + this.constructionTypes[0].objectiveData,
					isValid: false);
			}					
		} else if (this.levelID == Level.LevelID.LEVEL_3b1 || this.levelID == Level.LevelID.LEVEL_3b2 || this.levelID == Level.LevelID.LEVEL_3b3 || this.levelID == Level.LevelID.LEVEL_3b4) {
			// Levels 3b1 to 3b4 rate the first two construction types on their own. With only one,
			// the second objective is shown as not met.
			LevelResultManager.Instance.SuccessObjPanel.Activate(title: "Etape Réussie",
				objective: "Succès",
				isValid: true);
			LevelResultManager.Instance.RespectableObjPanel.Activate(title: "Premier objectif",
				objective: this.constructionTypes[0].objectiveTitle,
				isValid: (constructionTypes[0].type == Scenario.ConstructionData.ConstructionType.OPTIMAL));
			if (this.constructionTypes.Count >= 2) {
				LevelResultManager.Instance.BonusObjPanel.Activate(title: "Deuxième objectif",
					objective: this.constructionTypes[1].objectiveTitle,
					isValid: this.constructionTypes[1].type == Scenario.ConstructionData.ConstructionType.OPTIMAL);
			} else {
				LevelResultManager.Instance.BonusObjPanel.Activate(title: "Second objectif", objective: "Filet", isValid: false);
			}
		} else {
			LevelResultManager.Instance.SuccessObjPanel.Activate(title: "Mission Réussie",
				objective: "Succès",
				isValid: true);

			// Validation of objectives
			int deltaTime = this.currentScenario.time.ToSeconds()/2 - TimerManager.Instance.Timer.CountdownTime.ToSeconds();
			
			string timeMessage = (deltaTime > 0) ? "+ " + deltaTime + "''" : "- " + Mathf.Abs(deltaTime) + "''";
			LevelResultManager.Instance.TimeObjPanel.Activate(title: "Objectif temps", 
				objective: timeMessage, 
				isValid: (deltaTime <= 0));
		
			// primary
			LevelResultManager.Instance.BonusObjPanel.Activate(title: "Objectif bonus", 
				objective: this.currentScenario.optimals[0].objectiveTitle + " : " + this.currentScenario.optimals[0].objectiveData, 
				isValid: this.constructionTypes[0].type == Scenario.ConstructionData.ConstructionType.OPTIMAL);
		}
		
		// display a advice panel or not
		if (this.theoryInstruction == string.Empty && this.theoryLink == string.Empty) {
			// The theory panel is hidden only when both the instruction and the link are empty.
			LevelResultManager.Instance.TheoryObjPanel.Deactivate();
		} else {
			LevelResultManager.Instance.TheoryObjPanel.Activate(this.theoryInstruction, this.theoryLink);
		}
	
		// reset the camera to the main camera
		if (CameraManager.Instance.CurrentCamera != Camera.main) {
			CameraManager.Instance.SwapCameras();
		}
	
		// destroy the ice
		if (this.levelID == Level.LevelID.LEVEL_4) {
			// On level 4, the first zone's structure is erased on success.
			this.constructionZones[0].EraseBuiltStructure();
		}
	
		// end the game
		GameManager.Instance.EndLevel();
	}
		
	/// <summary>
	/// Validates the end of the experimentation
	/// </summary>
	public void Failure() {
		PlayerController.Instance.Failure();
		GameManager.Instance.RestartLevel();
	}
	
	/// <summary>
	/// Builds the construction types list.
	/// </summary>
	private void BuildConstructionTypesArray() {
		// Not all level handlers in scene, only the active one
		if (GameManager.Instance.CurrentLevel != this) {
			// Every enabled LevelHandler is subscribed, so only the current level's handler builds
			// its list.
			return;
		}
		
		if (this.constructionTypes != null) {
			// Reset list
			this.constructionTypes.Clear();
		} else {
			// Create list
			this.constructionTypes = new List<Scenario.ConstructionData>();
		}
	
		// Find the activated construction zones and link them to their respective construction datas
		List<ConstructionZone> activeZones = new List<ConstructionZone>();
		// A built zone is matched to scenario constructions by both zone id and structure id. Each
		// matching entry is added.
		foreach (ConstructionZone zone in this.constructionZones) {
			if (zone.BuiltStructure != null) {
				activeZones.Add(zone);
			}
		}
	
		for (int i = 0; i < activeZones.Count; i++) {
			for (int j = 0; j < this.currentScenario.allConstructions.Count; j++) {
				if (activeZones[i].id == this.currentScenario.allConstructions[j].constructionZoneID && 
					activeZones[i].BuiltStructure.StructureID == this.currentScenario.allConstructions[j].structID) {
					this.constructionTypes.Add(this.currentScenario.allConstructions[j]);	
				}
			}
		}

		
		if (GameManager.Instance.CurrentLevel.levelID == Level.LevelID.LEVEL_3) {
			// By default, check for 4 construction zones, change if it should not be 4
			List<int>[] constZonesById = new List<int>[4];

			for (int i = 0; i < constZonesById.Length; i++) {
				constZonesById[i] = new List<int>();
			}
			
			for (int i = 0; i < this.constructionTypes.Count; i++) {
				// constructionZoneID indexes the array directly, so it must be from 0 to 3.
				constZonesById[constructionTypes[i].constructionZoneID].Add(constructionTypes[i].situationID);
			}
			
			List<int> toIntersect = new List<int>();
			List<int> unbuiltZones = new List<int>();
			
			// Intersect the situation ids of the built zones. For example, {1,2} and {2,3} leave
			// {2}. An empty result is not kept: the next built zone's ids are then taken as they
			// are.
			for (int i = 0; i < constZonesById.Length;i++) {
				if (constZonesById[i].Count == 0) {
					// found empty zone !
					unbuiltZones.Add(i);
				} else {
					List<int> intersected = new List<int>();
					for (int j = 0; j < constZonesById[i].Count; j++) {
						if (toIntersect.Count == 0) {
							intersected.Add(constZonesById[i][j]);
						} else {
							if (toIntersect.Contains(constZonesById[i][j])) {
								intersected.Add(constZonesById[i][j]);
							}
						}
					}
					toIntersect = intersected;
				}
			}
			
			List<Scenario.ConstructionData> list = GameManager.Instance.CurrentLevel.CurrentScenario.allConstructions;
			// remove non built structures' situations from toIntersect
			foreach (int id in unbuiltZones) {
				for (int i = 0; i < list.Count; i++) {
					if (id == list[i].constructionZoneID && toIntersect.Contains(list[i].situationID)) {
						toIntersect.Remove(list[i].situationID);
					}
				}
			}
			
			// once the non built structures are removed, we can finally match to a situation
			this.situation = (toIntersect.Count > 0) ? toIntersect[0] : -1;
			
			// build the construction types
			this.constructionTypes.Clear();
			// Rebuild the list as every construction of the chosen situation. A situation of -1
			// leaves it empty unless some entries use -1.
			for (int i = 0; i < list.Count; i++) {
				if (list[i].situationID == this.situation) {
					this.constructionTypes.Add(list[i]);
				}
			}
		}
		
		// if needed, assign environement structures and activate environement
		if ((this.environementStructures != null) && (this.environementStructures[this.builtEnvironementStructureIndex] != null)) {
			// With no matched construction the environment structure is dropped. Otherwise the
			// first match sets it up.
			if (this.constructionTypes.Count < 1) {
				this.environementStructures[this.builtEnvironementStructureIndex].DropEnvironementStructure();
			} else {
				this.environementStructures[this.builtEnvironementStructureIndex].SetEnvironementStructure(this.constructionTypes[0]);
			}
		}
	}
	#endregion
}
