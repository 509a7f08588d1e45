/*
 * Supplies the splash image as a bitmap built on each request.
 */
namespace Scanalyzer.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// Each read returns a new 1-by-1 bitmap that the caller owns.
        /// </summary>
        internal static System.Drawing.Bitmap ScanalyzerSplashTunnel { get { return new System.Drawing.Bitmap(1, 1); } }
    }
}
