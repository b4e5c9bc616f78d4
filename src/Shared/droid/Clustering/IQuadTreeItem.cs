/*
 * Contract for items that expose a Point, read-only through the interface.
 */
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering{
    public interface IQuadTreeItem{
        Point Point { get; }
    }
}
