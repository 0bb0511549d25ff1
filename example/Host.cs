/*
 * Runs the game without a window and turns text into play. Start registers the splash and game
 * scenes, fixes the culture, layer names and random seed, loads scene 0 and steps one frame. Each
 * Do parses one command line and finds scene objects by name. It then calls their UI event
 * handlers or, through reflection, a public method, prints any failure instead of throwing, and
 * steps a frame. Screen reads the live scene back as text, from the scene and level down to zones,
 * structures and the player. The drag, move, drop and tap commands share one pointer event, so its
 * position and drag state carry from line to line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The host's part: starts the game, drives frames and turns typed commands into what a player does.</summary>
public static class Host
{
	/// <summary>
	/// Seconds per simulated frame; Wait divides by it, so "wait 1" runs Round(1 / 0.02) = 50
	/// frames.
	/// </summary>
	public const float Frame = 0.02f;
	/// <summary>
	/// Shared by the pointer commands so that a drag's position and state last across lines; Start
	/// replaces it with one at (400, 300).
	/// </summary>
	static PointerEventData pointer = new PointerEventData();

	/// <summary>Starts the build: scene 0, the splash.</summary>
	public static void Start()
	{
		// With the invariant culture, float.Parse and the number formats in Screen use "." for
		// decimals whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Engine.Reset();
		Engine.Scenes.Clear();
		// The order of adding sets the build indexes: Splash is 0, which Load(0) opens, and Game
		// is 1.
		Engine.Scenes.Add(Scenes.Splash);
		Engine.Scenes.Add(Scenes.Game);
		// Listed by layer index, as Unity's built-in layers are (Water 4, UI 5), which puts
		// ConstructionZone at 8.
		LayerMask.names = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ConstructionZone" };
		// A fixed seed gives the same random numbers, and so the same output, for the same
		// commands on every run.
		UnityEngine.Random.InitState(1);
		pointer = new PointerEventData { position = new Vector2(400, 300) };
		Engine.Load(0);
		// One frame after loading sends the new objects their Start, so the first Screen already
		// shows their setup.
		Engine.Step(Frame);
	}

	public static void Wait(float seconds)
	{
		// Rounds to whole frames: "wait 0.005" gives 0.25, which rounds to 0, so no frame runs.
		for (int i = 0; i < Math.Round(seconds / Frame); i++)
			Engine.Step(Frame);
	}

	/// <summary>Does one typed command, then lets a frame pass.</summary>
	public static void Do(string line)
	{
		string[] words = line.Trim().Split(' ');
		// Everything after the command word, so names with spaces work: "tap Play Button" looks up
		// "Play Button".
		string rest = string.Join(" ", words.Skip(1));
		try
		{
			switch (words[0])
			{
				case "wait": Wait(float.Parse(rest)); return;
				// Case-insensitive, so "key space" gives KeyCode.Space; the key counts as down
				// during the Step at the end of Do.
				case "key": Engine.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
				case "click": Click(words[1], words.Skip(2).ToArray()); break;
				// The last word is the option index and the words before it are the object name:
				// "select Level Dropdown 2" sets "Level Dropdown" to 2.
				case "select": GameObject.Find(string.Join(" ", words.Skip(1).SkipLast(1))).GetComponent<Dropdown>().value = int.Parse(words.Last()); break;
				case "drag":
					pointer = new PointerEventData { position = pointer.position, dragging = true };
					GameObject.Find(rest).GetComponent<IBeginDragHandler>().OnBeginDrag(pointer);
					break;
				// Calls no handler; only code that reads this same event object sees the new
				// position.
				case "move": pointer.position = new Vector2(float.Parse(words[1]), float.Parse(words[2])); break;
				case "drop": pointer.dragging = false; break;
				case "tap": GameObject.Find(rest).GetComponent<IPointerClickHandler>().OnPointerClick(pointer); break;
				case "enter": GameObject.Find(rest).GetComponent<IPointerEnterHandler>().OnPointerEnter(pointer); break;
				case "exit": GameObject.Find(rest).GetComponent<IPointerExitHandler>().OnPointerExit(pointer); break;
				case "touch": PlayerController.Instance.transform.position = GameObject.Find(rest).transform.position; break;
				// A blank line reaches here as one empty word and lets no frame pass.
				case "": return;
				default: Console.WriteLine("Unknown command: " + words[0]); return;
			}
		}
		catch (Exception e)
		{
			// Click's Invoke wraps the game's own exception in TargetInvocationException;
			// unwrapping it prints the real type and message.
			e = e is TargetInvocationException ? e.InnerException : e;
			Console.WriteLine(e.GetType().Name + ": " + e.Message);
		}
		// Runs after failed commands too, but not after wait, blank or unknown ones, which return
		// early.
		Engine.Step(Frame);
	}

	/// <summary>What a UI button, or the scene, does: calls a public method of the scene's component.</summary>
	static void Click(string target, string[] args)
	{
		string[] parts = target.Split('.');
		// Matches the runtime type name across all behaviours; if nothing matches, First throws,
		// and Do prints the exception.
		Component component = (Component)UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).First(c => c.GetType().Name == parts[0]);
		// Takes the first method, in reflection order, that has this name and at least as many
		// parameters as were typed.
		MethodInfo method = component.GetType().GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length >= args.Length);
		// Parameters with no typed word take their declared default; enums parse by name; other
		// values convert with the invariant culture, so "click TimerManager.DisplayTimer false"
		// passes false.
		object[] values = method.GetParameters().Select((p, i) => i >= args.Length ? p.DefaultValue
			: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType)).ToArray();
		method.Invoke(component, values);
	}

	/// <summary>What the screen shows.</summary>
	public static string Screen()
	{
		StringBuilder screen = new StringBuilder("[" + SceneManager.GetActiveScene().name);
		GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
		if (game != null && game.CurrentLevel != null)
			screen.Append(" " + game.CurrentLevel.LevelID + (game.IsPlayMode ? " playing" : ""));
		CanvasEffects effects = UnityEngine.Object.FindObjectOfType<CanvasEffects>();
		CanvasGroup[] groups = effects != null ? effects.GetComponentsInChildren<CanvasGroup>() : new CanvasGroup[0];
		// Expects exactly two groups under CanvasEffects, the first read as the fade and the
		// second as the flash, in child order.
		if (groups.Length == 2)
		{
			Canvas effectsCanvas = effects.GetComponentInChildren<Canvas>();
			// "over" only if every other canvas sorts strictly lower; an equal sorting order
			// counts as under.
			bool over = UnityEngine.Object.FindObjectsOfType<Canvas>().All(c => c == effectsCanvas || c.sortingOrder < effectsCanvas.sortingOrder);
			screen.AppendFormat(" | fade {0:0.00} flash {1:0.00} {2} the game", groups[0].alpha, groups[1].alpha, over ? "over" : "under");
		}
		if (CameraManager.Instance != null && CameraManager.Instance.CurrentCamera != null)
			screen.Append(" | camera " + CameraManager.Instance.CurrentCamera.name);
		screen.AppendLine("]");
		GameObject canvas = GameObject.Find("Canvas");
		if (canvas != null)
			screen.AppendLine("Panels: " + string.Join(", ", Enumerable.Range(0, canvas.transform.childCount).Select(canvas.transform.GetChild)
				.Where(t => t.gameObject.activeSelf && t.name != "Pointer Border").Select(t => t.name)));
		foreach (CanvasGroup group in UnityEngine.Object.FindObjectsOfType<SplashScreenManager>().SelectMany(s => s.GetComponentsInChildren<CanvasGroup>()))
			screen.AppendFormat("{0} alpha {1:0.00}\n", group.name, group.alpha);
		// Visits every root's tree depth-first through InOrder, so texts appear in hierarchy
		// order; only enabled, active, non-empty texts are listed.
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(InOrder)
			.Select(t => t.GetComponent<Text>()).Where(t => t != null && t.enabled && t.gameObject.activeInHierarchy && t.text != ""))
			screen.AppendLine("  " + text.transform.parent.name + "/" + text.name + ": " + Regex.Replace(text.text, "<.*?>", "").Replace("\n", " | "));
		string buttons = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name));
		if (buttons != "")
			screen.AppendLine("Buttons: " + buttons);
		foreach (Dropdown dropdown in UnityEngine.Object.FindObjectsOfType<Dropdown>())
			screen.AppendLine(dropdown.name + ": " + string.Join(", ", dropdown.options.Select((o, i) => i + " " + o.text)) + "; chosen " + dropdown.value);
		int stars = UnityEngine.Object.FindObjectsOfType<Image>().Count(i => i.enabled && i.name == "Gold Star Image");
		if (stars > 0)
			screen.AppendLine("Gold stars: " + stars);
		if (PointerManager.Instance != null && PointerManager.Instance.IsActive)
		{
			Image border = GameObject.Find("Pointer Border").GetComponent<Image>();
			// A border colour with g at 1 and r at 0 is read as the pointer being over a zone.
			screen.AppendLine("Pointer at " + new Vector2(border.transform.position.x, border.transform.position.y) + (border.color.g == 1 && border.color.r == 0 ? " over a zone" : ""));
		}
		Camera camera = CameraManager.Instance != null ? CameraManager.Instance.CurrentCamera : null;
		if (game != null && game.CurrentLevel != null && camera != null)
		{
			foreach (ConstructionZone zone in game.CurrentLevel.GetComponentsInChildren<ConstructionZone>())
			{
				Vector3 point = camera.WorldToScreenPoint(zone.transform.position);
				screen.AppendFormat("{0} at ({1:0}, {2:0}): {3}\n", zone.name, point.x, point.y,
					string.Join(", ", zone.Structures.Where(s => s.gameObject.activeSelf).Select(s => s.name + (s == zone.BuiltStructure ? " built" : " previewed")).DefaultIfEmpty("empty")));
			}
			// A PositionID of -1 marks the environment structures; a Rigidbody that is no longer
			// kinematic is shown as falling.
			foreach (StructuralElementHandler structure in game.CurrentLevel.GetComponentsInChildren<StructuralElementHandler>().Where(s => s.PositionID == -1))
			{
				Animator animator = structure.GetComponent<Animator>();
				screen.AppendLine(structure.name + (animator.lastTrigger != null ? ", last animation " + animator.lastTrigger : "") + (structure.GetComponent<Rigidbody>().isKinematic ? "" : ", falling"));
			}
		}
		if (PlayerController.Instance != null)
		{
			Animator animator = PlayerController.Instance.GetComponentInChildren<Animator>();
			screen.AppendLine("Player at " + PlayerController.Instance.transform.position + (animator.lastTrigger != null ? ", last animation " + animator.lastTrigger : "")
				+ (animator.GetBool("isWalking") ? ", walking" : "") + (animator.GetBool("isHanging") ? ", hanging" : "") + (animator.GetBool("isFalling") ? ", falling" : ""));
		}
		return screen.ToString();
	}

	static IEnumerable<Transform> InOrder(Transform parent)
	{
		// Pre-order walk: a parent, then each child's whole subtree in child order; A with
		// children B (holding C) and D gives A, B, C, D.
		return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).SelectMany(InOrder).Prepend(parent);
	}
}
