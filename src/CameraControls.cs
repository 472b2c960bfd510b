/*
 * Makes the camera follow lookAt along x at fixed height and depth. It shares itself through
 * static inst, mainly for its soundEffects source, and pressing P pauses the editor.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour {
    public Transform lookAt;
    public static CameraControls inst;
    public AudioSource soundEffects;

    public void Awake()
    {
        inst = this;
    }
	
	private void LateUpdate () {
        
        if (lookAt != null)
        {
            transform.position = new Vector3(lookAt.position.x, 0, -100);
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            Debug.Break();
        }
    }
}
