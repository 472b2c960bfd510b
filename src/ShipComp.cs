/*
 * Handles a single ship part that can be bought, dragged, rotated and damaged. Awake records each
 * solid collider's offset from the part root, and Ship.AddComp matches that footprint against hull
 * blocks. Pointer handlers select the part through SelectCircle and buy it on a left click if
 * credits allow. A left drag detaches the part and pulls it toward the cursor with a
 * TargetJoint2D. A right drag turns it away from the cursor and, for parts with gas, grows ship
 * blocks near the cursor. Collisions damage both parts by relative speed; passing maxDamage
 * detaches the part and explodes it, while an expired lifeTime removes it quietly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShipComp : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
	public Ship ship;
	public Vector2 blockPos;
	public TargetJoint2D dragJoint;
	public FixedJoint2D connectJoint;
	public TargetJoint2D driveJoint;
	public Rigidbody2D body;
	public BlobBlock dragFrom;
	public BlobBlock blobBlock;

	public Dictionary<Vector2, Collider2D> colliders = new Dictionary<Vector2, Collider2D>();
	public Dictionary<Vector2, BlobBlock> blobBlocks = new Dictionary<Vector2, BlobBlock>();

	public bool doRotate = false;
	public bool rotateLeft = false;
	public bool lookAtRotate = false;

	public bool isDragging;

	public bool isCargo;
	public int worth;
	public int threat;

	public int thrust;
	public int gas;

	public bool isBought = false;
	public bool isEnemy = false;

	public Dock originDock;

    public string textName;

    public bool noBlobConnect;
    public float startTime;
    public float lifeTime;
    public float damage;
    public float maxDamage;

    public Collision2D lastCollision;
    public float lastCollisionPlayTime;
    public float lastCollisionTime;
    public bool doQuietDestroy;

	public float dragForce = 2000;
    
	/// <summary>
	/// The drag joint starts disabled with a force of 2000 and damping 1; the fit joint stays off
	/// until a ship attaches the part.
	/// </summary>
	public void Awake() {
		body = GetComponent<Rigidbody2D> ();
		body.drag = 0.5f;
		if (dragJoint == null) {
			dragJoint = GetComponent<TargetJoint2D> ();
		}
		dragJoint.enabled = false;
		dragJoint.maxForce = dragForce;
		dragJoint.dampingRatio = 1;
		dragJoint.frequency = 1;

		connectJoint = GetComponent<FixedJoint2D> ();
		connectJoint.enabled = false;
		foreach (var collider in GetComponentsInChildren<Collider2D>()) {
			if (collider.isTrigger) {
				continue;
			}
			var offset = collider.transform == transform ? Vector2.zero : (Vector2)(collider.transform.position - transform.position);
			// An offset that is not a whole multiple of 10 is logged but still kept: (10,0)
			// passes, while (7,0) gives 0.7 against 1 and is logged.
			if (offset / 10 != new Vector2 (Mathf.Round (offset.x / 10), Mathf.Round (offset.y / 10))) {
				Debug.Log ("Incorrect collider: ");
				Debug.Log (collider);
			}
            colliders [offset] = collider;
			blobBlocks [offset] = null;
		}
	}

    public void Start () {
        startTime = Time.time;
    }

	public void OnPointerEnter(PointerEventData eventData) {
		SelectCircle.inst.SetHover (this);
	}

	public void OnPointerExit(PointerEventData eventData) {
		SelectCircle.inst.SetHover (null);
	}

	/// <summary>
	/// Each press toggles focus. A left press on an unbought, non-cargo part buys it: with worth 3
	/// and 2 credits, only the deny sound plays and nothing changes.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if (SelectCircle.inst.focus == this) {
			SelectCircle.inst.SetFocus (null);
		} else {
			SelectCircle.inst.SetFocus (this);
		}

		if (eventData.button == PointerEventData.InputButton.Left && !isBought && !isCargo) {
			if (Ship.inst.credits < this.worth) {
				CameraControls.inst.soundEffects.PlayOneShot (Ship.inst.denySound);
				return;
			}
			Ship.inst.credits -= this.worth;
			isBought = true;
			CameraControls.inst.soundEffects.PlayOneShot (Ship.inst.buySound);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		
	}

	public void Update() {
		if (doRotate) {
			// The joint's connected body is cleared for the turn and restored afterwards, the same
			// pattern RotateTowards uses.
			var connectedBody = connectJoint.connectedBody;
			connectJoint.connectedBody = null;
			transform.Rotate (0, 0, (rotateLeft ? 200 : -200) * Time.deltaTime);
			connectJoint.connectedBody = connectedBody;
		}

        // A lifeTime of zero or less never expires.
        if (lifeTime > 0 && Time.time - startTime > lifeTime) {
            DestroyQuietly ();
        }
	}

	public void LateUpdate() {
		if (isDragging) {
			// The drag target follows the cursor every frame while dragging.
			dragJoint.target = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}
	}

	public void OnBeginDrag (PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Left) {
			// Left-dragging works only on bought or cargo parts; an attached part remembers its
			// block and is detached from the ship first.
			if (!isBought && !isCargo) {
				return;
			}
			dragJoint.anchor = transform.InverseTransformPoint (Camera.main.ScreenToWorldPoint (Input.mousePosition));
			dragJoint.enabled = true;

			if (ship) {
				dragFrom = blobBlock;
				ship.RemoveComp (this);
			}

			isDragging = true;
		} else if (eventData.button == PointerEventData.InputButton.Right) {
			lookAtRotate = true;
		}



	}

	public void RotateTowards(Vector2 to) {
		var connectedBody = connectJoint.connectedBody;
		connectJoint.connectedBody = null;
		transform.right = to;
		connectJoint.connectedBody = connectedBody;
	}

	public void OnDrag (PointerEventData eventData) {
		if (!lookAtRotate) {
			return;
		}
		Vector3 target = Camera.main.ScreenToWorldPoint (eventData.position);
		target.z = transform.position.z;
		// Points the part's right axis away from the cursor.
		RotateTowards (transform.position - target);

		if (gas > 0) {
			var s = ship != null ? ship : Ship.inst;
			Vector3 lookTarget = s.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint (Input.mousePosition));
			lookTarget.z = 0;

            // The cursor is mapped into the ship's cells, and a block grows only within 0.3 of a
            // cell centre. Local (11,1) gives (1.1,0.1), which is 0.14 from (1,0) and adds a block
            // there; (14,2) is 0.45 away and adds nothing.
            Vector2 floatPos = lookTarget / 10;
            Vector2 intPos = new Vector2 (Mathf.Round (floatPos.x), Mathf.Round (floatPos.y));
            
			if ((intPos - floatPos).magnitude < 0.3f) {
                s.AddBlock (intPos);
			}
		}
	}

	public void OnEndDrag (PointerEventData eventData) {
		dragFrom = null;
		dragJoint.enabled = false;
		lookAtRotate = false;
        // noBlobConnect is cleared only after a left drag.
        if (isDragging) {
            this.noBlobConnect = false;
        }
		isDragging = false;
	}


    public void DoDamage (float amount) {
        // Only the hit that first takes the part past maxDamage wrecks it.
        bool wasWhole = damage <= maxDamage;
        this.damage += amount;
        
        // A maxDamage of zero or less makes the part unbreakable. For example, with maxDamage 10
        // and damage 8, a hit of 5 wrecks it, and later hits find wasWhole false.
        if (maxDamage > 0 && wasWhole && damage > maxDamage) {
            if (ship) {
                ship.RemoveComp (this);
            }
            this.DestroyExplode ();
        }
    }

    public void OnCollisionEnter2D (Collision2D coll) {
        var otherShipComp = coll.collider.GetComponent<ShipComp> ();
        if (otherShipComp != null) {
            this.DoDamage (coll.relativeVelocity.magnitude);
            otherShipComp.DoDamage (coll.relativeVelocity.magnitude);
            lastCollision = coll;
            lastCollisionTime = Time.time;
            // The sound plays at most once per 0.1 seconds per part, and only when at least one of
            // the two parts is loose.
            if (Time.time - lastCollisionPlayTime > 0.1) {
                if ((this.ship == null || otherShipComp.ship == null)) {
                    CameraControls.inst.soundEffects.PlayOneShot (Ship.inst.collisionSound, 0.2f);
                    lastCollisionPlayTime = Time.time;
                }
            }
        }
    }

    public void DestroyQuietly () {
        // The flag makes a DestroyExplode in the same frame skip its effects.
        doQuietDestroy = true;
        Destroy (gameObject);
    }

    public void DestroyExplode () {
        if (doQuietDestroy) {
            Destroy (gameObject);
            return;
        }
        var emitter = Instantiate (Ship.inst.destroyEmitterPrefab).GetComponent<DestroyEmitter>();
        emitter.transform.position = transform.position;
        emitter.transform.parent = transform.parent;
        // After a collision within the last second, the debris flies opposite to that collision's
        // relative velocity; otherwise it keeps the part's velocity.
        if (lastCollision != null && Time.time - lastCollisionTime < 1f) { //Recent collision
            emitter.GetComponent<Rigidbody2D> ().velocity = lastCollision.relativeVelocity * -1;
        } else {
            emitter.GetComponent<Rigidbody2D> ().velocity = body.velocity;
        }
        CameraControls.inst.soundEffects.PlayOneShot (Ship.inst.explosionSound);
        Destroy (gameObject);
    }
}
