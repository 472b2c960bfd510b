// Stand-in for the Unity engine: plain 2D physics. Bodies move by velocity and drag, joints pull,
// and overlapping circles send the trigger and collision messages; there is no other response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float mass = 1;
		public float drag;
	}

	public class Collider2D : Behaviour {
		public Vector2 offset;
		public bool isTrigger;
		internal Rigidbody2D body => GetComponentInParent<Rigidbody2D> ();
		internal Vector2 centre => transform.TransformPoint (offset);
		internal virtual float reach => 0;
		/// <summary>
		/// This stub tests only a circle around centre, so a collider that does not override reach
		/// never overlaps a point; Unity tests the collider's actual shape.
		/// </summary>
		public bool OverlapPoint (Vector2 point) { return (point - centre).magnitude < reach; }
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override float reach => radius * Math.Abs (transform.lossyScale.x);
	}

	public class Collision2D {
		public Collider2D collider;
		public Vector2 relativeVelocity;
	}

	public abstract class Joint2D : Behaviour {
		public Rigidbody2D connectedBody;
		/// <summary>
		/// This stub never reads breakForce, so a joint never breaks; Unity breaks a joint whose
		/// reaction force goes past it.
		/// </summary>
		public float breakForce = float.PositiveInfinity;
		/// <summary>
		/// This stub never reads enableCollision, so joined bodies still collide; Unity lets them
		/// collide only when it is true.
		/// </summary>
		public bool enableCollision;
		internal Rigidbody2D body => GetComponent<Rigidbody2D> ();
		internal abstract void Apply (float dt);

		/// <summary>Changes the two bodies' velocities, each in inverse proportion to its mass, so
		/// that the connected body's position minus this body's moves toward offset.</summary>
		internal void Pull (Vector2 offset, float correction, float maxForce, float dt) {
			var own = body;
			Vector2 other = connectedBody ? (Vector2)connectedBody.transform.position : Vector2.zero;
			Vector2 error = other - (Vector2)own.transform.position - offset;
			float inverseOwn = 1 / own.mass, inverseOther = connectedBody ? 1 / connectedBody.mass : 0;
			Vector2 relative = (connectedBody ? connectedBody.velocity : Vector2.zero) - own.velocity;
			Vector2 impulse = (error * (-correction / dt) - relative) / (inverseOwn + inverseOther);
			if (impulse.magnitude > maxForce * dt) {
				impulse = impulse.normalized * (maxForce * dt);
			}
			own.velocity -= impulse * inverseOwn;
			if (connectedBody) {
				connectedBody.velocity += impulse * inverseOther;
			}
		}
	}

	/// <summary>A damped spring of the given frequency pulling the anchor to target.</summary>
	public class TargetJoint2D : Joint2D {
		public Vector2 target;
		public Vector2 anchor;
		public float frequency = 5;
		public float dampingRatio = 1;
		public float maxForce = 1000;

		internal override void Apply (float dt) {
			var own = body;
			float w = 2 * Mathf.PI * frequency;
			Vector2 force = (target - (Vector2)transform.TransformPoint (anchor)) * (own.mass * w * w) - own.velocity * (2 * own.mass * dampingRatio * w);
			if (force.magnitude > maxForce) {
				force = force.normalized * maxForce;
			}
			own.velocity += force * (dt / own.mass);
		}
	}

	/// <summary>Keeps the offset it was connected at; with no connected body it holds its body in place.</summary>
	public class FixedJoint2D : Joint2D {
		[NonSerialized] Vector2 offset;
		[NonSerialized] Rigidbody2D heldTo;
		[NonSerialized] int lastStep = -10;

		internal override void Apply (float dt) {
			if (lastStep != Physics2D.steps - 1 || !ReferenceEquals (heldTo, connectedBody)) {
				heldTo = connectedBody;
				offset = (connectedBody ? (Vector2)connectedBody.transform.position : Vector2.zero) - (Vector2)transform.position;
			}
			lastStep = Physics2D.steps;
			Pull (offset, 0.5f, float.PositiveInfinity, dt);
		}
	}

	public class RelativeJoint2D : Joint2D {
		/// <summary>The connected body's position minus this body's.</summary>
		public Vector2 linearOffset;
		public float correctionScale = 0.3f;
		public float maxForce = 10000;
		/// <summary>
		/// This stub never reads maxTorque or autoConfigureOffset; Unity sets linearOffset from the
		/// bodies' positions when autoConfigureOffset is true.
		/// </summary>
		public float maxTorque = 10000;
		public bool autoConfigureOffset = true;

		internal override void Apply (float dt) {
			Pull (linearOffset, correctionScale, maxForce, dt);
		}
	}

	public static class Physics2D {
		internal static int steps;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();

		internal static void Step (float dt) {
			steps++;
			foreach (var joint in Object.FindObjectsOfType<Joint2D> ()) {
				if (joint.enabled && joint.body) {
					joint.Apply (dt);
				}
			}
			// Each body moves on its own, even under a parent body that moves too.
			var bodies = Object.FindObjectsOfType<Rigidbody2D> ().Select (b => (b, to: b.transform.position)).ToList ();
			foreach (var (b, to) in bodies.OrderBy (p => Depth (p.b.transform))) {
				b.velocity *= 1 / (1 + b.drag * dt);
				b.transform.position = to + (Vector3)(b.velocity * dt);
			}
			var colliders = Object.FindObjectsOfType<Collider2D> ().Where (c => c.enabled).OrderBy (c => c.id)
				.Select (c => (c, body: c.body, centre: c.centre, reach: c.reach)).ToArray ();
			var now = new HashSet<(Collider2D, Collider2D)> ();
			for (int i = 0; i < colliders.Length; i++) {
				for (int j = i + 1; j < colliders.Length; j++) {
					var (a, ab, aCentre, aReach) = colliders [i];
					var (c, cb, cCentre, cReach) = colliders [j];
					if (ab == cb || (aCentre - cCentre).magnitude >= aReach + cReach) {
						continue;
					}
					bool fresh = now.Add ((a, c)) && !touching.Contains ((a, c));
					if (a.isTrigger || c.isTrigger) {
						string message = fresh ? "OnTriggerEnter2D" : "OnTriggerStay2D";
						Host.Send (a.gameObject, message, c);
						Host.Send (c.gameObject, message, a);
					} else if (fresh) {
						Vector2 relative = (cb ? cb.velocity : Vector2.zero) - (ab ? ab.velocity : Vector2.zero);
						Host.Send (a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = c, relativeVelocity = relative });
						Host.Send (c.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, relativeVelocity = -relative });
					}
				}
			}
			touching = now;
		}

		static int Depth (Transform t) {
			return t.parent == null ? 0 : 1 + Depth (t.parent);
		}
	}
}
