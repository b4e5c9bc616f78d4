using System.Collections.Generic;
using System.Linq;
using norsaFen.Shared.Geometry;

namespace norsaFen.Shared.droid.Clustering
{
	/// <summary>
	/// Puts a cluster item into a quad tree at its projected point.
	/// </summary>
	public class QuadTreeItemAdapter<T> : IQuadTreeItem where T : IClusterItem
	{
		public QuadTreeItemAdapter(T item)
		{
			Item = item;
			Point = SphericalMercatorProjection.ToPoint(item.Location);
		}

		public T Item { get; }
		public Point Point { get; }
	}

	/// <summary>
	/// Items grouped around the item that started the cluster; Location is that item's location.
	/// </summary>
	public class Cluster<T> where T : IClusterItem
	{
		public Cluster(GeoLocation location)
		{
			Location = location;
			Items = new List<T>();
		}

		public GeoLocation Location { get; }
		public List<T> Items { get; }
	}

	/// <summary>
	/// Groups the items of a search tree for one zoom level.
	/// </summary>
	public class ClusterManager<T> where T : IClusterItem
	{
		private readonly QuadTree<QuadTreeItemAdapter<T>> searchTree;

		public ClusterManager(QuadTree<QuadTreeItemAdapter<T>> searchTree)
		{
			this.searchTree = searchTree;
		}

		/// <summary>
		/// Each item in the visible bounds not yet clustered starts a cluster that takes every unclustered
		/// item within the zoom's span around it, so every visible item lands in exactly one cluster.
		/// </summary>
		public List<Cluster<T>> GetCluster(Zoom zoom, Bounds visibleBounds)
		{
			var clusters = new List<Cluster<T>>();
			var clustered = new HashSet<QuadTreeItemAdapter<T>>();
			foreach (var seed in searchTree.Search(visibleBounds))
			{
				if (clustered.Contains(seed))
					continue;
				var cluster = new Cluster<T>(seed.Item.Location);
				foreach (var item in searchTree.Search(zoom.CreateBounds(seed.Point)).Where(i => !clustered.Contains(i)))
				{
					clustered.Add(item);
					cluster.Items.Add(item.Item);
				}
				clusters.Add(cluster);
			}
			return clusters;
		}
	}
}
