// The jobs of the game, each played through the example's scene and commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class JobTests : IDisposable {
	readonly StringWriter output = new StringWriter ();
	Ship ship => Ship.inst;

	public JobTests () {
		Console.SetOut (output);
		Host.quit = false;
		Time.timeScale = 1;
		Program.Start ();
	}

	public void Dispose () {
		Assert.DoesNotContain ("Exception", output.ToString ());
	}

	/// <summary>Runs the example's commands; returns what they printed.</summary>
	string Play (params string[] commands) {
		int from = output.GetStringBuilder ().Length;
		foreach (var command in commands) {
			Program.Do (command);
		}
		return output.ToString ().Substring (from);
	}

	static ShipComp Part (string name) {
		return Object.FindObjectsOfType<ShipComp> ().First (c => c.textName == name);
	}

	/// <summary>Buys the thruster part and puts it on block (1, 0), where it fits by touch.</summary>
	ShipComp FitThruster () {
		var thruster = Part ("Thruster");
		thruster.isBought = true;
		thruster.transform.position = ship.blobBlocks [Vector2.right].transform.position;
		Play ("wait 0.04");
		Assert.Same (ship, thruster.ship);
		return thruster;
	}

	[Fact]
	public void StartFitsTheEyeAndDocksAtHomeWithCargo () {
		Assert.Equal (6, ship.blobBlocks.Count);
		Assert.Equal ("Eye", ship.blobBlocks [Vector2.zero].connectedShipComp.textName);
		Assert.Equal (0, ship.currentPhase);
		Assert.Equal (8, ship.phaseList [0].GetComponentsInChildren<ShipComp> ().Count (c => c.isCargo));
		Assert.Equal ((1, 31f), (ship.credits, ship.days));
		Assert.True (ship.optionsWindow.activeSelf);
		Assert.False (ship.playWindows.activeSelf);
	}

	[Fact]
	public void MenuStartsPausesResumesAndExits () {
		Play ("click Start");
		Assert.True (ship.playWindows.activeSelf);
		Play ("key Escape");
		float paused = Time.time;
		Play ("wait 1");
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
		Assert.Equal ((4, -1), (ship.currentPhase, ship.jumpDirection));
		Assert.False (ship.isJumping);
	}

	[Fact]
	public void PartWithLifetimeVanishesQuietly () {
		var cargo = Object.FindObjectsOfType<ShipComp> ().First (c => c.isCargo);
		cargo.lifeTime = 1;
		Play ("wait 0.5");
		Assert.True (cargo);
		string heard = Play ("wait 1");
		Assert.False (cargo);
		Assert.DoesNotContain ("explosion", heard);
	}

	[Fact]
	public void RunningOutOfDaysEndsTheGameAndResetStartsAfresh () {
		FitThruster ();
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
		Assert.False (old);
		Assert.Equal ((1, 31f, 1f), (ship.credits, ship.days, Time.timeScale));
		Assert.False (ship.endWindow.activeSelf);
	}

	[Fact]
	public void CameraFollowsAndTheSkySpinsWithTheJump () {
		var sky = RenderSettings.skybox.color;
		Assert.Equal (0.4f, sky.g, 3);
		Assert.True (sky.r < sky.g && sky.b < sky.g);
		FitThruster ();
		Play ("click Start", "click Jump", "wait 3");
		Assert.Same (ship.transform, CameraControls.inst.lookAt);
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
		Assert.False (flame.emission.enabled);
		Play ("click Jump");
		Assert.True (flame.emission.enabled);
	}

	[Fact]
	public void EachFrameIsBlittedThroughTheBlobShader () {
		Assert.Equal (DepthTextureMode.Depth, Camera.main.depthTextureMode);
		Host.screen.drawnWith = null;
		Play ("wait 0.02");
		Assert.Equal ("Custom/BlobShader", Host.screen.drawnWith.shader.name);
	}
}
