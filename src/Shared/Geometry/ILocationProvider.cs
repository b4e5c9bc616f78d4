/*
 * Four compass directions, plus a contract that returns a GeoLocation from GetCurrentLocation.
 */
namespace norsaFen.Shared.Geometry
{
    public enum GeoDirection
    {
        South,
        West,
        North,
        East
    }

    public interface ILocationProvider
    {
        GeoLocation GetCurrentLocation();
    }
}
