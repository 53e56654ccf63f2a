// Stand-in for Unity's Screen and Resolution: a 1080 x 1920 phone screen (again after Engine.Reset);
// the game may change it with SetResolution.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        internal static int w = 1080, h = 1920;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution
        {
            get { return new Resolution { width = w, height = h, refreshRate = 60 }; }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width; h = height; fullScreen = fullscreen;
        }
    }
}
