// What a player does in the game, each played through the example's scene and commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The constructor starts a new game through Program.Start, and Dispose fails the test if anything
/// printed contains "Exception", even when every assert passed. Console output, Host.quit and
/// Time.timeScale are static, so they are shared by all tests, and the assembly turns off parallel
/// runs.
/// </summary>
public class GameTests : IDisposable {
	/// <summary>
	/// This holds all Console output, including the "sound: " lines that AudioSource.PlayOneShot
	/// prints, so tests can assert which sounds played.
	/// </summary>
	readonly StringWriter output = new StringWriter ();
	/// <summary>
	/// Ship.inst is read on each use, so after a Reset this gives the new ship.
	/// </summary>
	Ship ship => Ship.inst;

	public GameTests () {
		Console.SetOut (output);
		// These are reset because an earlier test may have quit or left time stopped at scale 0.
		Host.quit = false;
		Time.timeScale = 1;
		Program.Start ();
	}

	public void Dispose () {
		Assert.DoesNotContain ("Exception", output.ToString ());
	}

	/// <summary>Runs the example's commands; returns what they printed.</summary>
	string Play (params string[] commands) {
		// The output length is taken before the commands run, so the result holds only what this
		// call printed and not sounds from earlier calls.
		int from = output.GetStringBuilder ().Length;
		foreach (var command in commands) {
			Program.Do (command);
		}
		return output.ToString ().Substring (from);
	}

	static ShipComp Part (string name) {
		// First throws if no part has that name.
		return Object.FindObjectsOfType<ShipComp> ().First (c => c.textName == name);
	}

	static ShipComp Cargo (Dock dock) {
		return dock.GetComponentsInChildren<ShipComp> ().First (c => c.isCargo);
	}

	static Vector3 Zone (Dock dock) {
		// This is the dock collider's centre in world space, the spot where tests drop parts to
		// sell them.
		return dock.transform.TransformPoint (dock.GetComponent<CircleCollider2D> ().offset);
	}

	/// <summary>Brings a part onto a block and runs the frames in which a touch fits it.</summary>
	ShipComp Put (ShipComp part, float x, float y) {
		// Blocks are keyed by grid cell, for example (1, 0). Casting to Vector2 drops z, and the
		// part goes onto the block's world position.
		part.transform.position = (Vector2)ship.blobBlocks [new Vector2 (x, y)].transform.position;
		Play ("wait 0.04");
		return part;
	}

	/// <summary>The command that moves the pointer onto a thing, or beside it.</summary>
	static string Mouse (Component c, float dx = 0, float dy = 0) {
		// The stub camera shows 800 x 600 units centred on itself, so a point 10 units right of
		// the camera gives screen x 410.
		var p = Camera.main.WorldToScreenPoint (c.transform.position + new Vector3 (dx, dy, 0));
		return "mouse " + p.x + " " + p.y;
	}

	/// <summary>Buys the thruster part and fits it on block (1, 0).</summary>
	ShipComp FitThruster () {
		var thruster = Part ("Thruster");
		// Setting isBought skips the purchase, so credits stay as they were.
		thruster.isBought = true;
		Assert.Same (ship, Put (thruster, 1, 0).ship);
		return thruster;
	}

	[Fact]
	public void StartFitsTheEyeAndDocksAtHomeWithCargo () {
		// In the starting state the ship has six blocks with the eye on (0, 0), the home dock
		// holds 8 cargo, there is 1 credit and 31 days, and the options window shows.
		Assert.Equal (6, ship.blobBlocks.Count);
		Assert.Equal ("Eye", ship.blobBlocks [Vector2.zero].connectedShipComp.textName);
		Assert.Equal (0, ship.currentPhase);
		Assert.Equal (8, ship.phaseList [0].GetComponentsInChildren<ShipComp> ().Count (c => c.isCargo));
		Assert.Equal ((1, 31f), (ship.credits, ship.days));
		Assert.True (ship.optionsWindow.activeSelf);
		Assert.False (ship.playWindows.activeSelf);
	}

	[Fact]
	public void TouchFitsBoughtPartsAndCargoButNeverUnboughtOnes () {
		Play ("wait 1");
		var gas = Put (Part ("Gas bag"), -1, 0);
		// An unbought part on a block stays loose. Once it is bought, one more touch fits it.
		Assert.Null (gas.ship);
		gas.isBought = true;
		Play ("wait 0.04");
		Assert.Same (ship, gas.ship);
		Assert.Same (ship, Put (Cargo (ship.phaseList [0].GetComponent<Dock> ()), 0, -1).ship);
		var flame = FitThruster ().GetComponentInChildren<ParticleSystem> ();
		Assert.Equal ((1, 4f, 8), (ship.thrust, ship.speed, ship.nebulous));
		Assert.True (flame.emission.enabled);
	}

	[Fact]
	public void PressBuysAPartWhenCreditsCoverItElseDenies () {
		var gas = Part ("Gas bag");
		// With 1 credit the gas bag is denied and the thruster is bought, leaving 0 credits. So
		// buying the thruster costs exactly that credit, and it becomes the focus.
		Assert.Contains ("sound: deny", Play (Mouse (gas), "down left", "up left"));
		Assert.False (gas.isBought);
		var thruster = Part ("Thruster");
		Assert.Contains ("sound: buy", Play (Mouse (thruster), "down left", "up left"));
		Assert.True (thruster.isBought);
		Assert.Equal (0, ship.credits);
		Assert.Same (thruster, SelectCircle.inst.focus);
		// A second click with the pointer still on the focused part clears the focus.
		Play ("down left", "up left");
		Assert.Null (SelectCircle.inst.focus);
	}

	[Fact]
	public void DraggingABoughtPartOntoAFreeBlockFitsItAndDraggingItOffFreesIt () {
		Play ("wait 20");
		var thruster = Part ("Thruster");
		var block = ship.blobBlocks [Vector2.left];
		// The pointer presses on the part, moves one unit to start the drag, moves onto the block,
		// gives the part 2 seconds to settle, then lets go.
		Play (Mouse (thruster), "down left", Mouse (thruster, 1), Mouse (block), "wait 2", "up left");
		Assert.Same (block, thruster.blobBlock);
		Assert.Equal (1, ship.thrust);
		// Grabbed 4 units right of its centre, the part hangs 4 units left of the pointer.
		Play (Mouse (thruster, 3), "down left", Mouse (thruster, 4), "mouse 300 450", "wait 2");
		// Screen x 300 lies 100 units left of the camera. The part hangs 4 units left of that, at
		// 296, so the range is 295 to 297.
		Assert.InRange (Camera.main.WorldToScreenPoint (thruster.transform.position).x, 295, 297);
		Play ("up left");
		// Dropped away from the hull, the part leaves the ship and thrust falls back to 0.
		Assert.Null (thruster.ship);
		Assert.Equal (0, ship.thrust);
	}

	[Fact]
	public void RightDraggingAGasPartBesideTheHullGrowsBlocksUpToNebulous () {
		Play ("wait 20");
		var gas = Part ("Gas bag");
		gas.isBought = true;
		Put (gas, -1, 0);
		// The pointer sweeps 30 right, 20 left and 40 right of the ship. The ship grows from 6 to
		// 8 blocks, with cells reaching (3, 0) and (-2, 0).
		Play (Mouse (gas), "down right", Mouse (gas, 1), Mouse (ship, 30), Mouse (ship, -20), Mouse (ship, 40), "up right");
		Assert.Equal (8, ship.blobBlocks.Count);
		Assert.True (ship.blobBlocks.ContainsKey (new Vector2 (3, 0)) && ship.blobBlocks.ContainsKey (new Vector2 (-2, 0)));
	}

	[Fact]
	public void RightDraggingAPartTurnsItAwayFromThePointer () {
		var thruster = FitThruster ();
		Play (Mouse (thruster), "down right", Mouse (thruster, 0, 1), Mouse (thruster, 0, 30));
		// The pointer moves straight up, and right.y near -1 means the part's x axis points down,
		// away from it.
		Assert.InRange (thruster.transform.right.y, -1.01f, -0.99f);
	}

	[Fact]
	public void RightDraggingABlockTearsItOffAndFreesItsPart () {
		Play ("wait 20");
		var thruster = FitThruster ();
		var block = thruster.blobBlock;
		// The test grabs 4.5 units below the block, then moves half a unit. The block leaves the
		// ship and its thruster is freed.
		Play (Mouse (block, 0, -4.5f), "down right", Mouse (block, 0, -4));
		Assert.DoesNotContain (block, ship.blobBlocks.Values);
		Assert.Null (thruster.ship);
		Play ("up right", "wait 2.9");
		// The torn block still exists after 2.9 seconds and is gone by 3.1 seconds.
		Assert.True (block);
		Play ("wait 0.2");
		Assert.False (block);
	}

	[Fact]
	public void HoverShowsAPartsStatsAndAClickKeepsThem () {
		var info = InfoWindow.inst;
		var circle = SelectCircle.inst;
		var thruster = Part ("Thruster");
		Play (Mouse (thruster));
		string shown = Play ("show");
		// The expected listing is the info window's title, worth, mass and thrust rows, then its
		// button, and the window is sized 95 high.
		Assert.Contains ("text Title: Thruster\ntext Worth label: Worth\ntext Worth value: $ 1\ntext Mass label: Mass\ntext Mass value: 1\ntext Thrust label: Thrust\ntext Thrust value: 1\nbutton", shown);
		Assert.Equal (95, info.GetComponent<RectTransform> ().sizeDelta.y);
		// While hovering, the circle sits at the pointer in its focus colour.
		Assert.Equal ((circle.focusColor, Input.mousePosition), (circle.GetComponent<Image> ().color, circle.transform.position));
		Play ("mouse 700 500");
		Assert.False (info.gameObject.activeSelf);
		Assert.Equal (circle.normalColor, circle.GetComponent<Image> ().color);
		Play ("down left");
		Assert.Equal (circle.focusColor, circle.GetComponent<Image> ().color);
		// A click on the part keeps its info window open after the pointer leaves.
		Play ("up left", Mouse (thruster), "down left", "up left", "mouse 700 500");
		Assert.True (info.gameObject.activeSelf);
	}

	[Fact]
	public void TheEyeWatchesThePointerAndShutsWhileAButtonIsHeld () {
		Play ("wait 20");
		var eye = ship.blobBlocks [Vector2.zero].connectedShipComp;
		var lid = eye.GetComponentInChildren<EyeBallLid> ().GetComponent<SpriteRenderer> ();
		// With the pointer 100 units to the right, the lid's axis points left. The pupil sits 2
		// times the eye's scale straight to the right.
		Play (Mouse (eye, 100));
		Assert.InRange (lid.transform.right.x, -1.01f, -0.99f);
		var pupil = eye.GetComponentInChildren<EyeBallPupil> ().transform.position - eye.transform.position;
		Assert.InRange (pupil.x, 2 * eye.transform.localScale.x - 0.01f, 2 * eye.transform.localScale.x + 0.01f);
		Assert.InRange (pupil.y, -0.01f, 0.01f);
		Assert.False (lid.enabled);
		var block = eye.blobBlock.transform;
		var before = block.position;
		// Holding the left button shuts the lid and moves the eye's block.
		Play ("down left");
		Assert.True (lid.enabled);
		Assert.NotEqual (before, block.position);
		Play ("up left");
		Assert.False (lid.enabled);
	}

	[Fact]
	public void MenuStartsPausesResumesAndExits () {
		Play ("click Start");
		Assert.True (ship.playWindows.activeSelf);
		Play ("key Escape");
		float paused = Time.time;
		Play ("wait 1");
		// While the menu is open, Time.time does not advance across a 1 second wait.
		Assert.Equal (paused, Time.time);
		Assert.True (ship.optionsWindow.activeSelf);
		Play ("key Escape", "wait 1");
		Assert.True (Time.time > paused);
		Assert.True (ship.playWindows.activeSelf);
		Assert.False (Host.quit);
		Play ("key Escape", "click Exit");
		Assert.True (Host.quit);
	}

	[Fact]
	public void ForwardArrivesAtOnceForTheJumpsDays () {
		FitThruster ();
		Play ("click Start", "click Jump", "click Forward");
		// Each jump costs 2 days: 31 becomes 29, then 27.
		Assert.Equal ((1, 29f), (ship.currentPhase, ship.days));
		Assert.Equal (2, ship.phaseList [1].GetComponentsInChildren<PirateDriver> ().Length);
		Assert.Equal ("Pirates lurk here.\n\nHold on to your parts!", ship.jumpPointIntro.text);
		ship.Jump ();
		ship.FastForward ();
		Assert.Equal ((2, 27f), (ship.currentPhase, ship.days));
		Assert.Equal (8, ship.phaseList [2].GetComponentsInChildren<ShipComp> ().Count (c => c.isCargo));
		ship.Jump ();
		ship.FastForward ();
		ship.Jump ();
		ship.FastForward ();
		// After the last point, currentPhase is 4, jumpDirection is -1 and no jump is under way.
		Assert.Equal ((4, -1), (ship.currentPhase, ship.jumpDirection));
		Assert.False (ship.isJumping);
	}

	[Fact]
	public void JumpFliesToTheNextPointSpendingDaysOnTheWay () {
		FitThruster ();
		Play ("click Start", "click Jump");
		Assert.StartsWith ("Jump with your nebulous", ship.jumpPointIntro.text);
		Play ("wait 5");
		// Five seconds in, the ship is partway through the jump, so days lie strictly between 29
		// and 31 and the phase is still 0.
		Assert.InRange (ship.days, 29.01f, 30.99f);
		Assert.Equal (0, ship.currentPhase);
		Play ("wait 20");
		Assert.Equal ((1, 1, 29f), (ship.currentPhase, ship.numberJumps, ship.days));
		// The test expects arrival at world x of about 600, with the phase and days updated and
		// the next point's intro shown.
		Assert.InRange (ship.transform.position.x, 595, 605);
		Assert.StartsWith ("Pirates lurk here", ship.jumpPointIntro.text);
		ship.Jump ();
		Assert.StartsWith ("When I return home", ship.jumpPointIntro.text);
		ship.FastForward ();
		ship.Jump ();
		Assert.StartsWith ("My momma and pop", ship.jumpPointIntro.text);
		ship.FastForward ();
		ship.Jump ();
		Assert.StartsWith ("Pffff, my sisters", ship.jumpPointIntro.text);
	}

	[Fact]
	public void PiratesTakePartsOffTheShipAndFlyOffWithThem () {
		FitThruster ();
		var gas = Part ("Gas bag");
		gas.isBought = true;
		Put (gas, -1, 0);
		var parts = ship.shipComps.ToList ();
		Play ("click Start", "click Jump", "click Forward");
		var phase = ship.phaseList [1].GetComponent<Phase> ();
		var pirates = phase.GetComponentsInChildren<PirateDriver> ();
		Assert.Equal (2, pirates.Length);
		// The loop is capped at 6000 frames, so a chase that never ends fails instead of hanging.
		// On each frame a jump must be allowed exactly when every pirate is destroyed.
		for (int frame = 0; frame < 6000 && pirates.All (p => p); frame++) {
			Host.Frame ();
			Assert.Equal (pirates.All (p => !p), phase.AllowJump ());
		}
		// At least one destroyed pirate must have targeted a part that was on the ship, and that
		// part is destroyed too.
		Assert.Contains (pirates, p => !p && parts.Contains (p.targetComp) && !p.targetComp);
	}

	[Fact]
	public void DocksBuyCargoFromElsewhereAndBoughtPartsForHalf () {
		var home = ship.phaseList [0].GetComponent<Dock> ();
		var cargo = Cargo (home);
		int worth = cargo.worth;
		cargo.transform.position = Zone (home);
		// Home cargo dropped at its own dock plays "no" and stays. A bought gas bag sells there
		// for 2, so 1 credit becomes 3.
		Assert.Contains ("sound: no", Play ("wait 0.04"));
		Assert.True (cargo);
		var gas = Part ("Gas bag");
		gas.isBought = true;
		gas.transform.position = Zone (home);
		Assert.Contains ("sound: sell", Play ("wait 0.04"));
		Assert.Equal (1 + 2, ship.credits);
		FitThruster ();
		Put (cargo, 0, -1);
		ship.Jump ();
		ship.FastForward ();
		ship.Jump ();
		ship.FastForward ();
		var market = ship.phaseList [2].GetComponent<Dock> ();
		cargo.transform.position = Zone (market);
		Assert.Contains ("sound: sell", Play ("wait 0.04"));
		// Cargo carried two jumps away sells at that dock for its full worth.
		Assert.Equal (3 + worth, ship.credits);
		Assert.False (cargo);
	}

	[Fact]
	public void HardHitsDamagePartsAndWreckThemPastMaxDamage () {
		Play ("wait 20");
		var thruster = FitThruster ();
		var cargo = Object.FindObjectsOfType<ShipComp> ().Where (c => c.isCargo).ToArray ();
		Launch (cargo [0], thruster, 50);
		// A hit at 50 gives about 100 damage and the part stays fitted. A hit at 600 wrecks it
		// with an explosion.
		Assert.InRange (thruster.damage, 95, 105);
		Assert.Same (ship, thruster.ship);
		string heard = Launch (cargo [1], thruster, 600);
		Assert.False (thruster);
		Assert.Contains ("sound: explosion", heard);
		var emitter = Object.FindObjectsOfType<DestroyEmitter> ().Single ();
		Play ("wait 2.1");
		// The wreck's smoke stops within 2.1 seconds, but the emitter lingers until some time
		// before 8.1 seconds.
		Assert.False (emitter.smoke.isPlaying);
		Assert.True (emitter);
		Play ("wait 6");
		Assert.False (emitter);
		var eye = ship.blobBlocks [Vector2.zero].connectedShipComp;
		Launch (cargo [2], eye, 200);
		// The eye survives a hit at 200 and stays on the ship.
		Assert.Same (ship, eye.ship);
	}

	/// <summary>Sends a part into another from 9 units off; each side counts the hit.</summary>
	string Launch (ShipComp part, ShipComp at, float speed) {
		// The part starts 9 units left of the target and moves right at speed relative to the
		// target's own velocity.
		part.transform.position = at.transform.position + new Vector3 (-9, 0, 0);
		part.body.velocity = at.body.velocity + new Vector2 (speed, 0);
		return Play ("wait 0.04");
	}

	[Fact]
	public void APartPulledFarOffItsRingLeavesTheShip () {
		var thruster = FitThruster ();
		thruster.transform.position += new Vector3 (0, 10, 0);
		Play ("wait 0.02");
		Assert.Same (ship, thruster.ship);
		// A part 10 units off stays fitted, but 50 units off it leaves the ship.
		thruster.transform.position += new Vector3 (0, 40, 0);
		Play ("wait 0.02");
		Assert.Null (thruster.ship);
	}

	[Fact]
	public void PartWithLifetimeVanishesQuietly () {
		var cargo = Object.FindObjectsOfType<ShipComp> ().First (c => c.isCargo);
		cargo.lifeTime = 1;
		// With a lifetime of 1, the part is alive at 0.5 seconds and gone by 1.5 seconds, with no
		// explosion sound.
		Play ("wait 0.5");
		Assert.True (cargo);
		string heard = Play ("wait 1");
		Assert.False (cargo);
		Assert.DoesNotContain ("explosion", heard);
	}

	[Fact]
	public void RunningOutOfDaysEndsTheGameAndResetStartsAfresh () {
		FitThruster ();
		// A single day cannot cover a 2 day jump, so arrival stops time at scale 0 and shows the
		// end window.
		ship.days = 1;
		Play ("click Start", "click Jump", "click Forward");
		Assert.Equal (0, Time.timeScale);
		Assert.True (ship.endWindow.activeSelf);
		string shown = Play ("show");
		Assert.Contains ("text Credits: $ 1 + $ 1 = $ 2", shown);
		Assert.Contains ("Success: ★☆☆☆☆", shown);
		var old = ship;
		Play ("click Reset", "wait 0.02");
		Assert.NotSame (old, ship);
		// Reset destroys the old ship and the new one starts with 1 credit, 31 days and time scale
		// 1.
		Assert.False (old);
		Assert.Equal ((1, 31f, 1f), (ship.credits, ship.days, Time.timeScale));
		Assert.False (ship.endWindow.activeSelf);
	}

	[Fact]
	public void CameraFollowsAndTheSkySpinsWithTheJump () {
		var sky = RenderSettings.skybox.color;
		// The sky colour has green of 0.4, above both red and blue.
		Assert.Equal (0.4f, sky.g, 3);
		Assert.True (sky.r < sky.g && sky.b < sky.g);
		FitThruster ();
		Play ("click Start", "click Jump", "wait 3");
		Assert.Same (ship.transform, CameraControls.inst.lookAt);
		// The camera's x matches the ship's x exactly during the jump, and the skybox keeps
		// turning about y while it moves.
		Assert.Equal (ship.transform.position.x, Camera.main.transform.position.x);
		float turned = ship.skybox.transform.eulerAngles.y;
		Play ("wait 0.5");
		Assert.True (ship.skybox.movementSpeed > 0 && ship.skybox.transform.eulerAngles.y > turned);
		Assert.Contains ("Debug.Break", Play ("key P"));
	}

	[Fact]
	public void FlamesBurnWhileThrustersAreOn () {
		Play ("click Start", "wait 30");
		var flame = FitThruster ().GetComponentInChildren<ParticleSystem> ();
		Play ("wait 0.02");
		// Once the game has started, a thruster's flame stays off until Jump is clicked.
		Assert.False (flame.emission.enabled);
		Play ("click Jump");
		Assert.True (flame.emission.enabled);
	}

	[Fact]
	public void EachFrameIsBlittedThroughTheBlobShader () {
		Assert.Equal (DepthTextureMode.Depth, Camera.main.depthTextureMode);
		// drawnWith is cleared first, so the assert proves this frame's Blit set it. The stub Blit
		// only records the material.
		Host.screen.drawnWith = null;
		Play ("wait 0.02");
		Assert.Equal ("Custom/BlobShader", Host.screen.drawnWith.shader.name);
	}
}
