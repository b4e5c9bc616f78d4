/*
 * Contract for any object that can report its map position as a LatLng.
 */
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.Geometry
{
    public interface ClusterItem
    {
        LatLng GetPosition();
    }
}
