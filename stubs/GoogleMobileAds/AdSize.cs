// Stand-in for the ads plugin's AdSize: ads are not rebuilt, and nothing in the game calls them.
namespace GoogleMobileAds.Api
{
    public class AdSize
    {
    }
}
