// The host's part: loads the scene, then reads one command a line from standard input and runs
// at least one frame for each. Log lines and sounds print as they happen.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main () {
		Start ();
		string line;
		// Stops once Application.Quit sets Host.quit or standard input ends.
		while (!Host.quit && (line = System.Console.ReadLine ()) != null) {
			Do (line);
		}
	}

	/// <summary>
	/// Register must come before Load. Load builds the scene and wakes its behaviours at once, and
	/// the following Frame gives them Start and a first Update.
	/// </summary>
	public static void Start () {
		MainScene.Register ();
		Host.Load ("Main");
		Host.Frame ();
	}

	/// <summary>
	/// Blank lines are ignored and run no frame. Every other line, unknown ones included, is echoed
	/// and ends with one Frame.
	/// </summary>
	public static void Do (string line) {
		var words = line.Split (' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		System.Console.WriteLine ("> " + line);
		// Only a second word of right picks button 1; left, anything else or nothing picks 0.
		int button = words.Length > 1 && words [1] == "right" ? 1 : 0;
		switch (words [0]) {
		case "mouse":
			Host.Mouse (float.Parse (words [1]), float.Parse (words [2]));
			break;
		case "down":
			Host.Press (button);
			break;
		case "up":
			Host.Release (button);
			break;
		case "key":
			Host.Key (System.Enum.Parse<KeyCode> (words [1]));
			break;
		case "click":
			// Only active objects are searched, and the button must be interactable.
			var target = Object.FindObjectsOfType<Button> ().FirstOrDefault (b => b.gameObject.name == words [1] && b.interactable);
			if (target) {
				target.onClick.Invoke ();
			} else {
				System.Console.WriteLine ("no active button " + words [1]);
			}
			break;
		case "wait":
			// The loop starts at 1 because Do runs one more frame at its end. So wait 1 gives
			// about 49 frames here plus that one, some 50 steps of 0.02 seconds.
			for (int i = 1; i < float.Parse (words [1]) / Host.step; i++) {
				Host.Frame ();
			}
			break;
		case "show":
			Show ();
			break;
		default:
			System.Console.WriteLine ("commands: mouse X Y, down left|right, up left|right, key NAME, click NAME, wait S, show");
			break;
		}
		Host.Frame ();
	}

	/// <summary>
	/// The world position through the main camera, rounded to whole pixels, as x,y.
	/// </summary>
	static string Screen (Component c) {
		var p = Camera.main.WorldToScreenPoint (c.transform.position);
		return Mathf.Round (p.x) + "," + Mathf.Round (p.y);
	}

	static void Show () {
		var ship = Ship.inst;
		System.Console.WriteLine ("credits " + ship.credits + ", days " + ship.days.ToString ("0.0") + ", speed " + ship.speed + ", thrust " + ship.thrust
			+ ", nebulous " + ship.nebulous + ", phase " + ship.currentPhase + ", jumps " + ship.numberJumps);
		System.Console.WriteLine ("windows: " + string.Join (", ", MainScene.canvas.GetComponentsInChildren<Transform> ()
			.Where (t => t.parent == MainScene.canvas.transform).Select (t => t.gameObject.name)));
		foreach (var text in Object.FindObjectsOfType<Text> ().Where (t => t.text != "")) {
			System.Console.WriteLine ("text " + text.gameObject.name + ": " + text.text.Replace ("\n", " / "));
		}
		foreach (var b in Object.FindObjectsOfType<Button> ()) {
			System.Console.WriteLine ("button " + b.gameObject.name + (b.interactable ? "" : " (off)"));
		}
		foreach (var part in Object.FindObjectsOfType<ShipComp> ()) {
			// The tests run in order, so a fitted part shows as fitted even if it is cargo, a
			// pirate or bought.
			string state = part.ship ? "fitted" : part.isCargo ? "cargo" : part.isEnemy ? "pirate" : part.isBought ? "free" : "for sale, $ " + part.worth;
			System.Console.WriteLine ("part " + part.textName + " at " + Screen (part) + ", " + state);
		}
		foreach (var block in Object.FindObjectsOfType<BlobBlock> ()) {
			System.Console.WriteLine ("block " + block.blockPos + " at " + Screen (block) + (block.connectedShipComp ? ", holds " + block.connectedShipComp.textName : ""));
		}
	}
}
