using norsaFen.Shared.Data;
using norsaFen.Shared.droid.Clustering;
using norsaFen.Shared.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace norsaFen.Shared
{
    /// <summary>
    /// Holds partner stations for one category and brand filter in a quad tree, rebuilt from the
    /// main database when the filter changes or a refresh runs.
    /// </summary>
    public class PartnerCache
    {
        private int categoryId;
        private List<string> brandId;
        private QuadTree<QuadTreeItemAdapter<Partner>> searchTree;
        private Task refreshTask;

        public static PartnerCache Instance { get; private set; }

        static PartnerCache()
        {
            Instance = new PartnerCache();
        }

        public PartnerCache()
        {
            // Petrol stations are the default category until a caller sets another.
            this.categoryId = (int)PartnerCategoryType.petrolstation;
        }

        public int CategoryId
        {
            get => categoryId;
            set
            {
                if (categoryId != value)
                {
                    categoryId = value;
                    // Dropping the tree means the next refresh builds it again for the new
                    // category.
                    searchTree = null;
                }
            }
        }

        public List<string> BrandId
        {
            get => this.brandId;
            set
            {
                // This compares list references, so changing the contents of the same list does
                // not reset the tree.
                if (this.brandId != value)
                {
                    this.brandId = value;
                    searchTree = null;
                }
            }
        }

        public Task RefreshAsync()
        {
            if (refreshTask != null)
            {
                // A refresh already running is awaited first, then a fresh one starts with the
                // filter as it is now. The task is taken now: another waiter may clear the field.
                var previous = refreshTask;
                return Task.Run(async () =>
                {
                    // need to wait for previous refresh first
                    await previous;
                    refreshTask = null;
                    await RefreshAsync();
                });
            }

            refreshTask = Task.Run(async () =>
            {
                var query = new PartnerQuery(Database.MainDb)
                {
                    CategoryId = this.categoryId,
                    BrandId = this.brandId
                };

                var partners = await query.GetPartnersAsync().ConfigureAwait(false);

                // partners are changed - new search tree, handed out only when it is full
                var tree = new QuadTree<QuadTreeItemAdapter<Partner>>();
                partners.ForEach(p =>
                {
                    // Null partners are skipped so the adapter is never built around null.
                    if (p != null)
                    {
                        tree.Add(new QuadTreeItemAdapter<Partner>(p));
                    }
                });
                searchTree = tree;
            });

            return refreshTask;
        }

        public async Task<QuadTree<QuadTreeItemAdapter<Partner>>> GetSearchTreeAsync()
        {
            if (refreshTask == null || searchTree == null)
            {
                // The first search, and the first after a filter change, starts a refresh; later
                // searches only await the last refresh task.
                await RefreshAsync();
            }
            else
            {
                await refreshTask;
            }
            return searchTree;
        }

        public async Task<IEnumerable<Partner>> SearchAsync(GeoBounds geoBounds)
        {
            var searchTree = await GetSearchTreeAsync();

            var searchBounds = geoBounds.ToBounds();
            var items = searchTree.Search(searchBounds);

            return items.Select(a => a.Item);
        }

        public async Task<IEnumerable<Partner>> SearchAsync()
        {
            var searchTree = await GetSearchTreeAsync();

            // Bounds.Max is passed as the area, so this returns every cached partner.
            var items = searchTree.Search(Bounds.Max);

            return items.Select(a => a.Item);
        }
    }
}
