/*
 * Holds a latitude and longitude pair whose fields are set once in the constructor.
 */
namespace norsaFen.Shared.Geometry
{
    public class LatLng
    {
        public readonly double Latitude;
        public readonly double Longitude;

        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
