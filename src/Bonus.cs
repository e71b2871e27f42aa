/*
 * A clickable bonus tile that, on its first click, draws a random reward from BonusManager, plays
 * that reward's animation and hands it to the manager's coroutine; later clicks do nothing.
 */
using UnityEngine;

public class Bonus : MonoBehaviour {

	private tk2dSpriteAnimator _animator;

	void Awake () {
		_animator = GetComponent<tk2dSpriteAnimator> ();
	}

	void OnMouseDown() {

		if (IsClicked)
			return;
		IsClicked = true;

		SoundManager.PlaySFX(SoundManager.Load("click"));

		var bonus = BonusManager.Instance.GetBonusItem ();

		_animator.Play (bonus.Animation);
		BonusManager.Instance.StartBonusCoroutine (bonus);
	}

	public bool IsClicked {
		get;
		set;
	}
}
