/*
 * Keeps the loaded categories, with their brands, in one shared Store instance, and caches partner
 * query results per category and brand list in a static dictionary. LoadCategoriesAsync must run
 * before Category lookups work. Partner lookups return the cached list when one exists; otherwise
 * they run PartnerQuery and cache the result, so later calls get the same list object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using norsaFen.Shared.Runtime;
using SQLite;

namespace norsaFen.Shared.Data
{
	public class Brand
	{
		public int Id { get; set; }

		public string Name { get; set; }
	}

	/// <summary>
	/// Stores partner categories and partners.
	/// </summary>
	public class Store
	{
		/// <summary>
		/// Keyed by category id and the brands joined with ';', so the same brands in another order
		/// form a different key.
		/// </summary>
		private static readonly Dictionary<Tuple<int, string>, List<Partner>> _cache =
			new Dictionary<Tuple<int, string>, List<Partner>>();

		private static Store instance = new Store();

		public static Store Instance => instance;

		public IEnumerable<Category> Categories { get; private set; }

		/// <summary>
		/// Loads all merchant categories from database.
		/// </summary>
		public async Task LoadCategoriesAsync()
		{

			await Database.MainDb.RunAsync(async db =>
			{
				var categories = await db.Table<Category>().ToListAsync().ConfigureAwait(false);
				Categories = categories;
			}).ConfigureAwait(false);

			foreach (var c in Categories)
			{
				List<Brand> categoryBrands = null;
				c.Brands.Clear();
				await Database.MainDb.RunAsync(async db =>
				{
					var brands = await db
						.QueryAsync<Brand>($"select distinct Id, Name from Brands where CategoryId = {c.Id} order by name").ConfigureAwait(false);
					categoryBrands = brands;
				}).ConfigureAwait(false);

				// Each category's brands come from a separate query, distinct and sorted by name,
				// and replace the list cleared above.
				c.Brands = categoryBrands;
			}
		}

		public static List<Partner> Get(Tuple<int, string> key)
		{
			return _cache.ContainsKey(key) ? _cache[key] : null;
		}
		/// <summary>
		/// Replaces any existing entry for the key.
		/// </summary>
		public static void Add(Tuple<int, string> key, List<Partner> partners)
		{
			if (_cache.ContainsKey(key))
			{
				_cache.Remove(key);
			}
			_cache.Add(key, partners);
		}

		public async Task<List<Partner>> LoadAllPartnersForCategoryAndBrandAsync(int categoryId, List<string> brands)
		{
			var cacheKey = new Tuple<int, string>(categoryId, string.Join(";", brands));

			List<Partner> partners = Get(cacheKey);

			if (partners != null)
			{
				return partners;
			}

			var query = new PartnerQuery(Database.MainDb) { CategoryId = categoryId, BrandId = brands };
			partners = await query.GetPartnersAsync().ConfigureAwait(false);

			Add(cacheKey, partners);

			return partners;
		}
	}
}
