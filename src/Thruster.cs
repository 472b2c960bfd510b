using UnityEngine;

/// <summary>
/// A thruster's flame: the emission of its ParticleSystem is on exactly while isOn.
/// </summary>
public class Thruster : MonoBehaviour {
	public bool isOn;

	// LateUpdate, so the flame follows what Ship.Update set in the same frame.
	void LateUpdate () {
		var emission = GetComponent<ParticleSystem> ().emission;
		emission.enabled = isOn;
	}
}
