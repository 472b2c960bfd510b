// Stand-in for the Unity engine: pointer events. The objects under the pointer are those whose
// collider holds its world point, nearest the camera (lowest z) first.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
		public Vector2 position;
		public List<GameObject> hovered = new List<GameObject> ();
	}

	public interface IPointerEnterHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit (PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown (PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp (PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag (PointerEventData eventData); }
	public interface IDragHandler { void OnDrag (PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag (PointerEventData eventData); }

	public class EventSystem {
		static Object hover;
		static GameObject pressed;
		static bool dragging;
		static int button;
		static Vector3 last;

		internal static void Reset () {
			hover = pressed = null;
			dragging = false;
		}

		/// <summary>The first handler from the object up its parents.</summary>
		static T Handler<T> (GameObject g) where T : class {
			for (var t = g ? g.transform : null; t != null; t = t.parent) {
				var h = t.gameObject.components.OfType<Behaviour> ().FirstOrDefault (b => b is T && b.enabled);
				if (h) {
					return h as T;
				}
			}
			return null;
		}

		internal static void Process () {
			if (!Camera.main) {
				return;
			}
			Vector3 at = Input.mousePosition;
			Vector2 world = Camera.main.ScreenToWorldPoint (at);
			var hits = Object.FindObjectsOfType<Collider2D> ().Where (c => c.enabled && c.OverlapPoint (world))
				.OrderBy (c => c.transform.position.z).Select (c => c.gameObject).Distinct ().ToList ();
			var data = new PointerEventData { position = at, hovered = hits, button = (PointerEventData.InputButton)button };
			var enter = Handler<IPointerEnterHandler> (hits.FirstOrDefault ());
			if (enter as Object != hover) {
				if (hover) {
					(hover as IPointerExitHandler)?.OnPointerExit (data);
				}
				hover = enter as Object;
				enter?.OnPointerEnter (data);
			}
			// Only buttons 0 and 1 are read here, while Unity's event system also handles the
			// middle button.
			foreach (int b in new[] { 0, 1 }) {
				if (Input.GetMouseButtonDown (b)) {
					button = b;
					data.button = (PointerEventData.InputButton)b;
					pressed = hits.FirstOrDefault ();
					Handler<IPointerDownHandler> (pressed)?.OnPointerDown (data);
				}
			}
			// Any pointer move while pressed starts a drag here, where Unity first waits for the
			// move to pass the event system's drag threshold.
			if (pressed && Input.GetMouseButton (button) && at != last) {
				if (!dragging) {
					dragging = true;
					Handler<IBeginDragHandler> (pressed)?.OnBeginDrag (data);
				}
				Handler<IDragHandler> (pressed)?.OnDrag (data);
			}
			if (Input.GetMouseButtonUp (button)) {
				if (pressed) {
					Handler<IPointerUpHandler> (pressed)?.OnPointerUp (data);
				}
				if (pressed && dragging) {
					Handler<IEndDragHandler> (pressed)?.OnEndDrag (data);
				}
				pressed = null;
				dragging = false;
			}
			last = at;
		}
	}
}
