/*
 * Turns a map zoom level into a span in projected units that halves at each whole zoom step, and
 * has a point build Bounds from that span.
 */
using System;
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering
{
    public class Zoom
    {
        public static double MAX_DISTANCE_AT_ZOOM = 50;
        private readonly double zoomSpecificSpan;
        private readonly int discreteZoom;

        public Zoom(double zoom)
        {
            discreteZoom = (int) zoom;
            // Fractional zoom is truncated first. At zoom 10 the span is 50 / 1024 / 256 ≈
            // 0.00019.
            zoomSpecificSpan = MAX_DISTANCE_AT_ZOOM / Math.Pow(2, discreteZoom) / 256;
        }

        public int Factor => discreteZoom;

        public Bounds CreateBounds(Point point)
        {
            return point.CreateBounds(zoomSpecificSpan);
        }
    }
}
