/*
 * Runs the game from standard input instead of an engine loop. Main registers the scene builders,
 * starts BlackScreen, and passes each line to Run until quit, end of input or a quit request.
 * Commands drive input and frames, act on named objects, and print the active hierarchy.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost {

// The host: plays Unity's part. Starts the first scene, then runs typed commands, one a line.
public static class Program {

	public static void Main() {
		SceneBuilders.RegisterAll();
		EngineHost.Start("BlackScreen");
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null) {
			try {
				if (!Run(line)) {
					break;
				}
			} catch (Exception e) {
				// The message is flattened onto one line; the loop then continues with the next
				// command.
				EngineHost.output(e.Message.Replace(Environment.NewLine, " "));
			}
		}
		// As when the window closes: the frame ends with OnApplicationQuit and PlayerPrefs saved.
		Application.Quit();
		EngineHost.Frame();
	}

	// Runs one command; false for quit.
	public static bool Run(string line) {
		// The line splits into at most three parts, and the rest of the line stays whole. For
		// example, "type EmailField some text" types "some text".
		string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return true;
		}
		string arg = w.Length > 1 ? w[1] : "";
		string rest = w.Length > 2 ? w[2] : "";
		switch (w[0]) {
		case "quit":
			return false;
		case "frames":
			EngineHost.Frames(int.Parse(arg));
			break;
		// A key press runs as press, one frame, release, one frame. The hold and release commands
		// split this across two commands.
		case "key":
			EngineHost.PressKey(Key(arg));
			EngineHost.Frame();
			EngineHost.ReleaseKey(Key(arg));
			EngineHost.Frame();
			break;
		case "hold":
			EngineHost.PressKey(Key(arg));
			break;
		case "release":
			EngineHost.ReleaseKey(Key(arg));
			break;
		case "button":
			EngineHost.PressButton(arg);
			EngineHost.Frame();
			break;
		case "axis":
			// the value is the last word; the name, all before it (e.g. Mouse ScrollWheel)
			string axis = (arg + " " + rest).Trim();
			// For "Mouse ScrollWheel 0.5", the last space separates the name from 0.5. A single
			// word has no space, so Substring gets -1 and throws, and Main prints the message.
			int last = axis.LastIndexOf(' ');
			EngineHost.SetAxis(axis.Substring(0, last), Number(axis.Substring(last + 1)));
			break;
		case "click":
			Click(Find(arg));
			break;
		case "type":
			Find(arg).GetComponent<InputField>().text = rest;
			break;
		case "tilt":
			EngineHost.SetTilt(new Vector3(Number(arg), -1, 0));
			break;
		case "size":
			Screen.SetResolution(int.Parse(arg), int.Parse(rest), Screen.fullScreen);
			break;
		case "slide":
			Find(arg).GetComponent<Slider>().value = Number(rest);
			break;
		case "screen":
			EngineHost.output("scene " + EngineHost.sceneName);
			foreach (GameObject root in EngineHost.Roots()) {
				Show(root);
			}
			break;
		default:
			EngineHost.output("unknown command: " + line);
			break;
		}
		return true;
	}

	static KeyCode Key(string name) {
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	static float Number(string s) {
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Buttons have their onClick run, toggles are flipped, and any other object receives
	/// OnMouseDown.
	/// </summary>
	static void Click(GameObject go) {
		if (go.GetComponent<Button>() != null) {
			go.GetComponent<Button>().onClick.Invoke();
		} else if (go.GetComponent<Toggle>() != null) {
			go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
		} else {
			EngineHost.SendMessageTo(go, "OnMouseDown");
		}
	}

	// The first active object of that name, in hierarchy order.
	public static GameObject Find(string name) {
		GameObject found = GameObject.Find(name);
		if (found == null) {
			throw new ArgumentException("no active object named " + name);
		}
		return found;
	}

	/// <summary>
	/// Prints the components of each active object, then recurses into its children. An inactive
	/// object stops the walk, so nothing beneath it is printed.
	/// </summary>
	static void Show(GameObject go) {
		if (!go.activeSelf) {
			return;
		}
		if (go.GetComponent<Text>() != null) {
			EngineHost.output("Text " + go.name + ": " + go.GetComponent<Text>().text);
		}
		if (go.GetComponent<TextMesh>() != null) {
			EngineHost.output("TextMesh " + go.name + ": " + go.GetComponent<TextMesh>().text);
		}
		if (go.GetComponent<Slider>() != null) {
			EngineHost.output("Slider " + go.name + ": " + go.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture));
		}
		if (go.GetComponent<Toggle>() != null) {
			EngineHost.output("Toggle " + go.name + ": " + (go.GetComponent<Toggle>().isOn ? "on" : "off"));
		}
		if (go.GetComponent<Button>() != null) {
			EngineHost.output("Button " + go.name);
		}
		for (int i = 0; i < go.transform.childCount; i++) {
			Show(go.transform.GetChild(i).gameObject);
		}
	}
}

}
