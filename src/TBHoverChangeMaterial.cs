/*
 * Sets the renderer's shared material to hoverMaterial when a finger hover enters, and restores
 * the material captured in Start for any other phase.
 */
using UnityEngine;

public class TBHoverChangeMaterial : MonoBehaviour {

	public Material hoverMaterial;
	private Material normalMaterial;

	// Use this for initialization
	void Start () {
		normalMaterial = renderer.sharedMaterial;
	}
	
	void OnFingerHover(FingerHoverEvent e) {
		if (e.Phase == FingerHoverPhase.Enter) {
			renderer.sharedMaterial = hoverMaterial;
		} else {
			renderer.sharedMaterial = normalMaterial;
		}
	}

}
