/*
 * End-to-end scenarios that drive the game through the GameTest helpers. Do runs scripted steps
 * such as clicks on named methods, key presses, drags, pointer moves and waits. Find, TextOf,
 * Stack, Objectives and Animator read the scene back after each step. Apart from the splash test,
 * which calls Host.Start itself, the tests read the game scene straight away. Waits are in
 * seconds, so the asserted alphas, positions and timer texts depend on how long the game's fades,
 * walks and countdowns take.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using LevelID = Level.LevelID;

public class JobTests : GameTest
{
	[Fact]
	public void SplashFadesTheLogosAKeySkipsAndLoadsTheGame()
	{
		// Half a second into the logo fade-in, the alpha is expected to be partway, so a range is
		// checked instead of an exact value.
		Host.Start();
		CanvasGroup logo = Find("MainImage").GetComponent<CanvasGroup>(), instruction = Find("InstructionText").GetComponent<CanvasGroup>();
		Host.Wait(0.5f);
		Assert.InRange(logo.alpha, 0.3f, 0.7f);
		// Pressing Space during the logo fade skips it, so the alpha jumps straight to 1.
		Do("key Space");
		Assert.Equal(1f, logo.alpha);
		// After six seconds the logo has faded out and the instruction text has started to show.
		Host.Wait(6);
		Assert.Equal(0f, logo.alpha);
		Assert.True(instruction.alpha > 0);
		// The instance is captured before the scene change so the test can check that the same
		// effects object survives the load.
		CanvasEffects effects = CanvasEffects.Instance;
		// The second Space starts loading the game; 2.1 s covers the transition before the Game
		// scene becomes active.
		Do("key Space", "wait 2.1");
		Assert.Equal("Game", SceneManager.GetActiveScene().name);
		Assert.Null(Find("Splash Screen"));
		Assert.Same(effects, CanvasEffects.Instance);
	}

	[Fact]
	public void GameStartHidesThePanelsAndSetsTheStartLevel()
	{
		// The pause, result and end-game panels must not exist until their state is entered.
		Assert.Null(Find("Pause Panel"));
		Assert.Null(Find("Level Result Handler"));
		Assert.Null(Find("End Game Panel"));
		Assert.Equal(LevelID.LEVEL_1, GameManager.Instance.CurrentLevel.LevelID);
		Assert.Equal(Find("Point 0").transform.position, PlayerController.Instance.transform.position);
		Assert.NotNull(Find("Statement 1"));
		// The first level's inventory holds exactly these two items, in this order.
		Assert.Equal(new[] { "Poutre bois", "Poutre acier" }, Inventory.Instance.items.Select(i => i.itemName));
		// The level dropdown is opened with L only after pausing. Its options must equal every
		// LevelID name in declaration order.
		Do("click GameManager.Pause true", "key L");
		Assert.Equal(Enum.GetNames(typeof(LevelID)), Find("Level Select").GetComponent<Dropdown>().options.Select(o => o.text));
	}

	[Fact]
	public void StatementsRotateAndStartLevelHidesThem()
	{
		// The children of Content Panel are the statement pages, and child 0 is the one shown.
		Transform content = Find("Content Panel").transform;
		Assert.Contains("Longueur :", TextOf("Statement 0", "Text"));
		Assert.Equal("blank", content.GetChild(0).FindChild("Image").GetComponent<Image>().sprite.name);
		// One swap moves Statement 1 into first position.
		Do("click StatementManager.SwapStatementPanel true");
		Assert.Equal("Statement 1", content.GetChild(0).name);
		Do("click GameManager.StartLevel");
		Assert.Null(Find("Statement Handler"));
		// Starting the level closes the statements and shows a one-minute countdown as mm:ss.
		Assert.Equal("01:00", TextOf("Timer Text"));
		// After switching to level 2, a statement exists but no left navigation button is
		// expected.
		Choose(LevelID.LEVEL_2);
		Assert.NotNull(Find("Statement 0"));
		Assert.Null(Find("Button Left"));
	}

	[Fact]
	public void InventoryShowsTheLevelItemsAndClosesWhenLeftDuringADrag()
	{
		// The short wait lets the inventory panel open before its entries are read.
		Do("click GameManager.StartLevel", "click Inventory.Toggle", "wait 0.1");
		Assert.Equal("2", Stack("Poutre bois"));
		// The description joins the weight line and the length line with a blank line between
		// them.
		Assert.Equal("Poids : 4800 kgF/m3\n\nLongueur : 800 cm", TextOf("Poutre bois", "Expand/Description Panel/Description"));
		Do("tap Poutre bois");
		Assert.True(Find("Poutre bois").transform.FindChild("Expand").gameObject.activeSelf);
		// Leaving the panel mid-drag closes the inventory. The 0.6 s wait covers the closing,
		// after which its handler object is gone.
		Do("drag Poutre bois", "exit Inventory Panel", "wait 0.6");
		Assert.False(Inventory.Instance.IsActive);
		Assert.Null(Find("Inventory Handler"));
	}

	[Fact]
	public void DraggingPreviewsDroppingBuildsAndRebuildingGivesTheStackBack()
	{
		// While the wooden beam is held, Zone 0 previews Structure 0 and keeps Structure 1 hidden.
		Do("click GameManager.StartLevel", "click Inventory.Toggle", "wait 0.1", "drag Poutre bois");
		Transform zone = Find("Zone 0").transform;
		Assert.True(zone.FindChild("Structure 0").gameObject.activeSelf);
		Assert.False(zone.FindChild("Structure 1").gameObject.activeSelf);
		// Screen point 400 300 lies over Zone 0, where the pointer border turns green.
		Do("move 400 300");
		Assert.Equal(new Color(0, 1, 0), Find("Pointer Border").GetComponent<Image>().color);
		// Dropping builds structure 0 and takes one beam from the wood stack, so 2 becomes 1.
		Do("drop");
		Assert.Equal(0, zone.GetComponent<ConstructionZone>().BuiltStructure.StructureID);
		Assert.Equal("1", Stack("Poutre bois"));
		// Building steel on the same zone replaces the wooden structure and returns its beam. Wood
		// goes back to 2 and steel falls to 1.
		Do("drag Poutre acier", "move 400 300", "drop");
		Assert.Equal(1, zone.GetComponent<ConstructionZone>().BuiltStructure.StructureID);
		Assert.False(zone.FindChild("Structure 0").gameObject.activeSelf);
		Assert.Equal("2", Stack("Poutre bois"));
		Assert.Equal("1", Stack("Poutre acier"));
		// A drop at 100 100, away from the zone, builds nothing and leaves both the stacks and the
		// steel structure unchanged.
		Do("drag Poutre bois", "move 100 100", "drop");
		Assert.Equal(1, zone.GetComponent<ConstructionZone>().BuiltStructure.StructureID);
		Assert.Equal("2", Stack("Poutre bois"));
		Assert.False(zone.FindChild("Structure 0").gameObject.activeSelf);
	}

	[Fact]
	public void PlayingABuiltLevelReachesTheEndAndRatesIt()
	{
		// A wooden beam over Zone 0 is enough for the level 1 walk to succeed.
		Build("Poutre bois", "400 300");
		Do("click GameManager.PlayLevel", "wait 3");
		Assert.Equal("Victory", Animator("Player").lastTrigger);
		Assert.Contains("Mission Réussie\nSuccès", Objectives());
		Assert.Contains("Objectif bonus\nPoutre bois : légère", Objectives());
		// The time objective starts with "- " after an immediate play; RuleTests shows "+ " after
		// a slow one.
		Assert.Contains(Objectives(), o => o.StartsWith("Objectif temps\n- "));
		// Rich-text tags are stripped before the theory text is compared.
		Assert.Equal("Une poutre travaille en flexion.\nhttps://fr.wikipedia.org/wiki/Poutre", System.Text.RegularExpressions.Regex.Replace(TextOf("Theory Panel", "Text"), "<.*?>", ""));
		Assert.NotNull(Find("Next Level Button"));
		Assert.Null(Find("Locked Next Level Button"));
		// Finishing the level clears the timer.
		Assert.Null(TimerManager.Instance.Timer);
	}

	[Fact]
	public void TimerCountsDownFreezesInPauseAndIsErasedOnRestartAndLevelChange()
	{
		// Two seconds into the 60 s countdown, the timer reads 00:58.
		Do("click GameManager.StartLevel", "wait 2");
		Assert.Equal("00:58", TextOf("Timer Text"));
		// The five seconds spent paused are not counted. Only 2 + 1 s elapse, which gives 00:57.
		Do("click GameManager.Pause true", "wait 5", "click GameManager.Pause false", "wait 1");
		Assert.Equal("00:57", TextOf("Timer Text"));
		// After a restart the timer text is gone until the level starts again, while a fresh 60 s
		// timer already exists.
		Do("click GameManager.RestartLevel", "wait 1");
		Assert.Null(Find("Timer Text"));
		Assert.Equal(60, TimerManager.Instance.Timer.CountdownTime.ToSeconds());
		Choose(LevelID.LEVEL_2);
		Assert.Null(TimerManager.Instance.Timer);
	}

	[Fact]
	public void FallsPutTheCharacterBackAndTooManyFailTheLevel()
	{
		Do("click GameManager.StartLevel", "click GameManager.PlayLevel", "wait 1");
		// Each ReplaceCharacter counts one fall and puts the player back at Point 0.
		Do("click PlayerController.ReplaceCharacter", "click PlayerController.ReplaceCharacter");
		Assert.Equal(2, GameManager.Instance.CurrentLevel.FallsAmount);
		Assert.Equal(Find("Point 0").transform.position, PlayerController.Instance.transform.position);
		// The third fall fails level 1: the count resets to 0, the defeat trigger plays, play mode
		// ends and the statements return.
		Do("click PlayerController.ReplaceCharacter");
		Assert.Equal(0, GameManager.Instance.CurrentLevel.FallsAmount);
		Assert.Equal("Defeat", Animator("Player").lastTrigger);
		Assert.False(GameManager.Instance.IsPlayMode);
		Assert.NotNull(Find("Statement Handler"));
		// Fall followed by a wait also returns the character to Point 0.
		Do("click GameManager.StartLevel", "click GameManager.PlayLevel", "click PlayerController.Fall", "wait 1");
		Assert.Equal(Find("Point 0").transform.position, PlayerController.Instance.transform.position);
	}

	[Fact]
	public void RestartCancelsTheDragErasesBuildsAndShowsTheIntro()
	{
		Build("Poutre bois", "400 300");
		// Restarting while a drag is in progress ends the drag and removes the built structure.
		// The reopened inventory then shows both wooden beams again.
		Do("drag Poutre acier", "click GameManager.RestartLevel");
		Assert.False(PointerManager.Instance.IsActive);
		Assert.Null(Find("Zone 0").GetComponent<ConstructionZone>().BuiltStructure);
		Assert.NotNull(Find("Statement Handler"));
		Do("click GameManager.StartLevel", "click Inventory.Toggle");
		Assert.Equal("2", Stack("Poutre bois"));
	}

	[Fact]
	public void NextLevelWalksOnAndLevel5EndsTheGame()
	{
		Build("Poutre bois", "400 300");
		// NextLevel loads level 2 and walks the character on; after four seconds it stands close
		// to x 20.
		Do("click GameManager.PlayLevel", "wait 3", "click GameManager.NextLevel", "wait 4");
		Assert.Equal(LevelID.LEVEL_2, GameManager.Instance.CurrentLevel.LevelID);
		Assert.InRange(PlayerController.Instance.transform.position.x, 19.7f, 20);
		Assert.NotNull(Find("Statement Handler"));
		Choose(LevelID.LEVEL_4);
		// Going on from level 4 reaches the end-game panel within eight seconds.
		Do("click GameManager.NextLevel", "wait 8");
		Assert.Contains("Bravo", TextOf("End Game Panel", "Theory Panel/Text"));
		// The test expects index 2 of the end-game dropdown to load LEVEL_3 and close the panel.
		Do("select End Game Level Select 2", "click GameManager.EndGameLevelSelectValidate");
		Assert.Null(Find("End Game Panel"));
		Assert.Equal(LevelID.LEVEL_3, GameManager.Instance.CurrentLevel.LevelID);
	}

	[Fact]
	public void PauseStopsTimeAndLetsTheLevelBeChosen()
	{
		// Pausing freezes time, replaces the interface with the pause panel and brings the fade to
		// half alpha, checked to two decimals.
		Do("click GameManager.StartLevel", "click GameManager.Pause true", "wait 1.5");
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(Find("Pause Panel"));
		Assert.Null(Find("Interface Handler"));
		Assert.Equal(0.5f, Find("Fade").GetComponent<CanvasGroup>().alpha, 2);
		// L toggles the level dropdown, so two presses leave it closed.
		Do("key L", "key L");
		Assert.Null(Find("Level Select"));
		// Validating a choice resumes time and closes the pause panel.
		Do("key L", "select Level Select 2", "click GameManager.LevelSelectValidate");
		Assert.Equal(LevelID.LEVEL_3, GameManager.Instance.CurrentLevel.LevelID);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Find("Pause Panel"));
	}

	[Fact]
	public void LevelChosenAfterPlayingCanBeBuiltAndPlayed()
	{
		Build("Poutre bois", "400 300");
		Do("click GameManager.PlayLevel", "wait 3");
		Assert.NotNull(Find("Level Result Handler"));
		// Choosing a level after a finished play leaves play mode and removes the results. Level 4
		// can then be built with ice and played to a result.
		Choose(LevelID.LEVEL_4);
		Assert.False(GameManager.Instance.IsPlayMode);
		Assert.Null(Find("Level Result Handler"));
		Build("Glace", "400 300");
		Do("click GameManager.PlayLevel", "wait 5");
		Assert.NotNull(Find("Level Result Handler"));
	}

	[Fact]
	public void CamerasFollowTheCharacterSwapAndStayBehindOnAFall()
	{
		Camera main = Camera.main;
		// The main camera is a child of the player at local offset (4, 10, 0).
		Assert.Same(PlayerController.Instance.transform, main.transform.parent);
		Assert.Equal(new Vector3(4, 10, 0), main.transform.localPosition);
		// SwapCameras makes the level camera current, and playing switches back to the main
		// camera.
		Do("click GameManager.StartLevel", "click CameraManager.SwapCameras");
		Assert.Equal("Level Camera", CameraManager.Instance.CurrentCamera.name);
		Do("click Inventory.Toggle", "drag Poutre bois", "move 200 300", "drop", "click GameManager.PlayLevel", "wait 3");
		Assert.Same(main, CameraManager.Instance.CurrentCamera);
		// A fall detaches the main camera so that it stays behind.
		Do("click PlayerController.Fall");
		Assert.Null(main.transform.parent);
	}

	[Fact]
	public void Level3EnvironmentTakesTheBuiltConstruction()
	{
		Choose(LevelID.LEVEL_3);
		// Level 3 picks a scenario material, and only the environment for that material is active.
		string material = GameManager.Instance.CurrentLevel.CurrentScenario.material.ToString();
		Transform level = Find("LEVEL_3").transform;
		Assert.Single(new[] { "WOOD", "STEEL" }, m => level.FindChild(m + " Environment").gameObject.activeSelf);
		Assert.True(level.FindChild(material + " Environment").gameObject.activeSelf);
		// Wooden beams at both zones give situation 0 and fire the wooden bridge trigger on the
		// environment.
		Build("Poutre bois", "100 300", "Poutre bois", "300 300");
		Do("click GameManager.PlayLevel");
		Assert.Equal(0, GameManager.Instance.CurrentLevel.Situation);
		Assert.Equal("Pont bois", level.FindChild(material + " Environment").GetComponent<Animator>().lastTrigger);
		Choose(LevelID.LEVEL_3);
		// The material is read again after choosing, because the scenario may differ. With one
		// beam only, the environment's rigidbody is released to fall.
		Build("Poutre bois", "100 300");
		Do("click GameManager.PlayLevel");
		material = GameManager.Instance.CurrentLevel.CurrentScenario.material.ToString();
		Assert.False(level.FindChild(material + " Environment").GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void Level4EnvironmentDropsWithoutABuildAndTheIceIsErased()
	{
		Choose(LevelID.LEVEL_4);
		// Playing level 4 without any build drops the wooden environment.
		Do("click GameManager.StartLevel", "click GameManager.PlayLevel");
		Assert.False(Find("LEVEL_4").transform.FindChild("WOOD Environment").GetComponent<Rigidbody>().isKinematic);
		Do("click GameManager.RestartLevel");
		Build("Glace", "400 300");
		ConstructionZone ice = Find("LEVEL_4").transform.FindChild("Zone 0").GetComponent<ConstructionZone>();
		Assert.NotNull(ice.BuiltStructure);
		// After a successful run over the ice, its built structure is cleared.
		Do("click GameManager.PlayLevel", "wait 3");
		Assert.NotNull(Find("Next Level Button"));
		Assert.Null(ice.BuiltStructure);
	}

	[Fact]
	public void WalkingFiresJumpsBeamLiftAndHangingElement()
	{
		Choose(LevelID.LEVEL_2);
		// The timings follow level 2 with the plank at 700 300. The sequence is a jump near 1.1 s,
		// about one unit per half second later, a lift above 0.4, then hanging and a hanging jump.
		Build("Planche", "700 300");
		Do("click GameManager.PlayLevel", "wait 1.1");
		Assert.Equal("Jump", Animator("Player").lastTrigger);
		Do("wait 1.4");
		float x = PlayerController.Instance.transform.position.x;
		Do("wait 0.5");
		Assert.InRange(PlayerController.Instance.transform.position.x - x, 0.9f, 1.1f);
		Do("wait 1");
		Assert.True(PlayerController.Instance.transform.position.y > 0.4f);
		Do("wait 1.5");
		Assert.True(Animator("Player").GetBool("isHanging"));
		Do("wait 1");
		Assert.Equal("Hanging Jump", Animator("Player").lastTrigger);
		// During the hanging jump the element's collider is a trigger; ReplaceCharacter turns it
		// back into a solid collider.
		Assert.True(Find("Hanging Element").GetComponent<Collider>().isTrigger);
		Do("touch Point 3", "wait 2");
		Assert.NotNull(Find("Level Result Handler"));
		Do("click PlayerController.ReplaceCharacter");
		Assert.False(Find("Hanging Element").GetComponent<Collider>().isTrigger);
		// After touching the lift and then Point 0, the player ends up with no parent.
		Do("touch Lift", "wait 0.2", "touch Point 0", "wait 1");
		Assert.Null(PlayerController.Instance.transform.parent);
	}

	[Fact]
	public void CanvasEffectsFadeFlashAndSortAboveTheGame()
	{
		Canvas effects = Find("Effects Canvas").GetComponent<Canvas>();
		// The effects canvas must sort above the game canvas so that fades and flashes cover it.
		Assert.True(effects.sortingOrder > Find("Canvas").GetComponent<Canvas>().sortingOrder);
		CanvasGroup fade = Find("Fade").GetComponent<CanvasGroup>(), flash = Find("Flash").GetComponent<CanvasGroup>();
		// With these arguments the screen is fully faded at 0.6 s and clear again by 1.6 s.
		Do("click CanvasEffects.FadeOutIn 0.5 0.5 0.5 false true", "wait 0.6");
		Assert.Equal(1f, fade.alpha);
		Do("wait 1");
		Assert.Equal(0f, fade.alpha);
		Do("click CanvasEffects.Flash 1");
		Assert.True(flash.alpha > 0.9f);
		// A one-second FadeOut is about halfway at 0.5 s and complete at 1.1 s. By then the flash
		// has gone, and the effects canvas sorts at 10 or above.
		Do("wait 1.1", "click CanvasEffects.FadeOut 1 1 false ALL", "wait 0.5");
		Assert.InRange(fade.alpha, 0.3f, 0.7f);
		Do("wait 0.6");
		Assert.Equal(0f, flash.alpha);
		Assert.Equal(1f, fade.alpha);
		Assert.True(effects.sortingOrder >= 10);
		// ResetFade clears the fade within 2.1 s.
		Do("click CanvasEffects.ResetFade", "wait 2.1");
		Assert.Equal(0f, fade.alpha);
	}

	[Fact]
	public void QuitAndTheTheoryLinkGoThroughTheApplication()
	{
		// Console output is captured because the test expects the OpenURL and Quit calls to be
		// written there. The previous writer is restored even if a step throws.
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try { Do("click GameManager.LinkToURL", "click GameManager.QuitGame"); }
		finally { Console.SetOut(console); }
		Assert.Contains("Application.OpenURL https://fr.wikipedia.org/wiki/Poutre", output.ToString());
		Assert.Contains("Application.Quit", output.ToString());
	}
}
