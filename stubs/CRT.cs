// Stand-in for BrewedInk's CRT post-effect renderer: it only holds the effect's settings as plain values
// and draws nothing.
namespace BrewedInk.CRT
{
    public class CRTCameraBehaviour : UnityEngine.MonoBehaviour
    {
        public CRTData data = new CRTData();
    }

    public class CRTData
    {
        public ColorScans colorScans = new ColorScans();
        public MaxColorChannels maxColorChannels = new MaxColorChannels();
        public float vignette;
    }

    public class ColorScans
    {
        public float greenChannelMultiplier = 1, redBlueChannelMultiplier = 1;
    }

    public class MaxColorChannels
    {
        public int red = 255, green = 255;
    }
}
