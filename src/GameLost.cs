/*
 * Keeps the last awoken instance in a static field; BackMap loads scene build index 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLost : MonoBehaviour {
	public static GameLost intance;

	void Awake(){
		intance = this;
	}

	public void BackMap(){
		SceneManager.LoadScene (2);
	}
}
