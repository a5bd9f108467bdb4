/*
 * Reads an int from PlayerPrefs, giving defaultValue when the key is absent.
 */
using UnityEngine;

namespace GS {
	public class PlayerPrefsX {
		public static int GetInt(string key, int defaultValue){
			return PlayerPrefs.GetInt (key, defaultValue);
		}
	}
}
