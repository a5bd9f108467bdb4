/*
 * Drives the pre-level panel. Each OnEnable slides it in with an overshoot tween, reveals up to
 * three stars on staggered timers, sets the upgrade button, loads pan and dish counts into
 * GameSetting and may start the upgrade tutorial. Play shows a loading prefab and loads the next
 * scene asynchronously after a delay. Closed shrinks the panel, parks it off screen and
 * deactivates it. The static numberStar must be set before the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using GS;

public class LevelScreen : MonoBehaviour {
	[SerializeField]
	private int scene = 2;
	[SerializeField]
	private Text txtLevel;

	void Awake(){
		// highScores is shown only once the isLoginFB key exists.
		if (PlayerPrefs.HasKey ("isLoginFB")) {
			highScores.SetActive (true);
		} else {
			highScores.SetActive (false);
		}
	}

	[SerializeField]
	private GameObject loading;
	public Image blue;
	[SerializeField]
	private GameObject[] wave;

	public GameObject buttonUpgrade;
	public GameObject lockUpgrade;

	private bool loadScene = false;

	public static int numberStar;
	public GameObject[] star;
	public GameObject _FBFunctions;
	public GameObject btnFacebook;

	public AudioSource audio;
	public static LevelScreen instance;
	public GameObject highScores;

	void OnEnable (){
		instance = this;
		updateGraphicsButtonFacebook ();
		txtLevel.text = "LEVEL " + GameSetting.Num_Levels;
		audio.volume = SettingSoundMusic.volumSound;
		blue.enabled = true;

		// The upgrade button is open once the upgrade tutorial key is saved, or on level 5, where
		// the tutorial itself runs.
		if (PlayerPrefs.HasKey ("TutorialUpgrade") || GameSetting.Num_Levels == 5) {
			lockUpgrade.SetActive (false);
			buttonUpgrade.SetActive (true);
		} else {
			lockUpgrade.SetActive (true);
			buttonUpgrade.SetActive (false);
		}

		// Three chained tweens, to x 100, back to -40, then to 0, give a slide with overshoot. The
		// Facebook object is enabled, and the score posted, only after the second tween ends.
		LeanTween.moveLocalX (gameObject, 100, 0.3f).setEase(LeanTweenType.easeOutSine).setOnComplete(()=>{
			LeanTween.moveLocalX (gameObject, -40, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(()=>{
				LeanTween.moveLocalX (gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutSine);
				_FBFunctions.SetActive (true);
				if (PlayerPrefs.HasKey ("isLoginFB")) {
					_FBFunctions.GetComponent<FBManager> ().PostScore ();
				}
			});
		});
		// Stars are reset first so an earlier result does not linger; numberStar outside 1 to 3
		// leaves all three empty.
		star [0].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/tran");
		star [1].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/tran");
		star [2].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/tran");

        if (numberStar == 1) {
			StartCoroutine (star1 ());
		} else if (numberStar == 2) {
			StartCoroutine (star1 ());
			StartCoroutine (star2 ());
		} else if (numberStar == 3) {
			
			StartCoroutine (star1 ());
			StartCoroutine (star2 ());
			StartCoroutine (star3 ());
		}
		// Levels below 31 read the Pan1, Disk1, Pan2 and Disk2 keys, and later levels read the Up
		// keys; a missing key gives 1.
		if (GameSetting.Num_Levels < 31) {
			GameSetting.Round_Pan_Num = PlayerPrefsX.GetInt ("Pan1", 1);
			GameSetting.Dish_Bugger_Num = PlayerPrefsX.GetInt ("Disk1", 1);
			GameSetting.Square_Pan_Num = PlayerPrefsX.GetInt ("Pan2", 1);
			GameSetting.Dish_Hotdog_Num = PlayerPrefsX.GetInt ("Disk2", 1);
		} else {
			GameSetting.Round_Pan_Num = PlayerPrefsX.GetInt ("Pan1Up", 1);
			GameSetting.Dish_Bugger_Num = PlayerPrefsX.GetInt ("Disk1Up", 1);
			GameSetting.Square_Pan_Num = PlayerPrefsX.GetInt ("Pan2Up", 1);
			GameSetting.Dish_Hotdog_Num = PlayerPrefsX.GetInt ("Disk2Up", 1);
		}
			
		// The tutorial runs on level 5 only until TutorialUpgrade is saved; while it runs, Play
		// returns early.
		if (!PlayerPrefs.HasKey ("TutorialUpgrade") && GameSetting.Num_Levels == 5) {
			TutorialUpgrade.isTutorial = true;
			StartCoroutine (CircleTutorialUpgrade ());
		} else {
			TutorialUpgrade.isTutorial = false;
		}
	}
		
	void Start(){
		// The first-visit map tutorial step starts 0.8 s after Start; Play saves TutorialMap1, so
		// it is not started again.
		if (!PlayerPrefs.HasKey ("TutorialMap1")) {
			StartCoroutine (CircleAnimation ());
		}
	}
	IEnumerator CircleAnimation(){
		yield return new WaitForSeconds (0.8f);
		TutorialMap.instance.SetStep (3);
	}

	IEnumerator CircleTutorialUpgrade(){
		yield return new WaitForSeconds (0.8f);
		TutorialMap.instance.SetStep (4);
	}
	public void Closed(){
		_FBFunctions.SetActive (false);
		blue.enabled = false;
		// Estimated time keeps the shrink running even when Time.timeScale is zero; when it ends,
		// the panel moves to x -1024 at full scale and is hidden.
		LeanTween.scale (gameObject, Vector3.zero, 0.3f).setUseEstimatedTime(true).setEase(LeanTweenType.easeInBack).setOnComplete(()=>{
			transform.localPosition = new Vector3(-1024, 0, 0);
			transform.localScale = Vector3.one;
			gameObject.SetActive(false);
		});
		SoundManager.instance.SoundButtonClosed ();
	}

	public void LoginFBFunctions(){
		SoundManager.instance.SoundButtonClick ();
	}

	public void afterLoading(){
		SceneManager.LoadScene (2);
		SoundManager.instance.SoundButtonClick ();
	}

	/// <summary>
	/// time is in whole seconds; after it, the loop yields one frame at a time until the scene has
	/// loaded.
	/// </summary>
	IEnumerator LoadNewScene(int time, int idScene) {
		yield return new WaitForSeconds (time);
		AsyncOperation async = SceneManager.LoadSceneAsync (idScene);
		while(!async.isDone) {
			yield return null;
		} 

	}

	/// <summary>
	/// The transform parameter hides the component's own transform; the loading prefab goes under
	/// that parent at its origin and unit scale.
	/// </summary>
	public void loadingDay(Transform transform,int timeAnimation,int nextScene){
		StartCoroutine (LoadNewScene(timeAnimation, nextScene));
		GameObject loadingScreen = Instantiate (Resources.Load ("Loading") as GameObject);
		loadingScreen.transform.SetParent (transform);
		loadingScreen.transform.localPosition = Vector3.zero;
		loadingScreen.transform.localScale = Vector3.one;
		loadingScreen.transform.FindChild ("Animlogo").GetComponent<LoadingAnimation> ().Animation ();
	}

	public void Play(){
		SoundManager.instance.Sound_ButtonPlay ();

		if (TutorialUpgrade.isTutorial) {
			return;
		}
		if (!PlayerPrefs.HasKey ("TutorialMap1")) {
			PlayerPrefs.SetInt ("TutorialMap1", 1);
		}
		// Levels below 31 load build scene 3 and later ones scene 6, each after a 3 second delay
		// while the loading prefab shows.
		if (GameSetting.Num_Levels < 31) {
			loadingDay (transform.root, 3, 3);
		} else {
			loadingDay (transform.root, 3, 6);
		}
		// The Unity null test skips wave entries that are unassigned or destroyed; the array needs
		// three slots.
		if (wave [0]) {
			wave [0].SetActive (false);
		}
		if (wave [1]) {
			wave [1].SetActive (false);
		}
		if (wave [2]) {
			wave [2].SetActive (false);
		} 
	}

	/// <summary>
	/// Delays of 0.5, 0.85 and 1.2 s stagger the reveals; each star pops to 1.5 scale and back to
	/// 1.
	/// </summary>
	IEnumerator star1(){
		yield return new WaitForSeconds (0.5f);
		star [0].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/star-level");
		LeanTween.scale (star [0], new Vector3(1.5f,1.5f,1f), 0.2f).setOnComplete(()=>{
			LeanTween.scale (star [0], Vector3.one, 0.15f);
		});
	}
	IEnumerator star2(){
		yield return new WaitForSeconds (0.85f);
		star [1].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/star-level");
		LeanTween.scale (star [1], new Vector3(1.5f,1.5f,1f), 0.2f).setOnComplete(()=>{
			LeanTween.scale (star [1], Vector3.one, 0.15f);
		});
	}
	IEnumerator star3(){
		yield return new WaitForSeconds (1.2f);
		star [2].GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Star/star-level");
		LeanTween.scale (star [2], new Vector3(1.5f,1.5f,1f), 0.2f).setOnComplete(()=>{
			LeanTween.scale (star [2], Vector3.one, 0.15f);
		});
	}

	// Update is called once per frame
	void Update () {
	}

	private void updateGraphicsButtonFacebook(){
		// The login button shows only while Facebook reports no login.
		if(FB.IsLoggedIn){
			btnFacebook.SetActive (false);
		} else {
			btnFacebook.SetActive (true);
		}
	}
}
