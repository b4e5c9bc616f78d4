using System.Collections.Generic;
using norsaFen.Shared.droid.Clustering;
using norsaFen.Shared.Geometry;
using SQLite;

namespace norsaFen.Shared.Data
{
	/// <summary>
	/// Values equal the Category.Id* constants.
	/// </summary>
	public enum PartnerCategoryType
	{
		glassrepair = Category.IdGlasRepair,
		rentalcar = Category.IdRentalCar,
		tires = Category.IdTires,
		petrolstation = Category.IdFillingStation,
		workshop = Category.IdWorkshop
	}

	/// <summary>
	/// One row of the partner query; Brands holds the partner's brand names joined by commas.
	/// </summary>
	public class Partner : IClusterItem
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string Street { get; set; }
		public string ZipCode { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
		public string Phone { get; set; }
		public string Email { get; set; }
		public string Fax { get; set; }
		public string Web { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string FormattedAddress { get; set; }
		public bool ReplacementCar { get; set; }

		/// <summary>
		/// Pick-up and return radius in km; 0 when the partner offers none.
		/// </summary>
		public int PickupReturnRadius { get; set; }
		public bool FreeCarWash { get; set; }
		public bool FreeUvv { get; set; }
		public string Brands { get; set; }

		[Ignore]
		public GeoLocation Location => new GeoLocation(Latitude, Longitude);

		/// <summary>
		/// The same partner whichever query read it: the map finds a partner picked in the list by it.
		/// </summary>
		public override bool Equals(object obj) => obj is Partner p && p.Id == Id;

		public override int GetHashCode() => Id.GetHashCode();

		/// <summary>
		/// The services shown under a partner with a pick-up radius, joined by " · ".
		/// </summary>
		public string GetInfoText()
		{
			var texts = new List<string> { $"Hol- und Bringservice im Umkreis von {PickupReturnRadius} km" };
			if (ReplacementCar)
				texts.Add("Ersatzwagen");
			if (FreeCarWash)
				texts.Add("kostenlose Wagenwäsche");
			if (FreeUvv)
				texts.Add("kostenlose UVV-Prüfung");
			return string.Join(" · ", texts);
		}
	}
}
