/*
 * Runs the bonus round. It loads free games, multiplier and chances from PlayerPrefs, hands out
 * rewards drawn without replacement from a fixed pool, and animates each award into the counters.
 * When the chances run out, the totals are saved and the Game scene is loaded. The FreeGames and
 * Multiplied setters also refresh their text meshes, so both text fields must be assigned before
 * Awake.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class BonusManager : MonoBehaviour {

	public tk2dTextMesh MultipliedText;
	public tk2dTextMesh FreeGamesText;
	private int _freeGames,_multiplied;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}

		BonusItems = new List<BonusItem> {
			BonusItem.FreeGame (5, "Bonus_1"),
			BonusItem.FreeGame (10, "Bonus_2"),
			BonusItem.FreeGame (15, "Bonus_3"),
			BonusItem.Multiplier (2, "Bonus_4"),
			BonusItem.Multiplier (3, "Bonus_5"),
			BonusItem.Multiplier (4, "Bonus_6"),
			BonusItem.Multiplier (5, "Bonus_7")
		};

		FreeGames = PlayerPrefs.GetInt ("FreeGames",0);
		Multiplied = PlayerPrefs.GetInt ("Multiplied",1);
		NumChances = PlayerPrefs.GetInt ("NumChances",1);
	}

	public BonusItem GetBonusItem() {
		// Removing the chosen item means each of the seven rewards is drawn at most once per scene
		// load; the list must not be empty, since indexing an empty list throws.
		var index = UnityEngine.Random.Range (0, BonusItems.Count);
		var item = BonusItems [index];
		BonusItems.Remove (item);
		return item;
	}
	private List<BonusItem> BonusItems {
		get;
		set;
	}
	public static BonusManager Instance {
		get;
		private set;
	}

	public void StartBonusCoroutine(BonusItem bonus) {
		StartCoroutine (BonusCoroutine (bonus));
	}
	IEnumerator BonusCoroutine(BonusItem bonus) {
		SoundManager.PlaySFX(SoundManager.Load("Win"));
		yield return new WaitForSeconds(1.0f);
		if (bonus.Type == BonusType.FreeGame) {
			iTween.ValueTo(gameObject,iTween.Hash(
				"from",FreeGames,
				"to",FreeGames + bonus.Amount,
				"time",0.5,
				"onupdate","OnUpdateFreeGamesText"));
			
			yield return new WaitForSeconds(1.0f);
		}else{
			iTween.ValueTo(gameObject,iTween.Hash(
				"from",Multiplied,
				"to",Multiplied + bonus.Amount,
				"time",0.5,
				"onupdate","OnUpdateMultipliedText"));
			yield return new WaitForSeconds(1.0f);
		}
		
		// Each award spends one chance; the clamp keeps the count at zero if it was already zero.
		NumChances--;
		if (NumChances < 0) {
			NumChances = 0;
		}
		if(NumChances == 0)
		{
			PlayerPrefs.SetInt("FreeGames",FreeGames);
			PlayerPrefs.SetInt("Multiplied",Multiplied);

			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
			yield return null;
		}
		yield return null;		
	}
	void OnUpdateFreeGamesText(float newValue) {
		var nv = (int)System.Math.Round (newValue);
		// The tween passes floats, so the rounded value is compared with the stored one: going
		// from 0 to 5, a value of 0.6 rounds to 1, which is one more than 0, so the sound plays
		// and FreeGames becomes 1.
		if ((nv - FreeGames) >= 1) {
			SoundManager.PlaySFX(SoundManager.Load("Credits"));
		}
		FreeGames = nv;
	}
	void OnUpdateMultipliedText(float newValue) {
		var nv = (int)System.Math.Round (newValue);
		if ((nv - Multiplied) >= 1) {
			SoundManager.PlaySFX(SoundManager.Load("Credits"));
		}
		Multiplied = nv;
	}

	public int NumChances {
		get;
		private set;
	}
	public int FreeGames {
		get { return _freeGames; }
		private set {
			_freeGames = value;
			FreeGamesText.text = value.ToString ();
		}
	}
	public int Multiplied {
		get { return _multiplied; }
		private set {
			_multiplied = value;
			MultipliedText.text = value.ToString ();
		}
	}
}
