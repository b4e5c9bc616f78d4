/*
 * Stores items by their projected point in a quadtree and returns those that fall inside a query
 * rectangle. Add walks down from the root, choosing a child by comparing the point with each
 * node's midpoints, until it reaches a leaf, which keeps the item. A leaf splits once it reaches
 * its item limit, but the items it already holds stay on it. Search therefore checks items on
 * every node whose bounds meet the query, inner nodes included, and skips whole subtrees that miss
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering
{
    public class QuadTree<T> where T : IQuadTreeItem
    {
        private readonly QuadTreeNode<T> rootNode;

        /// <summary>
        /// The default root spans 0 to 1 on both axes, the range SphericalMercatorProjection maps
        /// longitudes into.
        /// </summary>
        public QuadTree() : this(new Bounds(0, 0, 1, 1))
        {
        }

        public QuadTree(Bounds bounds)
        {
            rootNode = new QuadTreeNode<T>(bounds);
        }

        public void Add(T item)
        {
            Add(item, rootNode);
        }

        /// <summary>
        /// Descent only compares against midpoints, so a point outside the root bounds still lands
        /// in the nearest edge child.
        /// </summary>
        private void Add(T item, QuadTreeNode<T> node)
        {
            if (!node.IsLeaf())
            {
                // Children are chosen by comparing against the node's midpoints; Y grows
                // southward, so a point with a Y smaller than MidY lies in a northern child.
                if (item.Point.Y < node.Bounds.MidY)
                {
                    if (item.Point.X < node.Bounds.MidX)
                    {
                        Add(item, node.NorthWest);
                    }
                    else
                    {
                        Add(item, node.NorthEast);
                    }
                }
                else
                {
                    if (item.Point.X < node.Bounds.MidX)
                    {
                        Add(item, node.SouthWest);
                    }
                    else
                    {
                        Add(item, node.SouthEast);
                    }
                }
                return;
            }
            node.Add(item);
        }

        public IEnumerable<T> Search(Bounds searchBounds)
        {
            var results = new List<T>();
            Search(searchBounds, rootNode, results);

            return results;
        }

        private void Search(Bounds searchBounds, QuadTreeNode<T> node, List<T> searchResults)
        {
            if (!node.Bounds.Intersects(searchBounds))
            {
                return;
            }

            // Each item sits on exactly one node, so it is tested once, whether that node is a
            // leaf or was split after the item arrived.
            IEnumerable<T> items = node.Items.Where(i => searchBounds.Contains(i.Point));
            searchResults.AddRange(items);
            if (node.IsLeaf())
            {
                return;
            }

            Search(searchBounds, node.SouthWest, searchResults);
            Search(searchBounds, node.SouthEast, searchResults);
            Search(searchBounds, node.NorthWest, searchResults);
            Search(searchBounds, node.NorthEast, searchResults);
        }
    }
}
