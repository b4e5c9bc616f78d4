/*
 * Builds and runs one SQL query for the partners of a category. The query can be limited to given
 * brand names and to the session's restricted brands for that category. Each partner row carries
 * its matching brand names, joined by commas, in Brands. After loading, partners that share a
 * position are shifted apart so they do not sit on the same coordinates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using norsaFen.Shared.Runtime;

namespace norsaFen.Shared.Data
{
	/// <summary>Represents a SQL query for fetching partners.</summary>
	public class PartnerQuery
	{
		private readonly Database database;

		public PartnerQuery(Database database)
		{
			this.database = database;
		}

		public int CategoryId { get; set; }

		public List<string> BrandId { get; set; }

		public async Task<List<Partner>> GetPartnersAsync()
		{
			var session = Session.Current;
			var query = "select p.Id, p.Name, p.Street, p.ZipCode, p.City, p.Country, p.Phone, p.Email, p.Fax, p.Web, p.Latitude, p.Longitude, p.FormattedAddress, p.ReplacementCar, p.PickupReturnRadius, p.FreeCarWash, p.FreeUvv, GROUP_CONCAT(b.Name) as Brands " +
				"from Brands as b, PartnerBrands as pb, Partners as p, Categories c " +
				"where b.Id = pb.BrandId and pb.PartnerId = p.Id and c.Id = b.CategoryId and b.CategoryId = ({0}) ";
			var args = new List<object>();
			// Brand names are matched upper-cased through ? placeholders, while CategoryId is
			// formatted into the text; e.g. brands "a" and "b" give "in (?,?)" with the arguments
			// "A" and "B".
			query = 
				(BrandId.Any()
					? string.Format(query + "and upper(b.name) in ({1}) ", CategoryId, string.Join(",", BrandId.Select(x => "?")))
					: string.Format(query, CategoryId));
			args.AddRange(BrandId.Select(x => x.ToUpper()));

			// The session's restricted brands of the category are one "in" condition, so a partner of
			// any of them matches. Their arguments come after the brand arguments, which matches the
			// order of the placeholders in the text.
			if (session.RestrictCategoryBrands.ContainsKey(CategoryId) && session.RestrictCategoryBrands[CategoryId].Any())
			{
				query = query + "and upper(b.name) in (" + string.Join(",", session.RestrictCategoryBrands[CategoryId].Select(x => "?")) + ") ";
				foreach (var restriction in session.RestrictCategoryBrands[CategoryId])
				{
					args.Add(restriction.ToUpper());
				}
			}

			query += "group by p.Id, p.Name, p.Street, p.ZipCode, p.City, p.Country, p.Phone, p.Email, p.Fax, p.Web, p.Latitude, p.Longitude, p.FormattedAddress, p.ReplacementCar, p.PickupReturnRadius, p.FreeCarWash, p.FreeUvv ";

			var partners = await database.QueryAsync<Partner>(query, args.ToArray()).ConfigureAwait(false);
			foreach (Partner p in partners)
			{
				var lat = p.Latitude;
				var lng = p.Longitude;

				// Shifts the point in steps of +0.0001 latitude and -0.0001 longitude until no
				// other partner lies within 0.00001 in both. Later partners are compared with the
				// already shifted ones: for two partners at one spot, the first moves one step and
				// the second stays.
				while (partners.Any(x => x.Id != p.Id && Math.Abs(x.Latitude - lat) < 0.00001 && Math.Abs(x.Longitude - lng) < 0.00001))
				{
					lat += 0.0001;
					lng -= 0.0001;
				}

				p.Latitude = lat;
				p.Longitude = lng;
			}
			return partners;
		}
	}
}
