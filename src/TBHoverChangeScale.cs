/*
 * Scales the object by hoverScaleFactor when a finger hover enters, and restores the scale
 * captured in Start otherwise. With 1.5, a scale of (1,1,1) becomes (1.5,1.5,1.5).
 */
using UnityEngine;

public class TBHoverChangeScale : MonoBehaviour {

	public float hoverScaleFactor = 1.5f;

	private Vector3 originalScale = Vector3.one;

	// Use this for initialization
	void Start () {
		originalScale = transform.localScale;
	}
	
	void OnFingerHover(FingerHoverEvent e) {
		if (e.Phase == FingerHoverPhase.Enter) {
			transform.localScale = hoverScaleFactor * originalScale;
		} else {
			transform.localScale = originalScale;
		}
	}
}
