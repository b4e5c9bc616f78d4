/*
 * Returns the brand names of one category from the shared data store. When the current session has
 * a brand restriction for that category, only the brands on its list are returned.
 */
using norsaFen.Shared.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace norsaFen.Shared.ViewModels
{
    public class SettingsViewModel 
    {
        public List<String> GetBrandsByCategory(int categoryId)
        {
            var session = Runtime.Session.Current;
            // Single throws if no category, or more than one, has this id. Restricted names are
            // matched case-insensitively, and the store's brand order is kept.
            if (session.RestrictCategoryBrands.ContainsKey(categoryId))
            {
                return Data
                    .Store
                    .Instance
                    .Categories
                    .Single(x => x.Id == categoryId)
                    .Brands
                    .Where(x => session.RestrictCategoryBrands[categoryId].Contains(x.Name, StringComparer.OrdinalIgnoreCase))
                    .Select(x => x.Name)
                    .ToList();
            }
            else
            {
                return Data
                    .Store
                    .Instance
                    .Categories
                    .Single(x => x.Id == categoryId)
                    .Brands
                    .Select(x => x.Name)
                    .ToList();
            }
        }
    }
}
