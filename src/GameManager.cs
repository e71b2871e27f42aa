/*
 * Runs the main slot-machine screen: it wires UI buttons, reel and ad callbacks in Start, restores
 * bet, lines, credits, free games and multiplier from PlayerPrefs, and grants a daily credit
 * bonus. A spin flows from OnSpinButtonClick through Spin to Reel.StartSpin; the reel's stop event
 * reaches OnSpinStoped, which scores each active line with GetWinIconsInLine and GetWinCredits. It
 * then hands off to WinCoroutine or NoWinCoroutine. CanSpin is the shared lock: Spin clears it,
 * and the coroutines set it again or load the Bonus scene. Most setters push their value to a text
 * mesh and several also persist it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    public tk2dUIItem SpinButton;
	public tk2dUIItem LinesButton;
	public tk2dUIItem BetOneButton;
	public tk2dUIItem BetMaxButton;	
	public tk2dUIToggleButton AutoSpinButton;
    public tk2dUIItem ExtraCreditsButton;

    /// <summary>
    /// Indexed by LinesActive; the selected entry's Line value is both the number of reel lines
    /// scored and the multiplier in the total bet.
    /// </summary>
    public LinesNumber[] LinesNumber;

	public Reel Reel;
	/// <summary>
	/// Indexed by the same line index as Reel.GetLines(), so a winning line's key in WinCoroutine
	/// selects its highlight sprite.
	/// </summary>
	public tk2dSprite[] Lines;

	public tk2dTextMesh BetPerLineText, TotalBetText, CreditsText, WinText, LinesText, MultipliedText, FreeGamesText;

    public tk2dUIItem ExtraCreditsCloseButton;
	public GameObject ExtraCreditsPanel, MegaWin;

	public tk2dUIItem HelpButton, CloseHelpButton;
	public GameObject HelpPanel;

	/// <summary>
	/// _ads counts spins toward the next ad and is persisted under "Ads", so the count carries
	/// across sessions.
	/// </summary>
	private int _betPerLine, _totalBet, _credits, _winCredits, _ads, _linesActive, _multiplied, _freeGames;
    /// <summary>
    /// Outer key is a symbol's IconType, inner key is the length of the matching run, and the value
    /// is the payout per bet unit before BetPerLine and Multiplied are applied.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> WinTable { get; set; }
	private int LinesActive
	{
		get { return _linesActive; }
		set
		{
			_linesActive = value;
			// LinesActive is an index, so the label shows index plus one: index 0 displays "1".
			LinesText.text = (value + 1).ToString();
		}
	}
	private bool CanSpin { get; set; }
	private int BetPerLine
	{
		get { return _betPerLine; }
		set
		{
			// Any value is forced into 1..10 before it is shown, saved and used to recompute
			// TotalBet.
			_betPerLine = Mathf.Clamp(value, 1, 10);
			BetPerLineText.text = _betPerLine.ToString();
			PlayerPrefs.SetInt("BetPerLine", _betPerLine);
			UpdateTotalBet();
		}
	}
	private int TotalBet
	{
		get { return _totalBet; }
		set
		{
			_totalBet = value;
			TotalBetText.text = _totalBet.ToString();
			PlayerPrefs.SetInt("TotalBet", _totalBet);
		}
	}
	private int Credits
	{
		get { return _credits; }
		set
		{
            _credits = value;
		    // Only the label is capped at nine nines; the stored value stays uncapped.
		    if (value >= 999999999)
		    {
		        CreditsText.text = "999999999";
		    }
		    else
		    {
		        CreditsText.text = _credits.ToString();
		    }
		}
	}
	private int WinCredits
	{
		get { return _winCredits; }
		set
		{
			_winCredits = value;
			// A zero win shows an empty label rather than "0".
			WinText.text = _winCredits == 0 ? string.Empty : _winCredits.ToString();
		}
	}
	private int Multiplied
	{
		get { return _multiplied; }
		set
		{
			_multiplied = value;
			MultipliedText.text = _multiplied.ToString();
			PlayerPrefs.SetInt("Multiplied", _multiplied);
		}
	}
	private int FreeGames
	{
		get { return _freeGames; }
		set
		{
			_freeGames = value;
			FreeGamesText.text = _freeGames.ToString();
			PlayerPrefs.SetInt("FreeGames", _freeGames);
		}
	}
	/// <summary>
	/// Set only by Spin, so OnSpinStoped ignores reel stops that this class did not start.
	/// </summary>
	private bool IsStarted { get; set; }


	// Use this for initialization
	void Start ()
	{
		if (SpinButton != null)
		{
			SpinButton.OnClick += OnSpinButtonClick;
		}
		if (LinesButton != null)
		{
			LinesButton.OnClick += OnLinesButtonClick;
		}
		if (BetOneButton != null)
		{
			BetOneButton.OnClick += OnBetOneButtonClick;
		}
		if (BetMaxButton != null)
		{
			BetMaxButton.OnClick += OnBetMaxButtonClick;
		}
		if (AutoSpinButton != null)
		{
			AutoSpinButton.OnToggle += OnAutoSpinButtonToggle;
		}
	    if (ExtraCreditsCloseButton != null)
	    {
	        ExtraCreditsCloseButton.OnClick += OnExtraCreditsCloseButtonClick;
	    }
	    if (HelpButton != null)
	    {
	        HelpButton.OnClick += OnHelpButtonClick;
	    }
	    if (CloseHelpButton != null)
	    {
	        CloseHelpButton.OnClick += OnCloseHelpButtonClick;
	    }
		if (Reel != null)
		{
			Reel.OnSpinStoped += OnSpinStoped;
		}
        if (ExtraCreditsButton != null)
        {
            ExtraCreditsButton.OnClick += OnExtraCreditsButtonClick;
        }
		// Each ad callback refetches its ad type so the next one is loaded; only a completed
		// rewarded ad grants credits.
		AdsManager.VideoAdComplete = VideoAdComplete;
	    AdsManager.VideoAdError = VideoAdError;
        AdsManager.RewardedAdComplete = RewardedAdComplete;
	    AdsManager.RewardedAdIncomplete = RewardedAdIncomplete;
		AdsManager.ShowBanner();
		AdsManager.FetchVideoAd();
        AdsManager.FetchRewarded();
		_ads = PlayerPrefs.GetInt("Ads", 0);
		// A zero payout, such as most two-symbol runs, still produces a win line, but WinCoroutine
		// skips it without highlighting it.
		WinTable = new Dictionary<int, Dictionary<int, int>>
					{
						{
							1, new Dictionary<int, int>
								{
									{2, 0},
									{3, 5},
									{4, 20},
									{5, 100}
								}
						},
						{
							2, new Dictionary<int, int>
								{
									{2, 0},
									{3, 5},
									{4, 20},
									{5, 100}
								}
						},
						{
							3, new Dictionary<int, int>
								{
									{2, 0},
									{3, 7},
									{4, 25},
									{5, 150}
								}
						},
						{
							4, new Dictionary<int, int>
								{
									{2, 0},
									{3, 7},
									{4, 25},
									{5, 150}
								}
						},
						{
							5, new Dictionary<int, int>
								{
									{2, 0},
									{3, 10},
									{4, 30},
									{5, 200}
								}
						},
						{
							6, new Dictionary<int, int>
								{
									{2, 0},
									{3, 10},
									{4, 30},
									{5, 200}
								}
						},
						{
							7, new Dictionary<int, int>
								{
									{2, 0},
									{3, 15},
									{4, 75},
									{5, 500}
								}
						},
						{
							8, new Dictionary<int, int>
								{
									{2, 0},
									{3, 15},
									{4, 75},
									{5, 500}
								}
						},
						{
							9, new Dictionary<int, int>
								{
									{2, 5},
									{3, 50},
									{4, 100},
									{5, 1000}
								}
						},
						{
							10, new Dictionary<int, int>
								{
									{2, 5},
									{3, 100},
									{4, 250},
									{5, 2500}
								}
						},
						{
							11, new Dictionary<int, int>
								{
									{2, 10},
									{3, 150},
									{4, 500},
									{5, 5000}
								}
						},
						{
							12, new Dictionary<int, int>
								{
									{2, 0},
									{3, 3},
									{4, 10},
									{5, 100}
								}
						},
						{
							13, new Dictionary<int, int>
								{
									{2, 15},
									{3, 200},
									{4, 1000},
									{5, 5000}
								}
						}
					};

		AutoSpinButton.IsOn = PlayerPrefs.GetInt("AutoSpinIsOn", 0) == 1;
		CanSpin = true;
		// The BetPerLine setter calls UpdateTotalBet while LinesActive still holds 0, so TotalBet
		// is recomputed at the end of Start once every value is restored.
		BetPerLine = PlayerPrefs.GetInt("BetPerLine", 1);
		Credits = PlayerPrefs.GetInt("Credits", 100);
		LinesActive = PlayerPrefs.GetInt("LinesActive", 0);
        UpdateLineNumbers();
        FreeGames = PlayerPrefs.GetInt("FreeGames", 0);
		Multiplied = PlayerPrefs.GetInt("Multiplied", 1);

		// The date is stored without a time, so it parses as midnight. Any earlier UTC day yields
		// a span of at least one day, while the same day yields less. A missing key defaults to
		// today, so a first launch gets no bonus.
		var lastPlayed = DateTime.Parse(PlayerPrefs.GetString("LastPlayed", DateTime.UtcNow.ToString("yyyy-MM-dd")));
		var timeSpan = DateTime.UtcNow - lastPlayed;
		if (timeSpan >= TimeSpan.FromDays(1))
		{
		    GiveExtraCredits(100);
		}
		PlayerPrefs.SetString("LastPlayed", DateTime.UtcNow.ToString("yyyy-MM-dd"));
		// Recomputes TotalBet now that LinesActive and BetPerLine are both restored.
		UpdateTotalBet();
	}

    private void OnExtraCreditsCloseButtonClick()
    {
        ExtraCreditsPanel.gameObject.SetActive(false);
    }

    // Update is called once per frame
	void Update ()
	{
		// The Escape key is passed to Heyzap, whose return value reports whether it handled the
		// key.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
            if (Heyzap.HeyzapAds.OnBackPressed())
            {
                return;
            }
		}
	}

	private void OnCloseHelpButtonClick()
	{
		if (!HelpPanel.activeInHierarchy)
		{
			return;
		}
		HelpPanel.SetActive(false);
	}

	private void OnHelpButtonClick()
	{
		if (HelpPanel.activeInHierarchy)
		{
			return;
		}
		HelpPanel.SetActive(true);
	}

	private void VideoAdError()
	{
		AdsManager.FetchVideoAd();
	}

	private void VideoAdComplete()
	{
		AdsManager.FetchVideoAd();
	}

    private void RewardedAdIncomplete()
    {
        AdsManager.FetchRewarded();
    }

	private void RewardedAdComplete()
	{
		AdsManager.FetchRewarded();
		GiveExtraCredits(100);
	}

    public void OnExtraCreditsButtonClick()
    {
		// Rewarded ads cannot be opened mid-spin, and the request is ignored when none is loaded.
		if (!CanSpin || !AdsManager.IsRewardedAdAvailable)
		{
			return;
		}
		AdsManager.ShowRewarded();
    }

    public void OnAutoSpinButtonToggle(tk2dUIToggleButton tk2dUiToggleButton)
    {
        PlayerPrefs.SetInt("AutoSpinIsOn", tk2dUiToggleButton.IsOn ? 1 : 0);
    }
	public void OnBetMaxButtonClick()
	{
		if (!CanSpin)
		{
			return;
		}
		BetPerLine = 10;
	}

	public void OnBetOneButtonClick()
	{
		if (!CanSpin)
		{
			return;
		}
		var bet = BetPerLine;
		bet++;
		// Cycles the bet 1 through 10 and back: 10 becomes 11, which wraps to 1.
		if (bet > 10)
		{
			bet = 1;
		}
		BetPerLine = bet;
	}

	private void UpdateTotalBet()
	{
		// For example, an entry whose Line is 5 with a bet of 3 gives a total bet of 15.
		TotalBet = LinesNumber[LinesActive].Line * BetPerLine;
	}

	private void OnSpinStoped()
	{
		if (!IsStarted)
		{
			return;
		}
		IsStarted = false;
		// The loop below indexes this result up to the active line count, so it must hold at least
		// that many lines.
		var lines = Reel.GetLines();
		var winLines = new Dictionary<int, List<Symbol>>();
		for (var i = 0; i < LinesNumber[LinesActive].Line; i++)
		{
			var win = GetWinIconsInLine(lines[i]);
			// The count is checked after GetWinIconsInLine has dropped type-13 symbols from
			// type-12 runs, so only runs still two or longer are kept.
			if (win.Count >= 2)
			{
				winLines.Add(i, win);
			}
		}
		if (winLines.Any())
		{
			StartCoroutine(WinCoroutine(winLines));
		}
		else
		{
			StartCoroutine(NoWinCoroutine());
		}
	}

	private IEnumerator NoWinCoroutine()
	{
		// Three or more bonus symbols send play to the Bonus scene. CanSpin stays false because
		// this scene is replaced.
		var bonus = Reel.BonusSymbols();
		if (bonus.Count >= 3)
		{
            SoundManager.PlaySFX(SoundManager.Load("Win"));
			foreach (var bonusIcon in bonus)
			{
				bonusIcon.Win();
			}
			yield return new WaitForSeconds(2.5f);
			// Stored for the Bonus scene; GetNumChances maps 3, 4 and 5-or-more symbols to 1, 2
			// and 3.
			PlayerPrefs.SetInt("NumChances", GetNumChances(bonus.Count));
			SceneManager.LoadScene("Bonus");
		}
        else
        {
            CanSpin = true;
            // Tops up credits before auto-spin retries, so auto-spin with zero credits is refilled
            // and the credits panel opens.
            CheckIfOutOfCredits();
            if (AutoSpinButton.IsOn)
            {
                OnSpinButtonClick();
            }
        }
	}

	private IEnumerator WinCoroutine(Dictionary<int, List<Symbol>> winLines)
	{
		foreach (var key in winLines.Keys)
		{
			var winCredits = GetWinCredits(winLines[key]);
			if (winCredits == 0)
			{
				continue;
			}
			Lines[key].gameObject.SetActive(true);
            SoundManager.PlaySFX(SoundManager.Load("Win"));
			foreach (var icon in winLines[key])
			{
				icon.Win();
			}
			// iTween calls OnUpdateWinText by name on every tween step, so renaming that method
			// silently stops the counter.
			iTween.ValueTo(gameObject, iTween.Hash("from", WinCredits, "to", WinCredits + winCredits, "time", 2, "onupdate", "OnUpdateWinText"));
			// The 2.5 s wait outlasts the 2 s tween, so each line's count finishes before the next
			// line starts from the new WinCredits.
			yield return new WaitForSeconds(2.5f);
			Lines[key].gameObject.SetActive(false);
			foreach (var icon in winLines[key])
			{
				icon.Idle();
			}
			yield return new WaitForSeconds(0.5f);
		}
		// For example, a five-run of icon type 11 at bet 10 pays 5000 × 10 = 50000, which reaches
		// this threshold.
		if (WinCredits >= 50000)
		{
			MegaWin.gameObject.SetActive(true);
            CoinsManager.Instance.ShowCoins();
            SoundManager.PlaySFX(SoundManager.Load("MegaWin"));
			yield return new WaitForSeconds(5f);
			MegaWin.gameObject.SetActive(false);
		    CoinsManager.Instance.HideCoins();
        }
		if (WinCredits > 0)
		{
			// The final total is saved at once, while the on-screen Credits value only reaches it
			// when the tween ends.
			PlayerPrefs.SetInt("Credits", Credits + WinCredits);
			iTween.ValueTo(gameObject, iTween.Hash("from", WinCredits, "to", 0, "time", 2, "onupdate", "OnUpdateWinText"));
			// Both tweens run together: the win label counts down while credits count up, and the
			// 3 s wait covers their 2 s length.
			iTween.ValueTo(gameObject, iTween.Hash("from", Credits, "to", Credits + WinCredits, "time", 2, "onupdate", "OnUpdateCreditsText"));
			yield return new WaitForSeconds(3f);
		}
		// Spinning re-enables only after the payout animation ends, and not before the bonus round.
		var bonus = Reel.BonusSymbols();
		if (bonus.Count >= 3)
		{
            SoundManager.PlaySFX(SoundManager.Load("Win"));
			foreach (var bonusIcon in bonus)
			{
				bonusIcon.Win();
			}
			yield return new WaitForSeconds(2.5f);
			PlayerPrefs.SetInt("NumChances", GetNumChances(bonus.Count));
			SceneManager.LoadScene("Bonus");
		}
		else
		{
			CanSpin = true;
			CheckIfOutOfCredits();
			if (AutoSpinButton.IsOn)
			{
				OnSpinButtonClick();
			}
		}
	}

	private int GetNumChances(int count)
	{
		if (count == 3)
		{
			return 1;
		}
		if (count == 4)
		{
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// Tops up 100 credits when credits reach zero or below.
	/// </summary>
	private void CheckIfOutOfCredits()
	{
		if (Credits > 0)
		{
			return;
		}
        GiveExtraCredits(100);
	}

	private void GiveExtraCredits(int credits)
	{
		// The setter updates the label, and the value is saved immediately so the bonus survives a
		// restart.
		Credits += credits;
		PlayerPrefs.SetInt("Credits", Credits);
		// While this panel is open OnSpinButtonClick refuses to spin, including auto-spin, until
		// it is closed.
		ExtraCreditsPanel.gameObject.SetActive(true);
	}

	private void OnUpdateWinText(float newValue)
	{
		int newInt = (int)Math.Round(newValue);
		// The sound plays only when the value rises by at least one, so the payout countdown of
		// WinCredits is silent.
		if (newInt - WinCredits >= 1)
		{
            SoundManager.PlaySFX(SoundManager.Load("Credits"));
		}
		WinCredits = newInt;
	}

	private void OnUpdateCreditsText(float newValue)
	{
		int newInt = (int)Math.Round(newValue);
		if (newInt - Credits >= 1)
		{
            SoundManager.PlaySFX(SoundManager.Load("Credits"));
		}
		Credits = newInt;
	}

	private int GetWinCredits(List<Symbol> winLine)
	{
		// The payout is looked up by the first symbol's type and the run length. For example, type
		// 7 with 4 symbols pays 75 × BetPerLine 2 × Multiplied 1 = 150.
		var win = WinTable[winLine[0].IconType][winLine.Count] * BetPerLine * Multiplied;
		// The multiplier resets after the first paying win it applies to, so later lines in the same
		// spin pay at x1.
		if (Multiplied > 1 && win > 0)
		{
			Multiplied = 1;
		}
		return win;
	}

	private List<Symbol> GetWinIconsInLine(List<Symbol> slotIcons)
	{
		var sameIcons = new List<Symbol>();
		// Tries runs starting at positions 0 through 3, extending each to the right until a symbol
		// breaks it. Types 3,5,5,5,1 give [3] at x=0, then [5,5,5] at x=1.
		for (var x = 0; x < 4; x++)
		{
			// A run of two or more from the previous start position ends the search. Otherwise the
			// last run tried is returned, and the caller filters it by count.
			if (sameIcons.Count >= 2)
			{
				break;
			}
			sameIcons.Clear();
			var firstIcon = slotIcons[x];
			sameIcons.Add(firstIcon);
			for (var y = x + 1; y < slotIcons.Count; y++)
			{
				// Type 13 extends a run of any type. For example, 4,4,13,7 yields the run
				// [4,4,13], which pays as three of type 4.
				if (slotIcons[y].IconType == 13 || slotIcons[y].IconType == firstIcon.IconType)
				{
					sameIcons.Add(slotIcons[y]);
				}
				else
				{
					break;
				}
			}
		}
		// Type-13 symbols do not count toward a type-12 run: 12,13,12 shrinks to [12,12], which
		// pays 0.
		if (sameIcons.Any(i => i.IconType == 12)
			&& sameIcons.Any(i => i.IconType == 13))
		{
			sameIcons.RemoveAll(i => i.IconType == 13);
		}
		return sameIcons;
	}

	public void OnLinesButtonClick()
	{
		if (!CanSpin)
		{
			return;
		}
		// The increment goes through the setter. Passing the array length wraps to index 0; with 5
		// entries, 4 becomes 5 and then 0.
		if (++LinesActive >= LinesNumber.Length)
		{
			LinesActive = 0;
		}
		UpdateLineNumbers();
		PlayerPrefs.SetInt("LinesActive", LinesActive);
		UpdateTotalBet();
	}

    private void UpdateLineNumbers()
    {
        for (var i = 0; i < LinesNumber.Length; i++)
        {
            // Entry 0 stays active while cycling through the others, and Active returns early when
            // already active. Resetting it first makes returning to index 0 replay its line
            // animation.
            if (LinesActive == 0 && i == 0)
            {
                LinesNumber[i].Inactive();
            }
            if (i <= LinesActive)
            {
                LinesNumber[i].Active();
            }
            else
            {
                LinesNumber[i].Inactive();
            }
        }
    }

	public void OnSpinButtonClick()
	{
		// An open help or credits panel blocks spinning, which also stops auto-spin.
		if (HelpPanel.activeInHierarchy
			|| ExtraCreditsPanel.gameObject.activeInHierarchy)
		{
			return;
		}
		if (!CanSpin)
		{
			return;
		}
		// Free games are used before credits and charge nothing.
		if (FreeGames > 0)
		{
			FreeGames--;
			if (FreeGames < 0)
			{
				FreeGames = 0;
			}
			Spin();
		}
		else if (Credits >= TotalBet)
		{
			// With too few credits for TotalBet nothing happens here, but CheckIfOutOfCredits only
			// refills at zero or below.
			Credits -= TotalBet;
			PlayerPrefs.SetInt("Credits", Credits);
			Spin();
		}
	}

	private void Spin()
	{
		_ads++;
		// Every fifth spin shows a video ad if one is loaded, otherwise an interstitial, and
		// resets the counter.
		if (_ads % 5 == 0)
		{
			_ads = 0;
		    if (AdsManager.IsVideoAdAvailable)
		    {
		        AdsManager.ShowVideo();
		    }
		    else
		    {
                AdsManager.ShowInterstitial();
            }
        }
		PlayerPrefs.SetInt("Ads", _ads);
		// Must be set before StartSpin so the reel's stop event is scored, and CanSpin locks the
		// bet, lines and spin controls until a coroutine releases them.
		IsStarted = true;
		CanSpin = false;
		Reel.StartSpin();
	}
}
