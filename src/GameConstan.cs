/*
 * Adds a signed amount to the coin, gem or heart count kept in PlayerPrefs; a key never set starts
 * from 0.
 */
using UnityEngine;

public class GameConstan {
	public static void AddCoin(int coin){
		PlayerPrefs.SetInt ("Coin", PlayerPrefs.GetInt ("Coin") + coin);
	}

	public static void AddGem(int gem){
		PlayerPrefs.SetInt ("Gem", PlayerPrefs.GetInt ("Gem") + gem);
	}

	public static void AddHeart(int heart){
		PlayerPrefs.SetInt ("Heart", PlayerPrefs.GetInt ("Heart") + heart);
	}
}
