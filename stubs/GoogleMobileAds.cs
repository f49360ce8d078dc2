// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad network that cannot be had here: a
// request fills, and Show prints that an ad showed and raises OnAdClosed, as a viewer closing it
// would.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            public Builder AddTestDevice(string _strDevice)     { return this; }
            public AdRequest Build()                            { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        private readonly string m_strUnitId;
        private bool m_bLoaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string _strUnitId)                { m_strUnitId = _strUnitId; }

        public void LoadAd(AdRequest _request)                  { m_bLoaded = true; }
        public bool IsLoaded()                                  { return m_bLoaded; }

        public void Show()
        {
            m_bLoaded = false;
            Console.WriteLine("ad: an interstitial ad shows (" + m_strUnitId + ")");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
