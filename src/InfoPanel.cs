/*
 * Cycles a help display through three animation clips, "Info1" to "Info3", wrapping in both
 * directions as the left and right buttons are pressed.
 */
using UnityEngine;

public class InfoPanel : MonoBehaviour
{
    private tk2dSpriteAnimator InfoAnimator;
	public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton; 

    private int CurrentInfoPanel { get; set; }

    // Use this for initialization
    private void Start ()
	{
	    InfoAnimator = GetComponent<tk2dSpriteAnimator>();
	    LeftButton.OnClick += LeftButtonOnClick;
        RightButton.OnClick += RightButtonOnClick;
        // Starts at 1, but no clip is played until the first button press.
        CurrentInfoPanel = 1;
	}

    private void RightButtonOnClick()
    {
        CurrentInfoPanel++;
        if (CurrentInfoPanel > 3)
        {
            CurrentInfoPanel = 1;
        }
        ShowInfoPanel();
    }

    private void LeftButtonOnClick()
    {
        CurrentInfoPanel--;
        if (CurrentInfoPanel <= 0)
        {
            CurrentInfoPanel = 3;
        }
        ShowInfoPanel();
    }

    private void ShowInfoPanel()
    {
        InfoAnimator.Play("Info" + CurrentInfoPanel);
    }
}
