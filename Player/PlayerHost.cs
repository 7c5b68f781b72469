// Player: the host example that does Unity's part: builds a scene from its scene class, runs frames and feeds input (DESIGN.md, "Player").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Pointer = UnityEngine.StandIn.Pointer;

public class PlayerHost
{
	public const string StartScene = "LoadMainMenuScene";

	public const string Usage = "commands: wait SECONDS | tree | click NAME | type NAME TEXT | tap NAME | drag NAME TARGET | say FILE.wav | key KEYCODE | keys TEXT | gui [LABEL] | show WINDOWCLASS | scene NAME | quit";

	// Seconds of frames run after each command, so that its effects show.
	public float SecondsAfterCommand = 0.1f;

	// Set by "quit".
	public bool Quit { get; private set; }

	private readonly Assembly _game;

	public PlayerHost() : this(Assembly.Load(new AssemblyName("Assembly-CSharp")))
	{
	}

	public PlayerHost(Assembly game)
	{
		_game = game;
		Host.SceneBuilder = BuildScene;
	}

	// Opens a scene (SceneManager.LoadScene asks the builder below) and runs a few frames.
	public void Open(string scene)
	{
		SceneManager.LoadScene(scene);
		Host.Run(SecondsAfterCommand);
	}

	// Builds the scene as Unity would from its scene file: camera, event system, and the scene class on its own object.
	public void BuildScene(string name)
	{
		Type type = FindSceneClass(name);
		if (type == null)
		{
			Console.WriteLine("no scene class for " + name);
			return;
		}
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>().orthographic = true;
		new GameObject("EventSystem").AddComponent<EventSystem>();
		Build(type, name).SetActive(true);
	}

	// An inactive object of the class as a scene file holds it: a copy of its type prefab, else the class on a blank object; unset references filled.
	private static GameObject Build(Type type, string name)
	{
		GameObject prefab = Host.LoadTypePrefab(type);
		if (prefab != null)
			prefab.SetActive(false);
		GameObject built = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(name);
		built.name = name;
		built.SetActive(false);
		if (prefab == null)
			built.AddComponent(type);
		Host.FillBlankReferences(built);
		return built;
	}

	// Puts a window of the class into the running scene and shows it through the game's WindowManager, as a scene's button does.
	public AnimatedWindow ShowWindow(string className)
	{
		Type type = FindSceneClass(className);
		if (type == null || !typeof(AnimatedWindow).IsAssignableFrom(type))
			return null;
		return App.Instance.WindowManager.ShowWindow((AnimatedWindow)Build(type, type.Name).GetComponent(type));
	}

	// The MonoBehaviour class named `name` (full or short name), else the one whose `const string SceneName` is `name`.
	public Type FindSceneClass(string name)
	{
		Type[] types;
		try
		{
			types = _game.GetTypes();
		}
		catch (ReflectionTypeLoadException e)
		{
			types = e.Types.Where(t => t != null).ToArray();
		}
		List<Type> classes = types
			.Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
			.OrderBy(t => t.FullName, StringComparer.Ordinal)
			.ToList();
		return classes.FirstOrDefault(t => t.FullName == name)
			?? classes.FirstOrDefault(t => t.Name == name)
			?? classes.FirstOrDefault(t => SceneNameOf(t) == name);
	}

	private static string SceneNameOf(Type type)
	{
		FieldInfo field = type.GetField("SceneName", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
		if (field == null || !field.IsLiteral || field.FieldType != typeof(string))
			return null;
		return (string)field.GetRawConstantValue();
	}

	// Runs one command line; returns what it has to say (may be empty). Game exceptions are not caught here.
	public string Execute(string commandLine)
	{
		string line = (commandLine ?? "").Trim();
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		List<string> words = Split(rest);
		string output = "";
		switch (command)
		{
			case "":
				return "";
			case "quit":
				Quit = true;
				return "";
			case "wait":
				float seconds;
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					return Usage;
				Host.Run(seconds);
				return "";
			case "tree":
				return Tree();
			case "click":
			case "tap":
			{
				GameObject target = Find(Unquote(rest), ref output);
				if (target == null)
					return output;
				if (command == "click")
					Pointer.Click(target);
				else
					Host.Tap(target);
				break;
			}
			case "type":
			{
				if (words.Count < 1)
					return Usage;
				GameObject target = Find(words[0], ref output);
				if (target == null)
					return output;
				InputField field = target.GetComponentInChildren<InputField>();
				if (field == null)
					return "no InputField on " + words[0];
				string typed = rest.Substring(rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : words[0].Length).Trim();
				TypeInto(field, Unquote(typed));
				break;
			}
			case "drag":
			{
				if (words.Count != 2)
					return Usage;
				GameObject from = Find(words[0], ref output);
				GameObject to = Find(words[1], ref output);
				if (from == null || to == null)
					return output;
				Pointer.Drag(from, to);
				Host.Drag(from, to);
				break;
			}
			case "say":
				if (rest.Length == 0)
				{
					Devices.MicrophoneWav = null;
					break;
				}
				string path = Path.GetFullPath(Unquote(rest));
				if (!File.Exists(path))
					return "no file " + path;
				Devices.MicrophoneWav = path;
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(rest, out key))
					return Usage;
				Devices.PressKey(key);
				break;
			case "keys":
				Devices.Type(Unquote(rest));
				break;
			case "gui":
				if (rest.Length == 0)
					return string.Join("\n", Host.GuiTexts.Skip(Math.Max(0, Host.GuiTexts.Count - 20)));
				Devices.PressGuiButton(Unquote(rest));
				break;
			case "show":
				if (ShowWindow(Unquote(rest)) == null)
					return "no window class " + rest;
				break;
			case "scene":
				if (rest.Length == 0)
					return Usage;
				SceneManager.LoadScene(Unquote(rest));
				break;
			default:
				return Usage;
		}
		Host.Run(SecondsAfterCommand);
		return output;
	}

	// A user typing the text (onValueChanged) then leaving the field (onEndEdit).
	private static void TypeInto(InputField field, string text)
	{
		int changes = 0;
		UnityEngine.Events.UnityAction<string> count = value => changes++;
		field.onValueChanged.AddListener(count);
		field.text = text;
		field.onValueChanged.RemoveListener(count);
		if (changes == 0)
			field.onValueChanged.Invoke(field.text);
		field.onEndEdit.Invoke(field.text);
	}

	private static GameObject Find(string name, ref string output)
	{
		GameObject found = Host.FindAnyByName(name);
		if (found == null)
			output += (output.Length > 0 ? "\n" : "") + "no active object " + name;
		return found;
	}

	// Active objects as an indented tree: name, component type names, visible texts.
	public string Tree()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject root in Host.Roots().ToList())
			Tree(root, 0, text);
		return text.ToString().TrimEnd('\n');
	}

	private static void Tree(GameObject gameObject, int depth, StringBuilder text)
	{
		if (gameObject == null || !gameObject.activeSelf)
			return;
		text.Append(' ', depth * 2).Append(gameObject.name);
		List<string> names = gameObject.GetComponents<Component>()
			.Where(c => c != null && !(c is Transform && !(c is RectTransform)))
			.Select(c => c.GetType().Name)
			.ToList();
		if (names.Count > 0)
			text.Append(" [").Append(string.Join(", ", names)).Append(']');
		foreach (Text label in gameObject.GetComponents<Text>())
			text.Append(" \"").Append(Escape(label.text)).Append('"');
		foreach (TextMesh label in gameObject.GetComponents<TextMesh>())
			text.Append(" \"").Append(Escape(label.text)).Append('"');
		text.Append('\n');
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
			Tree(transform.GetChild(i).gameObject, depth + 1, text);
	}

	private static string Escape(string text)
	{
		return (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
	}

	// Words split on spaces; "double quotes" hold a word with spaces.
	private static List<string> Split(string text)
	{
		List<string> words = new List<string>();
		StringBuilder word = null;
		bool quoted = false;
		foreach (char c in text)
		{
			if (c == '"')
			{
				quoted = !quoted;
				word = word ?? new StringBuilder();
			}
			else if (c == ' ' && !quoted)
			{
				if (word != null)
					words.Add(word.ToString());
				word = null;
			}
			else
				(word = word ?? new StringBuilder()).Append(c);
		}
		if (word != null)
			words.Add(word.ToString());
		return words;
	}

	private static string Unquote(string text)
	{
		return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
	}
}
