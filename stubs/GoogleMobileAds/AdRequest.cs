// Stand-in for the ads plugin's AdRequest: ads are not rebuilt, and nothing in the game calls them.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }
}
