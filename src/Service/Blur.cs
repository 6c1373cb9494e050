using System.Windows;
using System.Windows.Media.Effects;

namespace Fiber.Service
{
    /// <summary>Blurs a window while a dialog over it is open.</summary>
    public static class Blur
    {
        public static void BlurEnable(Window window)
        {
            window.Effect = new BlurEffect { Radius = 4 };
        }

        public static void BlurDisable(Window window)
        {
            window.Effect = null;
        }
    }
}
