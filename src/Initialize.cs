/*
 * Starts the ad service, enables its debug mode if requested, then loads the Game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Initialize : MonoBehaviour
{
	public bool IsDebug;

	// Use this for initialization
	void Start ()
	{
		AdsManager.Start();
		if (IsDebug)
		{
			AdsManager.Debug();
		}
		SceneManager.LoadScene("Game");
	}
}
