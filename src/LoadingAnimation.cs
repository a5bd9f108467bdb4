/*
 * Pulses the object: a 0.4-second ease-out scale up to 1.2 in x and y, then back to 1 once that
 * ends.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour {
	public void Animation(){
		LeanTween.scale (gameObject, new Vector3 (1.2f, 1.2f, 1f), 0.4f).setEase (LeanTweenType.easeOutSine).setOnComplete (()=>{
			LeanTween.scale (gameObject, Vector3.one, 0.4f).setEase (LeanTweenType.easeOutSine);
		});
	}
}
