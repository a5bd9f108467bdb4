// Stand-in for LeanTween, the tweening library: with no clock to run against, a tween ends in a later frame,
// where it sets its target value and then calls its onComplete.
using System;
using UnityEngine;

public enum LeanTweenType { easeOutSine, easeInBack }

public class LTDescr
{
	internal Action onComplete;

	public LTDescr setEase (LeanTweenType easeType)
	{
		return this;
	}

	public LTDescr setUseEstimatedTime (bool useEstimatedTime)
	{
		return this;
	}

	public LTDescr setOnComplete (Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}
}

public static class LeanTween
{
	public static LTDescr moveLocalX (GameObject gameObject, float to, float time)
	{
		return Tween (() => gameObject.transform.localPosition.x = to);
	}

	public static LTDescr scale (GameObject gameObject, Vector3 to, float time)
	{
		return Tween (() => gameObject.transform.localScale = to);
	}

	static LTDescr Tween (Action end)
	{
		var tween = new LTDescr ();
		Frames.Later (() => {
			end ();
			tween.onComplete?.Invoke ();
		});
		return tween;
	}
}
