/*
 * Runs partner data from the bundled database through each layer: Store categories, PartnerQuery
 * with brand and profile restrictions, PartnerCache searches by bounds, and ClusterManager
 * grouping. The geometry helpers these layers rely on are checked as well. Each async test starts
 * from AppFixture; the tyre restriction comes from the logged-in profile held by Session.Current.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using norsaFen.Shared;
using norsaFen.Shared.Data;
using norsaFen.Shared.droid.Clustering;
using norsaFen.Shared.Geometry;
using norsaFen.Shared.Runtime;
using Xunit;

namespace norsaFen.Tests
{
	/// <summary>
	/// Partner data from the bundled database: query, store, cache and clustering.
	/// </summary>
	public class PartnerTests
	{
		/// <summary>
		/// The visible area used below, holding 13 of the 15 filling stations and 13 workshops.
		/// </summary>
		static readonly GeoBounds Hamburg = new GeoBounds(new GeoLocation(53.45, 9.85), new GeoLocation(53.65, 10.20));

		[Fact]
		public async Task Store_LoadsCategoriesWithTheirBrands()
		{
			await AppFixture.ResetAsync();
			var workshop = Category.GetById(Category.IdWorkshop);
			Assert.Equal("Werkstatt", workshop.NameDe);
			// Five categories are loaded, each with its brands.
			Assert.Equal(5, Store.Instance.Categories.Count());
			Assert.Contains("VW", workshop.Brands.Select(b => b.Name));
		}

		[Fact]
		public async Task PartnerQuery_FiltersByCategoryAndBrandAndShiftsSharedPositions()
		{
			await AppFixture.ResetAsync();
			// An empty BrandId list means no brand filter, so all 15 workshops are returned.
			var all = await new PartnerQuery(Database.MainDb) { CategoryId = Category.IdWorkshop, BrandId = new List<string>() }.GetPartnersAsync();
			// The brand id is given in lower case, while each partner's Brands shows the display
			// form.
			var vw = await Store.Instance.LoadAllPartnersForCategoryAndBrandAsync(Category.IdWorkshop, new List<string> { "vw" });

			Assert.Equal(15, all.Count);
			Assert.Equal(5, vw.Count);
			Assert.All(vw, p => Assert.Equal("VW", p.Brands));
			// A repeated call returns the same list instance, so Store caches per category and
			// brand.
			Assert.Same(vw, await Store.Instance.LoadAllPartnersForCategoryAndBrandAsync(Category.IdWorkshop, new List<string> { "vw" }));

			// Partners 31 and 32 share one position in the data; the first moves one step north-west.
			var first = all.Single(p => p.Id == 31);
			var second = all.Single(p => p.Id == 32);
			// The shift is 0.0001 degrees north and 0.0001 west, compared to six decimal places.
			Assert.Equal(53.6091 + 0.0001, first.Latitude, 6);
			Assert.Equal(9.9582 - 0.0001, first.Longitude, 6);
			Assert.Equal(53.6091, second.Latitude, 6);
		}

		[Fact]
		public async Task PartnerQuery_KeepsToTheProfilesBrandRestriction()
		{
			await AppFixture.LoginAsync();
			// BrandId is empty, yet the logged-in profile's tyre restriction still limits the
			// result.
			var query = new PartnerQuery(Database.MainDb) { CategoryId = Category.IdTires, BrandId = new List<string>() };
			var tires = await query.GetPartnersAsync();

			Assert.NotEmpty(tires);
			Assert.All(tires, p => Assert.Equal("Continental", p.Brands));

			// Two restricted brands: the partners of either.
			Session.Current.RestrictCategoryBrands[Category.IdTires].Add("Michelin");
			Assert.Equal(new long[] { 9, 10, 11, 12 }, (await query.GetPartnersAsync()).Select(p => p.Id).OrderBy(i => i));

			// A profile without restrictions: every partner of the category.
			await AppFixture.LoginAsync("kfahrer", "geheim2");
			// All seven tyre partners are returned.
			Assert.Equal(7, (await query.GetPartnersAsync()).Count);
		}

		[Fact]
		public async Task PartnerCache_FindsTheCategorysPartnersInTheBounds()
		{
			await AppFixture.ResetAsync();
			var cache = new PartnerCache { CategoryId = Category.IdFillingStation, BrandId = new List<string>() };
			var inHamburg = (await cache.SearchAsync(Hamburg)).ToList();
			var everywhere = (await cache.SearchAsync()).ToList();

			Assert.Equal(13, inHamburg.Count);
			// With bounds the search keeps the 13 in Hamburg; without bounds it returns all 15.
			Assert.Equal(15, everywhere.Count);
			Assert.All(inHamburg, p => Assert.InRange(p.Latitude, 53.45, 53.65));

			// Changing BrandId on the same cache changes the next search.
			cache.BrandId = new List<string> { "Aral" };
			Assert.All(await cache.SearchAsync(), p => Assert.Equal("Aral", p.Brands));
		}

		[Fact]
		public async Task ClusterManager_GroupsNearPartnersAndSplitsThemWhenZoomingIn()
		{
			await AppFixture.ResetAsync();
			var cache = new PartnerCache { CategoryId = Category.IdWorkshop, BrandId = new List<string>() };
			var manager = new ClusterManager<Partner>(await cache.GetSearchTreeAsync());
			var visible = Hamburg.ToBounds();

			// Zoom 8 groups more coarsely than zoom 14 over the same view, so it gives fewer
			// clusters.
			var far = manager.GetCluster(new Zoom(8), visible);
			var near = manager.GetCluster(new Zoom(14), visible);

			// Every partner in view lands in exactly one cluster.
			Assert.Equal(13, far.Sum(c => c.Items.Count));
			Assert.Equal(13, near.SelectMany(c => c.Items).Distinct().Count());
			Assert.True(far.Count < near.Count);
			// The two partners at one address still share a cluster at zoom 14; the others stand alone.
			Assert.Equal(new long[] { 31, 32 }, near.Single(c => c.Items.Count > 1).Items.Select(p => p.Id).OrderBy(i => i));
		}

		[Fact]
		public void Geometry_DistancesAndBoundsAsTheListSearchUsesThem()
		{
			var hamburg = GeoLocation.RalnedorHamburg;
			// 'K' asks DistanceTo for kilometres; Hamburg to Berlin falls between 250 and 260.
			Assert.InRange(hamburg.DistanceTo(new GeoLocation(52.52, 13.405), 'K'), 250, 260);
			// 80 km is about 0.72 degrees of latitude; at 53.55 degrees north, where meridians lie
			// closer together, the same distance spans more degrees of longitude.
			Assert.InRange(80.0.ToLatitudeDegrees(), 0.71, 0.72);
			Assert.True(80.0.ToLongitudeDegrees(53.55) > 80.0.ToLatitudeDegrees());

			// GetGeoBounds takes the minima as southwest and the maxima as northeast, and returns
			// null for an empty array.
			var bounds = new[] { new GeoLocation(53.6, 10.1), new GeoLocation(53.5, 9.9) }.GetGeoBounds();
			Assert.Equal(new GeoLocation(53.5, 9.9), bounds.Southwest);
			Assert.Equal(new GeoLocation(53.6, 10.1), bounds.Northeast);
			Assert.Null(new GeoLocation[0].GetGeoBounds());
		}
	}
}
