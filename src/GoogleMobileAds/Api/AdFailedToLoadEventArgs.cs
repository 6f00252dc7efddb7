using System;

namespace GoogleMobileAds.Api
{
    // A ad failed to load event.
    public class AdFailedToLoadEventArgs : EventArgs
    {
        // Gets or sets the message describing the problem.
        public string Message { get; set; }
    }
}
