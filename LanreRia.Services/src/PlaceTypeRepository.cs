/*
 * Provides the nearby place types as a ready-filled list of seven entries. Each entry pairs a
 * fixed lower-case code with a localized display name from AppResource and an icon string.
 */
using LanreRia.Services.Models;
using System.Collections.Generic;
using LanreRia.Services.Resources;
using LanreRia.Models;

namespace LanreRia.Services
{
    public class PlaceTypeRepository : List<ObjPlaceType>
    {
        public PlaceTypeRepository()
        {
            // The code strings are literals rather than resources, so they stay the same whatever
            // the device language while the names change; "gas_station", for example, always keeps
            // its underscore form.
            var repository = new List<ObjPlaceType>
            {
                new ObjPlaceType { code = "pharmacy", name = AppResource.PlaceTypeRepository_pharmacy, icon="pin_pharmacy_us"},
                new ObjPlaceType { code = "hospital", name = AppResource.PlaceTypeRepository_hospital, icon="pin_hospitals" },
                new ObjPlaceType { code = "bank", name = AppResource.PlaceTypeRepository_bank, icon="pin_dollar" },
                new ObjPlaceType { code = "gas_station", name = AppResource.PlaceTypeRepository_fillingStation, icon="pin_gas" },
                new ObjPlaceType { code = "restaurant", name = AppResource.PlaceTypeRepository_restaurant, icon="pin_restaurant" },
                 new ObjPlaceType { code = "lodging", name = AppResource.PlaceTypeRepository_hotel, icon="pin_homegardenbusiness"},
                new ObjPlaceType { code = "movie_theater", name = AppResource.PlaceTypeRepository_theater, icon="pin_movies" },
            };

            AddRange(repository);
        }
    }
}
