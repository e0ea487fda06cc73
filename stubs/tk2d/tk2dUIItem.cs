// Stand-in for 2D Toolkit's UI item: the host presses and releases it; a release counts as a click.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;

	public void Press()
	{
		if (OnDown != null)
			OnDown();
	}

	public void Release()
	{
		if (OnUp != null)
			OnUp();
		if (OnClick != null)
			OnClick();
	}
}
