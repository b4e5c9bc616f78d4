/*
 * Holds a capacity constant and a plain four-value coordinate box whose bounds nothing validates.
 */
namespace QuameDex
{
    public static class Constants
    {
        public const int KNodeCapacity = 8;
    }

    public struct BoundingBox
    {
        public double x0;
        public double y0;
        public double xf;
        public double yf;
    }
}
