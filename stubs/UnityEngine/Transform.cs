// Stand-in for the Unity engine: Transform. World positions compose through the parents with
// rotation about z and scale; setting the parent keeps the world position and rotation.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value); }
		}

		public void SetParent (Transform p) {
			Vector3 world = position, euler = eulerAngles;
			parentTransform?.children.Remove (this);
			parentTransform = p;
			p?.children.Add (this);
			position = world;
			eulerAngles = euler;
		}

		float Angle => localEulerAngles.z + (parentTransform == null ? 0 : parentTransform.Angle);

		public Vector3 lossyScale {
			get {
				if (parentTransform == null) {
					return localScale;
				}
				var s = parentTransform.lossyScale;
				return new Vector3 (s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint (localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Vector3 eulerAngles {
			// Angles are not wrapped here, so z can be negative or above 360; Unity gives
			// eulerAngles between 0 and 360.
			get { return new Vector3 (localEulerAngles.x, localEulerAngles.y, Angle); }
			set { localEulerAngles = new Vector3 (value.x, value.y, value.z - (parentTransform == null ? 0 : parentTransform.Angle)); }
		}

		public Vector3 right {
			get { double a = Angle * Math.PI / 180; return new Vector3 ((float)Math.Cos (a), (float)Math.Sin (a), 0); }
			set { eulerAngles = new Vector3 (localEulerAngles.x, localEulerAngles.y, (float)(Math.Atan2 (value.y, value.x) * 180 / Math.PI)); }
		}

		public void Rotate (float x, float y, float z) {
			localEulerAngles += new Vector3 (x, y, z);
		}

		static Vector3 Turn (Vector3 v, float degrees) {
			double a = degrees * Math.PI / 180, c = Math.Cos (a), s = Math.Sin (a);
			return new Vector3 ((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}

		public Vector3 TransformPoint (Vector3 p) {
			var s = lossyScale;
			return position + Turn (new Vector3 (p.x * s.x, p.y * s.y, p.z * s.z), Angle);
		}

		public Vector3 InverseTransformPoint (Vector3 p) {
			var s = lossyScale;
			var v = Turn (p - position, -Angle);
			return new Vector3 (v.x / s.x, v.y / s.y, v.z / s.z);
		}
	}
}
