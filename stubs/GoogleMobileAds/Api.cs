// Stand-in for Google Mobile Ads (AdMob plugin, third-party, not rebuilt): a banner that shows nothing.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public AdSize(int width, int height) { }
	}

	public enum AdPosition { Top, Bottom }

	public class AdRequest
	{
		AdRequest() { }
		public class Builder { public AdRequest Build() => new AdRequest(); }
	}

	public class BannerView
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd(AdRequest request) { }
		public void Destroy() { }
	}
}
