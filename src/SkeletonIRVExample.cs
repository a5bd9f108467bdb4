/*
 * Reports internet as available unless the engine's reachability is NotReachable.
 */
using UnityEngine;

public class SkeletonIRVExample {
	public static bool HasInternet(){
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
