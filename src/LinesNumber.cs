/*
 * Drives one line-count indicator: it switches its number sprite between active and inactive clips
 * and briefly shows its line overlay.
 */
using System.Collections;
using UnityEngine;

public class LinesNumber : MonoBehaviour
{
    public bool IsActive { get; private set; }
    [SerializeField]
	private tk2dSpriteAnimator _numberAnimator;
	[SerializeField]
	private tk2dSpriteAnimator _lineAnimator;
	/// <summary>
	/// The count of lines this entry selects, also used as the suffix of its clip names.
	/// </summary>
	public int Line = 1;

	private void Awake()
	{
	    // Runs in Awake so every indicator is inactive before GameManager's Start activates the
	    // chosen ones.
	    Inactive();
	}

    public void Active()
    {
        // The guard stops repeated calls from replaying the line animation.
        if (IsActive)
        {
            return;
        }
        IsActive = true;
        _lineAnimator.gameObject.SetActive(true);
        _lineAnimator.Play(string.Format("Line_{0}", Line));
        _numberAnimator.Play(string.Format("Active_{0}", Line));
        StartCoroutine(HideLine());
    }

    private IEnumerator HideLine()
    {
        yield return new WaitForSeconds(1f);
        _lineAnimator.gameObject.SetActive(false);
    }

    public void OnFadeToComplete()
    {
        _lineAnimator.gameObject.SetActive(false);
    }

    public void Inactive()
    {
        IsActive = false;
        // Stops a pending HideLine so it cannot act after the reset.
        StopAllCoroutines();
        _lineAnimator.gameObject.SetActive(false);
		_numberAnimator.Play(string.Format("Inactive_{0}", Line));
	}

}
