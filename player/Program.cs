// The start: does the Unity player's part (see README). Builds the scenes, starts at Scene_Loader, then reads commands,
// one a line, from standard input and runs frames; the game's log lines go to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
	const int c_PointerFrames = 10;

	public static int Main(string[] args)
	{
		string dataPath = Environment.GetEnvironmentVariable("TACTICS_DATA");
		if (args.Length == 2 && args[0] == "--data")
		{
			dataPath = args[1];
		}
		if (string.IsNullOrEmpty(dataPath))
		{
			dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tactics-player");
		}
		Start(dataPath);
		string line;
		while ((line = Console.ReadLine()) != null && Command(line) && !Engine.QuitRequested)
		{
		}
		return 0;
	}

	// builds the player's scenes and prefabs and loads the first scene, as the built game starts
	public static void Start(string dataPath)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Engine.PersistentDataPath = dataPath;
		Engine.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		Scenes.Register();
		Engine.Start("Scene_Loader");
	}

	// runs one command; false when the player should end
	public static bool Command(string line)
	{
		try
		{
			return Run(line);
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
		}
		Console.WriteLine("cannot read: " + line + " (click PATH, key KEYCODE, tap X Y, drag X1 Y1 X2 Y2, wait SECONDS, show, quit)");
		return true;
	}

	static bool Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0].ToLowerInvariant())
		{
			case "":
				break;
			case "click":
				GameObject go = GameObject.Find(rest);
				if (go == null)
				{
					Console.WriteLine("click: no active object at " + rest);
					break;
				}
				UICamera.Click(go);
				Engine.Frame();
				break;
			case "key":
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				Engine.Frame();
				break;
			case "tap":
				float[] tap = Numbers(rest, 2);
				Pointer(new Vector2(tap[0], tap[1]), new Vector2(tap[0], tap[1]));
				break;
			case "drag":
				float[] drag = Numbers(rest, 4);
				Pointer(new Vector2(drag[0], drag[1]), new Vector2(drag[2], drag[3]));
				break;
			case "wait":
				Engine.RunSeconds(Numbers(rest, 1)[0]);
				break;
			case "show":
				foreach (string shown in Show())
				{
					Console.WriteLine(shown);
				}
				break;
			case "quit":
				return false;
			default:
				throw new FormatException();
		}
		return true;
	}

	static float[] Numbers(string text, int count)
	{
		string[] parts = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float[] numbers = new float[count];
		for (int i = 0; i < count; ++i)
		{
			numbers[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
		}
		return numbers;
	}

	// the left mouse button goes down at 'from', moves to 'to' over a few frames and goes up there
	static void Pointer(Vector2 from, Vector2 to)
	{
		for (int i = 0; i <= c_PointerFrames; ++i)
		{
			Engine.SetMouse(Vector2.Lerp(from, to, (float)i / c_PointerFrames), true);
			Engine.Frame();
			if (from == to)
			{
				break;
			}
		}
		Engine.SetMouse(to, false);
		Engine.Frame();
	}

	// what the screen shows: the scene's name, then the text of every active, enabled UILabel in hierarchy order; in a
	// level also each character: its name, HP, AP and the screen point of its chest, where a tap hits it
	public static List<string> Show()
	{
		List<string> lines = new List<string>();
		lines.Add(Application.loadedLevelName);
		foreach (Transform transform in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
		{
			if (transform.parent == null)
			{
				ShowLabels(transform, transform.name, lines);
			}
		}
		CCameraStrategy strategy = CCameraManager.GetStrategyCamera();
		if (CLevelInit.IsPlayableLvl() && strategy != null && strategy.GetCameraComponent() != null)
		{
			foreach (CCharacter character in UnityEngine.Object.FindObjectsOfType(typeof(CCharacter)))
			{
				CCharData data = character.GetCharDataComponent();
				Vector3 point = strategy.GetCameraComponent().WorldToScreenPoint(character.GetChestPos());
				lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0}: HP {1}, AP {2}, {3}, tap {4:0} {5:0}", character.name,
					data.GetHP(), data.GetCurrAP(), character.GetCurrState(), point.x, point.y));
			}
		}
		return lines;
	}

	static void ShowLabels(Transform transform, string path, List<string> lines)
	{
		UILabel label = transform.GetComponent<UILabel>();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
		{
			lines.Add("  " + path + ": " + label.text.Replace("\n", " / "));
		}
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeInHierarchy)
			{
				ShowLabels(child, path + "/" + child.name, lines);
			}
		}
	}
}
