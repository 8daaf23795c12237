// Stand-in for the ad plug-in's Admob class: serves no ad and raises no callback; keeps whether a banner shows.
namespace admob
{
    public class Admob
    {
        static Admob instance;

        public bool bannerShown;

        public static Admob Instance()
        {
            if (instance == null)
                instance = new Admob();
            return instance;
        }

        public void initAdmob(string bannerId, string interstitialId)
        {
        }

        public void showBannerRelative(AdSize size, int position, int marginY)
        {
            bannerShown = true;
        }

        public void removeBanner()
        {
            bannerShown = false;
        }

        public void loadInterstitial()
        {
        }

        public void showInterstitial()
        {
        }
    }

    public class AdSize
    {
        public static AdSize Banner = new AdSize();
    }

    public class AdPosition
    {
        public const int BOTTOM_RIGHT = 0;
    }
}
