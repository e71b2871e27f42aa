// Stand-in for the Heyzap ads SDK: ads are not rebuilt. Fetch makes one ad ready, Show spends it
// and tells the listener what a shown ad would; each ad shown prints one "[ads] ..." line.
using System;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void Start(string publisherId, int options)
		{
			// The options are ignored and no network is contacted, where the real SDK starts its
			// ad networks.
			Console.WriteLine("[ads] started for " + publisherId);
		}

		public static void ShowMediationTestSuite()
		{
			Console.WriteLine("[ads] mediation test suite");
		}

		/// <summary>
		/// No ad stays open here, so the key is never taken.
		/// </summary>
		public static bool OnBackPressed()
		{
			Console.WriteLine("[ads] back key: no ad open");
			return false;
		}
	}

	public static class HZInterstitialAd
	{
		public static void Show()
		{
			Console.WriteLine("[ads] interstitial");
		}
	}

	internal class Ad
	{
		private readonly string _kind;
		private bool _ready;
		public Action<string, string> Listener;

		public Ad(string kind)
		{
			_kind = kind;
		}

		public void Fetch()
		{
			// The ad is ready at once, whereas the real SDK fetches in the background and reports
			// back later.
			_ready = true;
		}

		public bool IsAvailable()
		{
			return _ready;
		}

		public void Show(params string[] results)
		{
			if (!_ready)
			{
				Tell("failed");
				return;
			}
			_ready = false;
			Console.WriteLine("[ads] " + _kind);
			Tell("show");
			foreach (var result in results)
			{
				Tell(result);
			}
			Tell("hide");
		}

		private void Tell(string state)
		{
			if (Listener != null)
			{
				Listener(state, string.Empty);
			}
		}
	}

	public static class HZVideoAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		private static readonly Ad Ad = new Ad("video");

		public static void Fetch() { Ad.Fetch(); }
		public static bool IsAvailable() { return Ad.IsAvailable(); }
		public static void Show() { Ad.Show(); }
		public static void SetDisplayListener(AdDisplayListener listener) { Ad.Listener = listener.Invoke; }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);
		private static readonly Ad Ad = new Ad("rewarded video");

		public static void Fetch() { Ad.Fetch(); }
		public static bool IsAvailable() { return Ad.IsAvailable(); }
		public static void Show() { Ad.Show("incentivized_result_complete"); }
		public static void SetDisplayListener(AdDisplayListener listener) { Ad.Listener = listener.Invoke; }
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";
		public string Position;
	}

	public static class HZBannerAd
	{
		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			Console.WriteLine("[ads] banner at the " + options.Position);
		}
	}
}
