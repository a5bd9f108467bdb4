using UnityEngine;

public class TutorialMap : MonoBehaviour {
	public static TutorialMap instance;
	public GameObject[] steps;

	void Awake(){
		instance = this;
	}

	// Steps count from 1: step n is steps [n - 1].
	public void SetStep(int step){
		for (int i = 0; i < steps.Length; i++) {
			steps [i].SetActive (i == step - 1);
		}
	}
}
