using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's game scene and plays it through the example's commands.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Host.Start();
		Engine.Load(1);
		Host.Wait(0.1f);
	}

	protected static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Do(command);
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	protected static string TextOf(string name, string path = null)
	{
		Transform t = Find(name).transform;
		return (path == null ? t : t.FindChild(path)).GetComponent<Text>().text;
	}

	protected static string Stack(string item) { return TextOf(item, "Base/Header/Stack"); }

	protected static string[] Objectives()
	{
		return Object.FindObjectsOfType<ObjectivePanelHandler>().Select(o => o.transform.FindChild("Texts Panel/Text").GetComponent<Text>().text)
			.Select(t => System.Text.RegularExpressions.Regex.Replace(t, "<.*?>", "")).ToArray();
	}

	/// <summary>Chooses a level from the pause menu.</summary>
	protected static void Choose(Level.LevelID level)
	{
		Do("click GameManager.Pause true", "key L", "select Level Select " + (int)level, "click GameManager.LevelSelectValidate");
	}

	/// <summary>Closes the statements, opens the inventory and drops each item on its screen point.</summary>
	protected static void Build(params string[] itemsAndPoints)
	{
		Do("click GameManager.StartLevel", "click Inventory.Toggle");
		for (int i = 0; i < itemsAndPoints.Length; i += 2)
			Do("drag " + itemsAndPoints[i], "move " + itemsAndPoints[i + 1], "drop");
	}

	protected static Animator Animator(string name) { return Find(name).GetComponentInChildren<Animator>(); }
}
