/*
 * Moves a coin by its Speed each frame, plays the credits sound once when it falls to y 2.8, and
 * deactivates itself below y -3, which returns it to the CoinsManager pool.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

	public Vector2 Speed;
	public float Angle;
	public bool SfxPlayed;

	void Start() {
		transform.localRotation = Quaternion.Euler (0.0f,0.0f,Angle);
	}

	void Update () {
		var pos = transform.position;
		pos.x += Speed.x * Time.deltaTime;
		pos.y += Speed.y * Time.deltaTime;
		transform.position = pos;

		if (transform.position.y <= 2.8f) {
			PlaySfx();
		}

		if (transform.position.y <= -3.0f) {
			gameObject.SetActive (false);
		}
	}

	void PlaySfx() {
		if (SfxPlayed)
			return;

		SfxPlayed = true;
		SoundManager.PlaySFX(SoundManager.Load("Credits"));
	}
}
