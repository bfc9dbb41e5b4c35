// Stand-in for the ad SDK: it only keeps whether the banner shows, for the host to print. Nothing
// leaves the machine.
namespace GMUnified
{
    public class GMHZ_Show
    {
        public static GMHZ_Show Instance { get; } = new GMHZ_Show();

        public bool isBannerShown { get; private set; }

        public void ShowBanner(bool isTop) => isBannerShown = true;

        public void HideBanner() => isBannerShown = false;
    }
}
