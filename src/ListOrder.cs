/*
 * Singleton component holding an order id and food ids, with checkCus cleared on every enable.
 */
using UnityEngine;

public class ListOrder : MonoBehaviour {
	public static ListOrder instance = null;

	public GameObject Coins;
	void Awake(){
		instance = this;
	}

	public int OrderID;
	public int[] idFood;
	public bool checkCus = false;
	void OnEnable(){
		checkCus = false;
	}
}
