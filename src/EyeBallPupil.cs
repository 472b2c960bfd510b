using UnityEngine;

/// <summary>
/// Moves a pupil toward the mouse within its parent eye. The offset is capped at eyeSize times the
/// parent's x scale, and a cursor within one unit gives a proportionally smaller offset.
/// </summary>
public class EyeBallPupil : MonoBehaviour {
    public float eyeSize = 20;
	void Update () {
        Vector3 fromMouse = transform.parent.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
        fromMouse.z = 0;
        if (fromMouse.magnitude > 1) fromMouse = fromMouse.normalized;
        transform.position = transform.parent.position + (- fromMouse*eyeSize * transform.parent.localScale.x);
	}
}
