using UnityEngine;

/// <summary>
/// One reel cell. IconType is 1..13: 13 is the wild and 12 the bonus icon; the clips are named
/// after it, "Idle_N" and "Win_N".
/// </summary>
public class Symbol : MonoBehaviour
{
	public int IconType;

	private tk2dSpriteAnimator _animator;

	void Awake ()
	{
		_animator = GetComponent<tk2dSpriteAnimator>();
	}

	public void Idle ()
	{
		_animator.Play("Idle_" + IconType);
	}

	public void Win ()
	{
		_animator.Play("Win_" + IconType);
	}
}
