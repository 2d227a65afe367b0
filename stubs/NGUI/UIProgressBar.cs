// Stand-in for the UI toolkit's (NGUI) UIProgressBar: a 0..1 value; a change fires onChange with current set to this bar.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v)
			{
				return;
			}
			mValue = v;
			UIProgressBar previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}
