/*
 * Contract for items that expose a GeoLocation, read-only through the interface.
 */
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering{
    public interface IClusterItem{
        GeoLocation Location { get; }
    }
}
