// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): this event type was kept with the project; the rest is in MobileAds.cs.
/*
 * Event data carrying the text describing why an ad failed to load.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
