/*
 * Pools coin objects. Awake pre-creates NumInstancesAtStart inactive coins, and ShowCoins reuses
 * inactive ones with a fresh random position above the view, spin and falling speed. Coins
 * deactivate themselves, or HideCoins hides them all at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CoinsManager : MonoBehaviour {

	public Coin CoinPrefab;
	public int NumInstancesAtStart;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}

		Coins = new List<Coin> ();
		for (int i = 0; i < NumInstancesAtStart; ++i) {
			var instance = Instantiate (CoinPrefab);
			instance.gameObject.SetActive (false);
			Coins.Add(instance);
		}
	}

	public void ShowCoins () {
		for (int i = 0; i < NumInstancesAtStart; ++i) {
			// Each coin is activated before the next CreateCoin call, so the search never returns
			// the same coin twice in this loop.
			var instance = CreateCoin ();
			instance.SfxPlayed = false;
			instance.transform.position = new Vector3 (Random.Range (-4.0f, 4.0f), Random.Range (4.0f, 20.0f), -2.0f);
			instance.Angle = Random.Range (0.0f, 360.0f);
			instance.Speed = new Vector2(Random.Range(3,-3),Random.Range(-2,-6));
			instance.gameObject.SetActive (true);
		}
	}

	public void HideCoins (){
		foreach (var coin in Coins) {
			coin.gameObject.SetActive (false);
		}
	}

	Coin CreateCoin () {
		// When every pooled coin is active, the pool grows by one new instance.
		var instance = Coins.FirstOrDefault (c => !(c.gameObject.activeInHierarchy));
		if (instance != null)
			return instance;

		instance = Instantiate (CoinPrefab);
		instance.gameObject.SetActive (false);
		Coins.Add (instance);

		return instance;
	}


	public static CoinsManager Instance {
		get;
		private set;
	}
	private List<Coin> Coins {
		get;
		set;
	}
}
