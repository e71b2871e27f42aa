// Stand-in for 2D Toolkit (tk2d): its buttons, texts, sprites and sprite animators, with no
// rendering. A click reaches a button through OnMouseDown, as in Unity.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;

	void OnMouseDown()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool IsOn;
	public event Action<tk2dUIToggleButton> OnToggle;

	void OnMouseDown()
	{
		IsOn = !IsOn;
		if (OnToggle != null)
		{
			OnToggle(this);
		}
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	/// <summary>
	/// The name of the clip it shows.
	/// </summary>
	public string Clip = string.Empty;

	public void Play(string clip)
	{
		Clip = clip;
	}
}

public class tk2dSprite : MonoBehaviour
{
}
