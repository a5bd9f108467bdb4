using UnityEngine;

public class GameSetting {
	// The currency and prices shown before the store answers: 0 5gems, 1 45gems, 2 100gems, 3 2500coins,
	// 4 4500coins, 5 10000coins, 6 kitchenpack, 7 restaurantpack, 8 megachefpack, 9 beginnerpack, 10 upgradelifes.
	public static string IAP_Currency = "USD";
	public static string[] localPriceArray = { "0.99", "4.99", "9.99", "0.99", "1.99", "3.99", "9.99", "19.99", "49.99", "2.99", "1.99" };

	public static int Num_Levels;
	public static int Round_Pan_Num;
	public static int Dish_Bugger_Num;
	public static int Square_Pan_Num;
	public static int Dish_Hotdog_Num;

	public static void showNoInternetPopup(){
		Object.Instantiate (Resources.Load ("NoInternetPopup") as GameObject);
	}
}
