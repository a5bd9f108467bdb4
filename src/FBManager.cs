/*
 * Posts GameSetting.Num_Levels as the score to /me/scores through the Graph API, then logs the
 * error returned or the level posted.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : MonoBehaviour {
	public void PostScore(){
		var scoreData = new Dictionary<string, string> ();
		scoreData ["score"] = GameSetting.Num_Levels.ToString ();
		FB.API ("/me/scores", HttpMethod.POST, result => {
			Debug.Log ("PostScore: " + (result.Error ?? "level " + GameSetting.Num_Levels + " posted"));
		}, scoreData);
	}
}
