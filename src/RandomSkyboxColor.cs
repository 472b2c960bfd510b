using UnityEngine;

public class RandomSkyboxColor : MonoBehaviour {
    public Material mat;
    public float movementSpeed = 0;
	// Use this for initialization
	void Start () {
        // Hue 0.2–0.3, saturation 0.4–0.8, value fixed at 0.4.
        mat.color = Random.ColorHSV(0.2f, 0.3f, 0.4f, 0.8f, 0.4f, 0.4f);
        RenderSettings.skybox = mat;
	}
	
	// Update is called once per frame
	void Update () {
        // Spins about y at movementSpeed degrees per second; the default 0 keeps it still.
        transform.eulerAngles += new Vector3(0, movementSpeed * Time.deltaTime, 0);
	}
}
