/*
 * Builds and runs the player's blob ship. The hull is a grid of blocks keyed by whole-number
 * cells, each held to the ship's body by a RelativeJoint2D. Parts are fitted over one or more
 * blocks, and each fit or removal recomputes thrust, speed and the gas total that caps how many
 * blocks can grow. A jump moves one step through phaseList in jumpDirection: a TargetJoint2D pulls
 * the ship toward the next point while Update counts days down and, on arrival, triggers that
 * point's Phase or Dock. The instance that wins Awake is shared as inst, where ShipComp reads
 * credits, sounds and the emitter prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class Ship : MonoBehaviour {
	/// <summary>
	/// Only the first Ship to run Awake is stored here; later ones leave it unchanged.
	/// </summary>
	public static Ship inst;
	/// <summary>
	/// Keyed by grid cell; AddBlock keeps every new cell orthogonally next to an existing one,
	/// except the origin or the first block.
	/// </summary>
	public Dictionary<Vector2, BlobBlock> blobBlocks = new Dictionary<Vector2, BlobBlock>();
	public GameObject blobBlockPrefab;
	public GameObject eyePrefab;
	public GameObject otherObjectsContainer;

	public int credits;
	/// <summary>
	/// Days left; set back to 31 on Start and lowered by each jump's cost.
	/// </summary>
	public float days;
	/// <summary>
	/// Mass divided by thrust, so it acts as the number of days a jump costs; 0 when there is no
	/// positive thrust, which disables the jump button.
	/// </summary>
	public float speed;
	public int thrust;
	/// <summary>
	/// Sum of the fitted parts' gas; AddBlock refuses to grow the grid beyond this many blocks
	/// unless told to ignore it.
	/// </summary>
	public int nebulous;

	public List<ShipComp> shipComps = new List<ShipComp> ();

	public GameObject fromDockingPoint;
	public GameObject toDockingPoint;
	public GameObject currentJumpPoint;
	public GameObject nextJumpPoint;
	public Button jumpButton;
	public Button forwardButton;


	public float jumpSpeed;

	public Rigidbody2D body;
	public RandomSkyboxColor skybox;
    public Text jumpPointIntro;

    public AudioClip buySound;
	public AudioClip denySound;
	public AudioClip collisionSound;
	public AudioClip sellSound;
	public AudioClip explosionSound;
	public AudioClip noSound;


    public GameObject optionsWindow;
    public GameObject playWindows;
    public GameObject endWindow;

    public GameObject destroyEmitterPrefab;

	public void Awake() {
		if (Ship.inst == null) {
			Ship.inst = this;
		}
	}

	// Use this for initialization
	public void Start() {
		// Start leaves days at 31 again further down because FastForward charges the first jump's
		// cost.
		days = 31;
		Time.timeScale = 1;
		// Clears blocks left under this object before the grid is rebuilt.
		BlobBlock[] oldBlocks = GetComponentsInChildren<BlobBlock> ();
		foreach (BlobBlock oldBlock in oldBlocks) {
			Destroy (oldBlock.gameObject);
		}

		// Each seeded cell touches one placed before it, so the adjacency rule passes, and
		// ignoreNebulous keeps the gas cap from refusing the starting hull.
		AddBlock (new Vector2 (0, 0), true);
		AddBlock (new Vector2 (1, 0), true);
		AddBlock (new Vector2 (2, 0), true);
		AddBlock (new Vector2 (-1, 0), true);
		AddBlock (new Vector2 (0, -1), true);
		AddBlock (new Vector2 (1, -1), true);

		// The eye is fitted at the origin block and then given a random size and spin.
		var eye = AddComp(new Vector2(0,0), Instantiate(eyePrefab).GetComponent<ShipComp>());
		eye.transform.localScale *= Random.Range (0.8f, 1f);
		eye.transform.eulerAngles += new Vector3 (0, 0, Random.Range (0, 360));
		eye.transform.localPosition = Vector3.zero;
        eye.blobBlock.SetShake (5);
        // Phase -1 with direction 1 makes the first Jump target phaseList[0], and FastForward
        // lands there at once.
        currentPhase = -1;
        Jump ();
        FastForward ();

        credits = 1;

        days = 31;

        optionsWindow.SetActive (true);
        playWindows.SetActive (false);
    }

	/// <summary>
	/// Returns null and adds nothing when the cell is not the origin and touches no block in a
	/// non-empty grid, is already taken, or the grid has reached the nebulous cap. For example,
	/// with nebulous 6 and six blocks, a seventh from ShipComp.OnDrag is refused.
	/// </summary>
	public BlobBlock AddBlock(Vector2 pos, bool ignoreNebulous = false) {
		if (pos != Vector2.zero && !HasAdjacentBlock (pos) && blobBlocks.Count != 0) {
			return null;
		}
		if (blobBlocks.ContainsKey (pos)) {
			return null;
		}
		if (!ignoreNebulous && blobBlocks.Count >= nebulous && blobBlocks.Count != 0) {
			return null;
		}
		BlobBlock blobBlock = Instantiate (blobBlockPrefab).GetComponent<BlobBlock> ();
		blobBlock.transform.SetParent (transform);
		blobBlock.transform.localPosition = new Vector3 (0, 0, 2);
		blobBlock.GetComponent<RelativeJoint2D> ().connectedBody = body;
		// Cells are spaced 10 units apart through the joint offset; ShipComp divides by 10 to map
		// back to cells.
		blobBlock.GetComponent<RelativeJoint2D> ().linearOffset = pos * -10;
		blobBlock.GetComponent<RelativeJoint2D> ().enabled = true;
		blobBlocks.Add (pos, blobBlock);
		blobBlock.blockPos = pos;
		blobBlock.ship = this;
		blobBlock.SetShake (5);

		// Forces world z to 2 whatever the parent's z is, after the local z set above.
		blobBlock.transform.position = new Vector3 (blobBlock.transform.position.x, blobBlock.transform.position.y, 2);

		return blobBlock;
	}

	/// <summary>
	/// The part on the block is detached first, so its other blocks lose their link too. The block
	/// then leaves the grid but stays alive for 3 seconds. During that time its joint is loosened
	/// toward toPos so it drifts away, and its particles stop.
	/// </summary>
	public void RemoveBlock(BlobBlock b, Vector2 toPos) {
		if (b.connectedShipComp != null) {
			RemoveComp (b.connectedShipComp);
		}
		blobBlocks.Remove (b.blockPos);
		b.GetComponent<RelativeJoint2D> ().linearOffset = toPos * -10;
		b.GetComponent<RelativeJoint2D> ().correctionScale = 0.1f;
		b.GetComponent<RelativeJoint2D> ().maxForce = 100;
		var emission = b.GetComponentInChildren<ParticleSystem> ().emission;
		emission.enabled = false;
		Destroy (b.gameObject, 3f);
	}

	/// <summary>
	/// Only the four orthogonal neighbours count; diagonal cells do not.
	/// </summary>
	public bool HasAdjacentBlock(Vector2 pos) {
		return blobBlocks.ContainsKey (pos + Vector2.up) ||
			blobBlocks.ContainsKey (pos + Vector2.down) ||
			blobBlocks.ContainsKey (pos + Vector2.left) ||
			blobBlocks.ContainsKey (pos + Vector2.right);
	}

	/// <summary>
	/// Fits comp with its anchor at pos. If pos has no block, comp is returned unattached and
	/// unchanged. Any earlier attachment is dropped before the footprint check, so a failed fit
	/// still leaves the part detached.
	/// </summary>
	public ShipComp AddComp(Vector2 pos, ShipComp comp) {
		if (!blobBlocks.ContainsKey (pos)) {
			return comp;
		}
		BlobBlock b = blobBlocks [pos];

		if (comp.blobBlock != null) {
			comp.blobBlock.ship.RemoveComp (comp);
		}
		// Each collider offset must land on an existing block; if one is missing the part is
		// returned unfitted, and no block is linked to it.
		if (comp.colliders.Keys.Any (k => !blobBlocks.ContainsKey (pos + k))) {
			return comp;
		}
		// Every block under the footprint points back at comp, and comp maps each offset to its
		// block.
		foreach (Vector2 k in comp.colliders.Keys ) {
			BlobBlock otherBlock = blobBlocks [pos + k];

			otherBlock.connectedShipComp = comp;
			comp.blobBlocks [k] = otherBlock;
		}

		comp.blobBlock = b;
		comp.ship = this;
		comp.transform.parent = transform;
		shipComps.Add (comp);
		comp.connectJoint.connectedBody = b.GetComponent<Rigidbody2D>();
		comp.connectJoint.enabled = true;

		// Stats are refreshed so thrust, speed and the gas cap reflect the new part.
		UpdateStats ();

		GetComponentsInChildren<Thruster> ().ToList ().ForEach (x => {
			x.isOn = true;
		});
		return comp;
	}

	/// <summary>
	/// Parts not in shipComps are returned untouched.
	/// </summary>
	public ShipComp RemoveComp(ShipComp comp) {
		if (!shipComps.Contains (comp)) {
			return comp;
		}

		comp.transform.parent = this.otherObjectsContainer.transform;

		comp.blobBlock.connectedShipComp = null;
		comp.connectJoint.connectedBody = null;
		comp.connectJoint.enabled = false;
		comp.ship = null;
		comp.blobBlock = null;

		// Iterates a copy so entries can be cleared while looping. Random.Range with ints gives -3
		// to 2, so each freed block is nudged by that many units on x and y.
		foreach (var kv in comp.blobBlocks.ToList()) {
			kv.Value.connectedShipComp = null;
			kv.Value.transform.localPosition += new Vector3 (Random.Range (-3, 3), Random.Range (-3, 3), 0);
			comp.blobBlocks [kv.Key] = null;
		}

		shipComps.Remove (comp);
		UpdateStats ();
		return comp;
	}

	/// <summary>
	/// For example, parts with thrust 3, -1 and 2 give thrust 5; with total mass 10, speed is 2
	/// days per jump.
	/// </summary>
	public void UpdateStats() {
		this.thrust = shipComps
			.Where (x => x.thrust > 0)
			.Sum (x => x.thrust);
		float mass = shipComps
			.Sum (x => x.body.mass);
		this.speed = thrust <= 0 ? 0 : mass / thrust;

		this.nebulous = shipComps
			.Sum (x => x.gas);
	}

    public void StartGame () {
        Time.timeScale = 1;
        optionsWindow.SetActive (false);
        playWindows.SetActive (true);
    }

    public void Update () {
        // Escape toggles between the options window (game paused with timeScale 0) and the play
        // windows.
        if (Input.GetKeyUp (KeyCode.Escape)) {
            if (optionsWindow.activeSelf) {
                Time.timeScale = 1;
                optionsWindow.SetActive (false);
                playWindows.SetActive (true);
            } else {
                Time.timeScale = 0;
                optionsWindow.SetActive (true);
                playWindows.SetActive (false);
            }
        }

		var currentPhaseSc = currentJumpPoint == null ? null : currentJumpPoint.GetComponent<Phase> ();
        // Jumping is allowed only when no target is set, the current Phase permits it, and speed
        // is positive.
        jumpButton.interactable = nextJumpPoint == null && (currentPhaseSc == null || currentPhaseSc.AllowJump ()) && this.speed > 0;


        forwardButton.interactable = nextJumpPoint != null;
        if (isJumping) {
			// Signed skybox speed; the sign follows jumpDirection.
			float jSpeed = jumpSpeed * 90 * jumpDirection;
            // The camera switches from the jump point to the ship once the ship passes the
            // camera's target in the direction of travel.
            if (jumpDirection == 1 && (currentPhase == 0 || nextJumpPoint != null) && transform.position.x > Camera.main.GetComponent<CameraControls> ().lookAt.position.x) {
				Camera.main.GetComponent<CameraControls> ().lookAt = this.transform;
			}
			if (jumpDirection == -1 && (currentPhase == 4 || nextJumpPoint != null) && transform.position.x < Camera.main.GetComponent<CameraControls> ().lookAt.position.x) {
				Camera.main.GetComponent<CameraControls> ().lookAt = this.transform;
			}
            // Arrival means being within 1 unit on x of the target; the phase advances, the jump
            // is counted and the full cost is charged.
            if (nextJumpPoint != null && Mathf.Abs (transform.position.x - nextJumpPoint.transform.position.x) < 1) {
                currentJumpPoint = nextJumpPoint;
                currentPhase += jumpDirection;
                numberJumps++;
                nextJumpPoint = null;

				skybox.movementSpeed = jSpeed / 30;
                days = jumpDayStart - jumpSpeed;
				Camera.main.GetComponent<CameraControls> ().lookAt = currentJumpPoint.transform;

				// Phases 0 and 4 are the ends of the route. The ship parks at a docking point,
				// jumping stops, the direction flips and both buttons move to x = 231.5 ×
				// direction, for example to -231.5 after reaching phase 4.
				if (currentPhase == 0) {
					this.GetComponent<TargetJoint2D> ().target = fromDockingPoint.transform.position;
					this.GetComponent<TargetJoint2D> ().frequency = 0.1f;
					this.GetComponent<TargetJoint2D> ().enabled = true;
					isJumping = false;
					jumpDirection = 1;

					jumpButton.transform.localPosition = new Vector3 (231.5f * jumpDirection, jumpButton.transform.localPosition.y, jumpButton.transform.localPosition.z);
					forwardButton.transform.localPosition = new Vector3 (231.5f * jumpDirection, forwardButton.transform.localPosition.y, forwardButton.transform.localPosition.z);
				}
				if (currentPhase == 4) {
					this.GetComponent<TargetJoint2D> ().target = toDockingPoint.transform.position;
					this.GetComponent<TargetJoint2D> ().frequency = 0.1f;
					this.GetComponent<TargetJoint2D> ().enabled = true;
					isJumping = false;
					jumpDirection = -1;
					jumpButton.transform.localPosition = new Vector3 (231.5f * jumpDirection, jumpButton.transform.localPosition.y, jumpButton.transform.localPosition.z);
					forwardButton.transform.localPosition = new Vector3 (231.5f * jumpDirection, forwardButton.transform.localPosition.y, forwardButton.transform.localPosition.z);
				}

                Phase phase = currentJumpPoint.GetComponent<Phase> ();
                if (phase != null) {
                    phase.Trigger ();
                    jumpPointIntro.text = phase.GetIntro ();
                }
                Dock dock = currentJumpPoint.GetComponent<Dock> ();
                if (dock != null) {
                    dock.Trigger ();
                }

            } else {
                // The skybox stays still while the ship is before the first point or beyond the
                // last.
                if (transform.position.x < currentJumpPoint.transform.position.x && currentPhase == 0) { //First block skybox still
                    skybox.movementSpeed = 0;
                } else if (transform.position.x > currentJumpPoint.transform.position.x && currentPhase == 4) { //Last block skybox still
                    skybox.movementSpeed = 0;
                } else {
                    if (nextJumpPoint == null) {
                        skybox.movementSpeed = jSpeed / 30;
                    } else {
                        // Travel toward a target scrolls the skybox five times faster.
                        skybox.movementSpeed = jSpeed / 30 * 5;
                    }
                }

                if (nextJumpPoint != null) {
                    // The cost is charged gradually over the last 600 units. For example, with
                    // start 20, cost 4 and 300 units left, days = 20 − 4 × 0.5 = 18.
                    days = jumpDayStart - (jumpSpeed * (1-Mathf.Clamp (Mathf.Abs (transform.position.x - nextJumpPoint.transform.position.x) / 600, 0, 1)));
                }
            }
        } else {
            // Once the ship drifts slower than 1 unit per second, thrusters switch off.
            if (body.velocity.magnitude < 1) {
                // Turn off all thrusters
                GetComponentsInChildren<Thruster> ().ToList ().ForEach (x => {
                    x.isOn = false;
                });
            }
            skybox.movementSpeed = 0;
        }


        // The game ends only when days run out with no target pending.
        if (days < 0 && nextJumpPoint == null) {
            Time.timeScale = 0;
            endWindow.SetActive (true);
        }
    }

	public int currentPhase = -1;
	/// <summary>
	/// This starts at -1 so the arrival from Start makes it 0, and the player's first jump shows
	/// the first intro.
	/// </summary>
	public int numberJumps = -1;
	public List<GameObject> phaseList = new List<GameObject>();
	public int jumpDirection = 1;

	/// <summary>
	/// Snapshots speed and days as this jump's cost and starting point. It then aims the
	/// TargetJoint2D at the next phase, releases the FixedJoint2D, lights the thrusters, prepares
	/// the target's Dock or Phase, and marks the jump as started.
	/// </summary>
	public void Jump() {
		jumpSpeed = speed;
		jumpDayStart = days;

        if (numberJumps == 0) {
            jumpPointIntro.text = "Jump with your nebulous in your mind-grasp!\n\nLike holding in a fart reaaal bad.\n\nThats what poppa always says!";
        } else if (numberJumps == 1) {
            jumpPointIntro.text = "When I return home in one month, I will be rich!";
        }  else if (numberJumps == 2) {
            jumpPointIntro.text = "My momma and pop will be soooo proud!\nThey'll be all gassy and puffy and stuff!";
        } else if (numberJumps == 3) {
            jumpPointIntro.text = "Pffff, my sisters said that this was too tough for me.\n\nThey were wrong! I am supertough!";
        } else if (numberJumps == 4) {
            jumpPointIntro.text = "It is kinda scary out here a bit.\n\nNo NO.\n\nI AM A STRONG BLOB.";
        } else {
            jumpPointIntro.text = "Jumpy McJumperton is what they should call me!";
        }

		// The next point is one step from currentPhase in jumpDirection.
		nextJumpPoint = phaseList.Count < currentPhase + jumpDirection ? null : phaseList[currentPhase + jumpDirection];
		this.GetComponent<TargetJoint2D> ().target = nextJumpPoint.transform.position;
		this.GetComponent<TargetJoint2D> ().enabled = true;
		this.GetComponent<FixedJoint2D> ().enabled = false;
		GetComponentsInChildren<Thruster> ().ToList ().ForEach (x => {
			x.isOn = true;
		});

		if (nextJumpPoint != null) {
			Dock dock = nextJumpPoint.GetComponent<Dock> ();
			if (dock != null) {
				dock.Prepare ();
			}
            Phase phase = nextJumpPoint.GetComponent<Phase> ();
            if (phase != null) {
                phase.Prepare ();
            }
        }

		isJumping = true;
	}

	public float jumpDayStart;
	/// <summary>
	/// Does nothing unless a jump is under way. Otherwise it charges the full cost, teleports to
	/// the target with zero velocity, and runs Update once so the arrival step fires in this same
	/// frame.
	/// </summary>
	public void FastForward() {
		if (!isJumping) {
			return;
		}
		days = jumpDayStart - jumpSpeed;
		transform.position = nextJumpPoint.transform.position;
		body.velocity = Vector2.zero;
		this.Update ();
		skybox.transform.eulerAngles += Vector3.up * Random.Range (100, 200);
	}

	public bool isJumping;
    public bool atFirst = false;
    /// <summary>
    /// timeScale is global and survives a scene load, so it is reset here to undo a pause from the
    /// options window or the end window.
    /// </summary>
    public void ResetGame () {
		Time.timeScale = 1;
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		Time.timeScale = 1;
	}

    public void Exit () {
        Application.Quit ();
    }
}
