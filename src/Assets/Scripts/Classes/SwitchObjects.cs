/*
 * Activates exactly one of the on or off objects for a switch state, and plays the particle effect
 * only when fx is true.
 */
using UnityEngine;

public class SwitchObjects : MonoBehaviour {
	public GameObject			goSwitchOn;
	public GameObject			goSwitchOff;
	public ParticleSystem		particle;

	public void EnableSwitch(bool on, bool fx = false){
		goSwitchOn.SetActive(on);
		goSwitchOff.SetActive(!on);
		if (fx) particle.Play();
	}
}
