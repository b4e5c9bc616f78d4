/*
 * Maps rows of the Categories table to objects with two names and a brand list, and defines fixed
 * ids and English names for known categories. Lookups by id or English name search the categories
 * loaded by Store and throw unless exactly one matches.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace norsaFen.Shared.Data
{
	/// <summary>
	/// Represents a merchant category.
	/// </summary>
	[Table("Categories")]
	public class Category
	{
		public const int IdGlasRepair = 1;
		public const int IdRentalCar = 2;
		public const int IdTires = 3;
		public const int IdFillingStation = 4;
		public const int IdWorkshop = 5;

		public const string Workshop = "Workshop";
		public const string FillingStation = "Filling station";
		public const string RentalCar = "Rental car";
		public const string Tires = "Tires";
		public const string GlasRepair = "Glass repair";

		[PrimaryKey]
		public int Id { get; set; }

		public string NameDe { get; set; }

		public string NameEn { get; set; }

		public List<Brand> Brands { get; set; }

		public Category()
		{
			Brands = new List<Brand>();
		}

		/// <summary>
		/// The category ids that are available for service related partners.
		/// </summary>
		public static IEnumerable<int> ServiceCategoryIds
		{
			// Yields ids 5, 3 and 1 in that order on each enumeration.
			get
			{
				yield return IdWorkshop;
				yield return IdTires;
				yield return IdGlasRepair;
			}
		}

		/// <summary>
		/// Throws while Store.Instance.Categories is still null, that is, before
		/// LoadCategoriesAsync has run.
		/// </summary>
		public static int GetIdByNameEn(string name) => Store.Instance.Categories.Single(x => x.NameEn == name).Id;

		public static Category GetById(int id) => Store.Instance.Categories.Single(x => x.Id == id);
	}
}
