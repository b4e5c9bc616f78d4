/*
 * Represents one quadtree cell: its bounds, the items placed on it, and four children that split
 * it at its midpoints. A node counts as a leaf while SouthWest is null. Subdivide creates all four
 * children together, so that one check covers them.
 */
using System.Collections.Generic;
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering
{
    public class QuadTreeNode<T> where T : IQuadTreeItem
    {
        public const int MaxItemsPerNode = 8;
        public Bounds Bounds { get; }
        public List<T> Items { get; }
        public QuadTreeNode<T> SouthWest { get; private set; }
        public QuadTreeNode<T> SouthEast { get; private set; }
        public QuadTreeNode<T> NorthWest { get; private set; }
        public QuadTreeNode<T> NorthEast { get; private set; }

        public QuadTreeNode(Bounds bounds)
        {
            Bounds = bounds;
            SouthWest = null;
            SouthEast = null;
            NorthWest = null;
            NorthEast = null;
            // The capacity matches the split threshold, because a leaf stops receiving items once
            // it reaches that count.
            Items = new List<T>(MaxItemsPerNode);
        }

        public bool IsLeaf()
        {
            return (SouthWest == null);
        }

        public void Subdivide()
        {
            // Each child covers one quarter split at MidX and MidY. Projected X grows eastward and
            // Y southward, so the one holding the min corner of both axes is NorthWest.
            SouthWest = new QuadTreeNode<T>(new Bounds(Bounds.MinX, Bounds.MidY, Bounds.MidX, Bounds.MaxY));
            SouthEast = new QuadTreeNode<T>(new Bounds(Bounds.MidX, Bounds.MidY, Bounds.MaxX, Bounds.MaxY));
            NorthWest = new QuadTreeNode<T>(new Bounds(Bounds.MinX, Bounds.MinY, Bounds.MidX, Bounds.MidY));
            NorthEast = new QuadTreeNode<T>(new Bounds(Bounds.MidX, Bounds.MinY, Bounds.MaxX, Bounds.MidY));
        }

        public void Add(T item)
        {
            Items.Add(item);
            // With a limit of 8, the eighth item added to a leaf splits it. QuadTree only adds to
            // leaves, so through it this runs at most once per node.
            if (Items.Count >= MaxItemsPerNode)
            {
                Subdivide();
            }
        }
    }
}
