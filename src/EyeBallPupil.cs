using UnityEngine;

public class EyeBallPupil : MonoBehaviour {
    public float eyeSize = 20;
	void Update () {
        Vector3 mouseWorldPosition = transform.parent.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseWorldPosition.z = 0;
        // The offset is capped at unit length, so the pupil moves toward the mouse by at most
        // eyeSize × parent x scale. When the mouse is nearer than 1 unit, it moves proportionally
        // less.
        if (mouseWorldPosition.magnitude > 1) mouseWorldPosition = mouseWorldPosition.normalized;
        transform.position = transform.parent.position + (- mouseWorldPosition*eyeSize * transform.parent.localScale.x);
	}
}
