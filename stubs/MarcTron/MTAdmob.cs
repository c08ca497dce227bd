// Stand-in for the ad SDK: no ad network here. A load succeeds a moment later on the main
// thread, a shown ad is printed, and a shown rewarded video pays its reward.
using System;
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public class CustomEventArgs : EventArgs
    {
        public class MTEventArgs : EventArgs
        {
        }
    }

    public class CrossMTAdmob
    {
        public static CrossMTAdmob Current { get; } = new CrossMTAdmob();

        private bool interstitialLoaded, rewardedLoaded;

        public bool UserPersonalizedAds { get; set; }

        public event EventHandler OnInterstitialLoaded;
        public event EventHandler OnRewardedVideoAdLoaded;
        public event EventHandler<CustomEventArgs.MTEventArgs> OnRewardedVideoAdFailedToLoad;
        public event EventHandler<CustomEventArgs.MTEventArgs> OnRewarded;
        public event EventHandler OnRewardedVideoAdLeftApplication;

        /// <summary>
        /// The ad unit is ignored and every load succeeds, so the failed-to-load events are never
        /// raised, unlike the real plugin, which loads from AdMob and can fail.
        /// </summary>
        public void LoadInterstitial(string adUnit)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                interstitialLoaded = true;
                OnInterstitialLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void ShowInterstitial()
        {
            if (!interstitialLoaded)
                return;
            interstitialLoaded = false;
            Console.WriteLine("[ad] interstitial shown");
        }

        public void LoadRewardedVideo(string adUnit)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                rewardedLoaded = true;
                OnRewardedVideoAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void ShowRewardedVideo()
        {
            if (!rewardedLoaded)
                return;
            rewardedLoaded = false;
            Console.WriteLine("[ad] rewarded video shown");
            OnRewarded?.Invoke(this, new CustomEventArgs.MTEventArgs());
        }
    }
}

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        public event EventHandler AdsLoaded;
        public event EventHandler<CustomEventArgs.MTEventArgs> AdsFailedToLoad;

        // A banner loads once it is on a page.
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                Device.BeginInvokeOnMainThread(() => AdsLoaded?.Invoke(this, EventArgs.Empty));
        }
    }
}
