// The scene that the Unity editor would hold, built in code on the stand-in engine: camera, sky,
// the five jump points, the parts for sale, the ship, the windows and the prefabs.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Register puts Build under "Main", and the host calls Build on each load of that scene after
/// killing the old root objects. The prefabs live in static fields, because Host.Prefab takes them
/// out of the object list that a reload clears.
/// </summary>
public static class MainScene {
	/// <summary>
	/// Set again by every Build. Program.Show lists its direct children as the open windows.
	/// </summary>
	public static GameObject canvas;
	/// <summary>
	/// Build tests only blockPrefab to decide whether all of these exist, so MakePrefabs must make
	/// every one or none.
	/// </summary>
	static GameObject blockPrefab, eyePrefab, normalCargo, scrapCargo, preciousCargo, piratePrefab, emitterPrefab;

	/// <summary>
	/// Must run before Host.Load ("Main"), since the load looks the name up in the host's scene
	/// dictionary and a missing key throws.
	/// </summary>
	public static void Register () {
		Host.AddScene ("Main", Build);
	}

	/// <summary>
	/// Coordinates are local to the parent. With no parent, or one that tests false, the object is
	/// a root: a part made at (-100, 80) under Home, which sits at x 0, lands at world (-100, 80).
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, float x = 0, float y = 0) {
		var go = new GameObject (name);
		go.transform.parent = parent ? parent.transform : null;
		go.transform.localPosition = new Vector3 (x, y, 0);
		return go;
	}

	static CircleCollider2D Circle (GameObject go, float radius, bool trigger = false) {
		var c = go.AddComponent<CircleCollider2D> ();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	static Rigidbody2D Body (GameObject go, float mass) {
		var body = go.AddComponent<Rigidbody2D> ();
		body.mass = mass;
		return body;
	}

	/// <summary>A ship part: a body, the drag and connect joints and one solid circle.</summary>
	static ShipComp Part (string name, GameObject parent = null, float x = 0, float y = 0, int worth = 0, float maxDamage = 1000) {
		var go = Make (name, parent, x, y);
		Body (go, 1);
		go.AddComponent<TargetJoint2D> ();
		go.AddComponent<FixedJoint2D> ();
		Circle (go, 4);
		var comp = go.AddComponent<ShipComp> ();
		comp.textName = name;
		comp.worth = worth;
		comp.maxDamage = maxDamage;
		return comp;
	}

	static GameObject Cargo (string name, int worth) {
		// Cargo gets maxDamage 0 and its worth from the caller. Host.Prefab then keeps the
		// original out of searches and messages, so only copies act in the scene.
		var comp = Part (name, null, 0, 0, worth, 0);
		comp.isCargo = true;
		Host.Prefab (comp.gameObject);
		return comp.gameObject;
	}

	/// <summary>
	/// An empty text keeps the label out of Program.Show, which prints only non-empty texts.
	/// </summary>
	static Text Label (GameObject parent, string name, string text = "") {
		var label = Make (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Makes an object named after the stat that holds a caption and a value label, and returns the
	/// value for the info window to fill. Row (stats, "Gas") gives "Gas label" showing Gas and an
	/// empty "Gas value".
	/// </summary>
	static Text Row (GameObject statBlock, string name) {
		var row = Make (name, statBlock);
		Label (row, name + " label", name);
		return Label (row, name + " value");
	}

	/// <summary>
	/// The object name is what Program's click command matches, so "Jump" here is the word typed as
	/// click Jump.
	/// </summary>
	static Button MakeButton (GameObject parent, string name, UnityAction onClick, float x = 0, float y = 0) {
		var button = Make (name, parent, x, y).AddComponent<Button> ();
		button.onClick.AddListener (onClick);
		return button;
	}

	/// <summary>
	/// Each prefab gets all its children before Host.Prefab, which walks only the children that
	/// exist at that moment. A child added later would stay in the scene list.
	/// </summary>
	static void MakePrefabs () {
		blockPrefab = Make ("Blob block");
		Body (blockPrefab, 1);
		var joint = blockPrefab.AddComponent<RelativeJoint2D> ();
		joint.maxForce = 100000;
		joint.enabled = false;
		Circle (blockPrefab, 5, true);
		Make ("Goo", blockPrefab).AddComponent<ParticleSystem> ();
		blockPrefab.AddComponent<BlobBlock> ();
		Host.Prefab (blockPrefab);

		var eye = Part ("Eye", null, 0, 0, 0, 0);
		// Marked bought, so Program.Show reports an unfitted eye as free rather than for sale.
		eye.isBought = true;
		eyePrefab = eye.gameObject;
		var sprite = Make ("EyeSprite", eyePrefab);
		sprite.AddComponent<SpriteRenderer> ();
		sprite.AddComponent<EyeSprite> ();
		var lid = Make ("Lid", eyePrefab);
		lid.AddComponent<SpriteRenderer> ().enabled = false;
		lid.AddComponent<EyeBallLid> ();
		var pupil = Make ("Pupil", eyePrefab);
		pupil.AddComponent<SpriteRenderer> ();
		pupil.AddComponent<EyeBallPupil> ().eyeSize = 2;
		Host.Prefab (eyePrefab);

		normalCargo = Cargo ("Cargo", 2);
		scrapCargo = Cargo ("Scrap", 1);
		preciousCargo = Cargo ("Precious cargo", 8);

		var pirate = Part ("Pirate", null, 0, 0, 0, 500);
		pirate.isEnemy = true;
		pirate.GetComponent<Rigidbody2D> ().mass = 2;
		pirate.threat = 1;
		piratePrefab = pirate.gameObject;
		Make ("Sprite", piratePrefab).AddComponent<SpriteRenderer> ();
		// The grab trigger sits 4 units ahead with radius 3, so it spans x 1 to 7 and reaches 3
		// units past the pirate's own radius-4 circle.
		var grab = Make ("Grab", piratePrefab, 4, 0);
		grab.AddComponent<PirateDriver> ();
		Circle (grab, 3, true);
		Host.Prefab (piratePrefab);

		emitterPrefab = Make ("Destroy emitter");
		Body (emitterPrefab, 1);
		var emitter = emitterPrefab.AddComponent<DestroyEmitter> ();
		emitter.smoke = Make ("Smoke", emitterPrefab).AddComponent<ParticleSystem> ();
		emitter.sparks = Make ("Sparks", emitterPrefab).AddComponent<ParticleSystem> ();
		emitter.blackSmoke = Make ("Black smoke", emitterPrefab).AddComponent<ParticleSystem> ();
		Host.Prefab (emitterPrefab);
	}

	/// <summary>
	/// Runs on each load of "Main". The prefabs survive reloads, so they are made only on the first
	/// one.
	/// </summary>
	static void Build () {
		if (!blockPrefab) {
			MakePrefabs ();
		}
		var shipObject = Make ("Ship");
		var ship = shipObject.AddComponent<Ship> ();

		var camera = Make ("Main Camera");
		camera.transform.position = new Vector3 (0, 0, -100);
		camera.AddComponent<Camera> ();
		var controls = camera.AddComponent<CameraControls> ();
		controls.soundEffects = camera.AddComponent<AudioSource> ();
		controls.lookAt = shipObject.transform;
		camera.AddComponent<RenderWithShader> ();

		ship.skybox = Make ("Skybox").AddComponent<RandomSkyboxColor> ();
		ship.skybox.mat = new Material (Shader.Find ("Skybox/Procedural"));
		ship.otherObjectsContainer = Make ("Others");

		string[] names = { "Home", "Pirate space", "Market", "Deep space", "Far" };
		string[] intros = { "", "Pirates lurk here.\n\nHold on to your parts!", "", "It is dark and cold, and the pirates are many.", "" };
		// Points lie 600 apart, at x 0, 600, 1200, 1800 and 2400. Even indices (Home, Market, Far)
		// get a dock with the three cargo prefabs. Odd ones get a phase with pirates, so only
		// intros 1 and 3 are read.
		for (int i = 0; i < 5; i++) {
			var point = Make (names [i], null, 600 * i, 0);
			ship.phaseList.Add (point);
			if (i % 2 == 0) {
				var dock = point.AddComponent<Dock> ();
				dock.normalCargoPrefab = normalCargo;
				dock.scrapCargoPrefab = scrapCargo;
				dock.preciousCargoPrefab = preciousCargo;
				// The sell zone, away from the ship's path and the cargo slots.
				Circle (point, 30, true).offset = new Vector2 (100, -120);
			} else {
				var phase = point.AddComponent<Phase> ();
				phase.piratePrefab = piratePrefab;
				phase.introText = intros [i];
			}
		}
		// The docking points sit 50 units before Home and 50 past Far at 2400.
		ship.fromDockingPoint = Make ("Home docking point", null, -50, 0);
		ship.toDockingPoint = Make ("Far docking point", null, 2450, 0);

		// The parts for sale are children of Home, so their positions count from its x of 0.
		var home = ship.phaseList [0];
		var thruster = Part ("Thruster", home, -150, 80, 1);
		thruster.thrust = 1;
		var flame = Make ("Flame", thruster.gameObject);
		flame.AddComponent<ParticleSystem> ();
		flame.AddComponent<Thruster> ();
		Part ("Gas bag", home, -100, 80, 3).gas = 8;

		ship.body = Body (shipObject, 5);
		shipObject.AddComponent<TargetJoint2D> ().maxForce = 100000;
		shipObject.AddComponent<FixedJoint2D> ();
		ship.blobBlockPrefab = blockPrefab;
		ship.eyePrefab = eyePrefab;
		ship.destroyEmitterPrefab = emitterPrefab;
		ship.buySound = new AudioClip { name = "buy" };
		ship.denySound = new AudioClip { name = "deny" };
		ship.collisionSound = new AudioClip { name = "collision" };
		ship.sellSound = new AudioClip { name = "sell" };
		ship.explosionSound = new AudioClip { name = "explosion" };
		ship.noSound = new AudioClip { name = "no" };

		// The canvas's direct children are the windows: Options, Play, End, Info and Select
		// circle.
		canvas = Make ("Canvas");
		ship.optionsWindow = Make ("Options", canvas);
		ship.optionsWindow.AddComponent<OptionsMenu> ();
		MakeButton (ship.optionsWindow, "Start", ship.StartGame);
		MakeButton (ship.optionsWindow, "Exit", ship.Exit);

		ship.playWindows = Make ("Play", canvas);
		ship.jumpButton = MakeButton (ship.playWindows, "Jump", ship.Jump, 231.5f, -250);
		ship.forwardButton = MakeButton (ship.playWindows, "Forward", ship.FastForward, 231.5f, -200);
		ship.jumpPointIntro = Label (ship.playWindows, "Intro");

		ship.endWindow = Make ("End", canvas);
		var end = ship.endWindow.AddComponent<GameEnd> ();
		end.creditsText = Label (ship.endWindow, "Credits");
		end.finishText = Label (ship.endWindow, "Finish");
		end.starsText = Label (ship.endWindow, "Stars");
		MakeButton (ship.endWindow, "Reset", ship.ResetGame);
		// Turned off after its children exist. While it is off, Show omits it from the windows and
		// click cannot find Reset, since both searches skip inactive objects.
		ship.endWindow.SetActive (false);

		var info = Make ("Info", canvas);
		info.AddComponent<RectTransform> ();
		var window = info.AddComponent<InfoWindow> ();
		window.titleText = Label (info, "Title");
		window.statBlock = Make ("Stats", info);
		window.gasText = Row (window.statBlock, "Gas");
		window.worthText = Row (window.statBlock, "Worth");
		window.threatText = Row (window.statBlock, "Threat");
		window.massText = Row (window.statBlock, "Mass");
		window.thrustText = Row (window.statBlock, "Thrust");

		var circle = Make ("Select circle", canvas);
		circle.AddComponent<Image> ();
		var select = circle.AddComponent<SelectCircle> ();
		select.normalColor = new Color (1, 1, 1, 0.3f);
		select.focusColor = new Color (1, 0.8f, 0.2f);
	}
}
