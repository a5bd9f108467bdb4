// Stand-in for the Unity engine (UnityEngine and its .UI, .EventSystems, .SceneManagement and .Audio parts),
// which no registry serves: only the members that the game's scripts and the example call. Objects, components
// and their Awake/OnEnable/Start, coroutines and frames, Resources read from the Resources folder beside the
// program; no rendering, no sound device (a sound played is logged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object obj)
		{
			return (object)obj != null && !obj.destroyed;
		}

		// Copies a GameObject with its children and components, then activates the copy.
		public static T Instantiate<T> (T original) where T : Object
		{
			var copy = (original as GameObject).Copy ();
			copy.name = original.name + "(Clone)";
			copy.Activate ();
			return copy as T;
		}

		public static void Destroy (Object obj)
		{
			obj.destroyed = true;
			var gameObject = obj as GameObject;
			if (gameObject == null)
				return;
			foreach (var component in gameObject.components)
				component.destroyed = true;
			foreach (var child in gameObject.transform.children.ToArray ())
				Destroy (child.gameObject);
			gameObject.transform.SetParent (null);
		}

		// No scene is ever unloaded here, so every object already outlives a scene load.
		public static void DontDestroyOnLoad (Object target)
		{
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		internal bool awoken;

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		// Awake the first time (Start then waits for the next frame), OnEnable each time.
		internal void Enable ()
		{
			if (!awoken) {
				awoken = true;
				Call ("Awake");
				Frames.starts.Enqueue (() => {
					if (this)
						Call ("Start");
				});
			}
			Call ("OnEnable");
		}

		void Call (string method)
		{
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke (this, null);
		}

		internal Component Clone ()
		{
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs to the first yield now, then a step a frame while the object stays active.
		public void StartCoroutine (IEnumerator routine)
		{
			if (gameObject.activeInHierarchy && routine.MoveNext ())
				Frames.Later (() => StartCoroutine (routine));
		}
	}

	public class GameObject : Object
	{
		static readonly List<GameObject> all = new List<GameObject> ();
		internal readonly List<Component> components = new List<Component> ();
		internal bool asset;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			all.Add (this);
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => this && !asset && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public static GameObject Find (string name)
		{
			return all.Find (gameObject => gameObject.name == name && gameObject.activeInHierarchy);
		}

		public void SetActive (bool value)
		{
			if (activeSelf == value)
				return;
			activeSelf = value;
			if (value)
				Activate ();
		}

		internal void Activate ()
		{
			if (!activeInHierarchy)
				return;
			foreach (var component in components.ToArray ())
				component.Enable ();
			foreach (var child in transform.children.ToArray ())
				child.gameObject.Activate ();
		}

		public T AddComponent<T> () where T : Component
		{
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type)
		{
			var component = (Component)Activator.CreateInstance (type);
			component.gameObject = this;
			components.Add (component);
			if (activeInHierarchy)
				component.Enable ();
			return component;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		internal GameObject Copy ()
		{
			var copy = new GameObject (name) { activeSelf = activeSelf };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			foreach (var component in components) {
				var clone = component.Clone ();
				clone.gameObject = copy;
				clone.awoken = false;
				copy.components.Add (clone);
			}
			foreach (var child in transform.children)
				child.gameObject.Copy ().transform.SetParent (copy.transform);
			return copy;
		}
	}

	public class Transform : Component
	{
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform root => parent == null ? this : parent.root;

		public void SetParent (Transform newParent)
		{
			parent?.children.Remove (this);
			parent = newParent;
			parent?.children.Add (this);
		}

		public Transform FindChild (string name)
		{
			return children.Find (child => child.gameObject.name == name);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 one => new Vector3 (1, 1, 1);
	}

	// The frames of the engine: Start first, then the work that earlier frames left for later (a coroutine's
	// next step, a tween's end, the store's answers), until none is left.
	public static class Frames
	{
		internal static readonly Queue<Action> starts = new Queue<Action> ();
		static readonly Queue<Action> later = new Queue<Action> ();

		internal static void Later (Action work)
		{
			later.Enqueue (work);
		}

		public static void Run ()
		{
			for (int step = 0; step < 100000 && (starts.Count > 0 || later.Count > 0); step++)
				(starts.Count > 0 ? starts.Dequeue () : later.Dequeue ()) ();
		}
	}

	public class WaitForSeconds
	{
		public WaitForSeconds (float seconds)
		{
		}
	}

	// Scenes load at once here.
	public class AsyncOperation
	{
		public bool isDone => true;
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int> ();

		public static bool HasKey (string key)
		{
			return values.ContainsKey (key);
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return values.TryGetValue (key, out var value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			values [key] = value;
		}

		public static void DeleteAll ()
		{
			values.Clear ();
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static NetworkReachability? reachability;

		public static RuntimePlatform platform => OperatingSystem.IsMacOS () ? RuntimePlatform.OSXPlayer
			: OperatingSystem.IsWindows () ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

		// Read from the machine's network interfaces, unless a test sets it.
		public static NetworkReachability internetReachability {
			get => reachability ?? (NetworkInterface.GetIsNetworkAvailable () ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
			internal set => reachability = value;
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;

		public void PlayOneShot (AudioClip clip)
		{
			Debug.Log ("(sound " + clip.name + ")");
		}
	}

	// Reads Resources/ beside the program: PNG art as a Sprite, WAV sound as an AudioClip, and a prefab from
	// JSON (name, components by type name, children), which stays an asset until it is instantiated.
	public static class Resources
	{
		public static Object Load (string path)
		{
			var file = Path.Combine (AppContext.BaseDirectory, "Resources", path);
			if (File.Exists (file + ".json"))
				return Prefab (JsonDocument.Parse (File.ReadAllText (file + ".json")).RootElement, null);
			if (File.Exists (file + ".png"))
				return new Sprite { name = Path.GetFileName (path) };
			if (File.Exists (file + ".wav"))
				return new AudioClip { name = Path.GetFileName (path) };
			return null;
		}

		public static T Load<T> (string path) where T : Object
		{
			return Load (path) as T;
		}

		static GameObject Prefab (JsonElement element, Transform parent)
		{
			var gameObject = new GameObject (element.GetProperty ("name").GetString ()) { asset = parent == null };
			gameObject.transform.SetParent (parent);
			if (element.TryGetProperty ("components", out var components))
				foreach (var type in components.EnumerateArray ())
					gameObject.AddComponent (AppDomain.CurrentDomain.GetAssemblies ().Select (assembly => assembly.GetType (type.GetString ())).First (found => found != null));
			if (element.TryGetProperty ("children", out var children))
				foreach (var child in children.EnumerateArray ())
					Prefab (child, gameObject.transform);
			return gameObject;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour
	{
		public Sprite sprite;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable ()
		{
			current = this;
		}

		public void SetSelectedGameObject (GameObject selected)
		{
			currentSelectedGameObject = selected;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The build index of the scene loaded last (-1: none yet).
		public static int loadedScene { get; internal set; } = -1;

		public static void LoadScene (int sceneBuildIndex)
		{
			loadedScene = sceneBuildIndex;
			Debug.Log ("Scene " + sceneBuildIndex + " loaded");
		}

		public static AsyncOperation LoadSceneAsync (int sceneBuildIndex)
		{
			LoadScene (sceneBuildIndex);
			return new AsyncOperation ();
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float> ();

		public bool SetFloat (string name, float value)
		{
			parameters [name] = value;
			return true;
		}

		public bool GetFloat (string name, out float value)
		{
			return parameters.TryGetValue (name, out value);
		}
	}
}
