/*
 * Rule checks for scoring, inventory data and level order, using the same scripted helpers as the
 * scene tests. Valid reads the achieved flag of the objective panel of a given type. Succeed
 * enters play mode and then calls the level's success directly, so results can be checked without
 * waiting for the walk. The theories run one case per item or timing to show how these choices
 * decide the bonus, respectable and time objectives and whether the next level unlocks.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using LevelID = Level.LevelID;
using ObjectiveType = ObjectivePanelHandler.ObjectiveType;

public class RuleTests : GameTest
{
	static bool Valid(ObjectiveType type)
	{
		// First throws if no objective panel of that type exists.
		return UnityEngine.Object.FindObjectsOfType<ObjectivePanelHandler>().First(o => o.Type == type).ObjectifAchieved;
	}

	/// <summary>Plays the current level until the end is reached, as walking it would.</summary>
	static void Succeed()
	{
		Do("click GameManager.PlayLevel");
		// Success is called right after PlayLevel, so the walk's duration is skipped.
		GameManager.Instance.CurrentLevel.Success();
	}

	[Theory]
	[InlineData("Planche", true, true, true)]
	[InlineData("Poutre bois", false, true, true)]
	[InlineData("Poutre acier", false, false, true)]
	public void ExperimentationObjectivesFollowTheConstructionType(string item, bool bonus, bool respectable, bool unlocked)
	{
		// On level 2 only the plank meets the bonus, and steel also misses respectable. Every item
		// still unlocks the next level, and no theory panel appears.
		Choose(LevelID.LEVEL_2);
		Build(item, "700 300");
		Succeed();
		Assert.Contains("Mission Réussie\nSuccès", Objectives());
		Assert.Contains("Objectif bonus\nPlanche : économique", Objectives());
		Assert.Equal(bonus, Valid(ObjectiveType.BONUS));
		Assert.Equal(respectable, Valid(ObjectiveType.REPSECTABLE));
		Assert.Equal(unlocked, Find("Next Level Button") != null);
		Assert.Equal(!unlocked, Find("Locked Next Level Button") != null);
		Assert.Null(Find("Theory Panel"));
	}

	[Theory]
	[InlineData("Poutre acier", 0, "- ", true, false)]
	[InlineData("Poutre bois", 35, "+ ", false, true)]
	public void TimedLevelsNeedAllThreeStars(string item, float waitBeforePlay, string timePrefix, bool timeValid, bool bonusValid)
	{
		// Playing steel at once meets the time objective but misses the bonus. Waiting 35 s of the
		// countdown with wood loses the time objective but gets the bonus. Either way one star is
		// missing, so the next level stays locked.
		Build(item, "400 300");
		Host.Wait(waitBeforePlay);
		Succeed();
		Assert.Contains(Objectives(), o => o.StartsWith("Objectif temps\n" + timePrefix));
		Assert.Equal(timeValid, Valid(ObjectiveType.TIME));
		Assert.Equal(bonusValid, Valid(ObjectiveType.BONUS));
		Assert.NotNull(Find("Locked Next Level Button"));
		Assert.Null(Find("Next Level Button"));
	}

	[Fact]
	public void StepLevelsRateTheirSteps()
	{
		Choose(LevelID.LEVEL_3b1);
		Build("Poutre bois", "400 300");
		Succeed();
		// Both lists are sorted so that only the set of objective texts is compared, not their
		// order.
		Assert.Equal(new[] { "Etape Réussie\nSuccès", "Premier objectif\nPoser la poutre", "Second objectif\nFilet" }.OrderBy(o => o), Objectives().OrderBy(o => o));
		Assert.True(Valid(ObjectiveType.REPSECTABLE));
		Assert.False(Valid(ObjectiveType.BONUS));
	}

	[Fact]
	public void Level3MatchesTheSituationOfTheBuiltZones()
	{
		Choose(LevelID.LEVEL_3);
		// Steel at both zones gives situation 1, which does not meet the wooden-bridge bonus.
		Build("Poutre acier", "500 300", "Poutre acier", "700 300");
		Succeed();
		Assert.Equal(1, GameManager.Instance.CurrentLevel.Situation);
		Assert.Contains("Objectif bonus\nPont bois : appuis 0 et 1", Objectives());
		Assert.False(Valid(ObjectiveType.BONUS));
	}

	[Fact]
	public void ItemDataThatIsNotANumberIsAnError()
	{
		// A weight entry whose value is not a number makes drawing the inventory throw.
		Inventory.Instance.items[0].itemData = new[] { "P$lourd" };
		Assert.Throws<ArgumentException>(() => Inventory.Instance.Draw());
		// With the length value left empty, a non-numeric value in the first statement's data is
		// expected to throw as well.
		Inventory.Instance.items[0].itemData = new[] { "L$" };
		GameManager.Instance.CurrentLevel.CurrentScenario.statements[0].data[0].data = "huit m";
		Assert.Throws<ArgumentException>(() => Inventory.Instance.Draw());
	}

	[Fact]
	public void EmptyStacksAndPlayModeRefuseDragsAndEndlessStacksStayBlank()
	{
		Choose(LevelID.LEVEL_4);
		Build("Glace", "400 300");
		// Level 4's single ice block reads 0 once used and can no longer be dragged.
		Assert.Equal("0", Stack("Glace"));
		Do("drag Glace");
		Assert.False(PointerManager.Instance.IsActive);
		Choose(LevelID.LEVEL_2);
		Build("Planche", "700 300");
		// The plank stack on level 2 shows no count, and drags are refused in play mode.
		Assert.Equal("", Stack("Planche"));
		Do("click GameManager.PlayLevel", "click Inventory.Toggle", "drag Planche");
		Assert.False(PointerManager.Instance.IsActive);
	}

	[Fact]
	public void ExperimentationLevelsNeverFailOnFalls()
	{
		Choose(LevelID.LEVEL_2);
		Do("click GameManager.StartLevel", "click GameManager.PlayLevel");
		for (int i = 0; i < 3; i++)
			Do("click PlayerController.ReplaceCharacter");
		// Three falls on level 2 are counted but do not cause defeat, unlike the same count on
		// level 1.
		Assert.Equal(3, GameManager.Instance.CurrentLevel.FallsAmount);
		Assert.NotEqual("Defeat", Animator("Player").lastTrigger);
	}

	[Fact]
	public void CountdownStopsAtZero()
	{
		// Waiting 61 s passes the end of the 60 s countdown, which stops at zero instead of going
		// below it.
		Do("click GameManager.StartLevel", "wait 61");
		Assert.Equal("00:00", TextOf("Timer Text"));
		Assert.Equal(0, TimerManager.Instance.Timer.CountdownTime.ToSeconds());
	}

	[Fact]
	public void HangingElementCanFallWithTheCharacterAndIsPutBack()
	{
		Choose(LevelID.LEVEL_2);
		GameObject hanging = Find("Hanging Element");
		// Setting fallWithPlayer makes the element drop together with the character;
		// ReplaceCharacter makes its rigidbody kinematic again.
		Scenes.Set(hanging.GetComponent<HangingElement>(), "fallWithPlayer", true);
		Build("Planche", "700 300");
		Do("click GameManager.PlayLevel", "wait 6.5");
		Assert.True(PlayerController.Instance.IsFalling);
		Assert.False(hanging.GetComponent<Rigidbody>().isKinematic);
		Assert.Null(Camera.main.transform.parent);
		Do("click PlayerController.ReplaceCharacter");
		Assert.False(PlayerController.Instance.IsFalling);
		Assert.True(hanging.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void CharacterStandsUpOnTheGroundUnlessFalling()
	{
		Transform character = Find("Character").transform;
		// On the ground, a tilted character is righted within three seconds; after Fall it stays
		// tilted.
		character.rotation = Quaternion.Euler(new Vector3(30, 90, 0));
		Do("wait 3");
		Assert.InRange(character.up.y, 0.99f, 1.01f);
		Do("click PlayerController.Fall");
		character.rotation = Quaternion.Euler(new Vector3(30, 90, 0));
		Do("wait 3");
		Assert.True(character.up.y < 0.9f);
	}

	[Fact]
	public void LevelsFollowEachOtherUntilTheLast()
	{
		// Next steps through the levels, leads 3 into its b steps and 3b4 on to 4, and returns
		// LEVEL_5 for LEVEL_5.
		Assert.Equal(LevelID.LEVEL_2, LevelID.LEVEL_1.Next());
		Assert.Equal(LevelID.LEVEL_3b1, LevelID.LEVEL_3.Next());
		Assert.Equal(LevelID.LEVEL_4, LevelID.LEVEL_3b4.Next());
		Assert.Equal(LevelID.LEVEL_5, LevelID.LEVEL_5.Next());
	}
}
