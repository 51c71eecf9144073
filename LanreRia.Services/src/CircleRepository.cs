/*
 * Provides the default circle types as a ready-filled list: the constructor adds six circles in a
 * fixed order, and the only field set on each is a localized Name from AppResource.
 */
using LanreRia.Models;
using LanreRia.Services.Resources;
using System.Collections.Generic;

namespace LanreRia.Services
{
    public class CircleRepository : List<ud_BELRINOCircle>
    {
        public CircleRepository()
        {
            var repository = new List<ud_BELRINOCircle>
            {
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_friends },
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_Siblings },
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_ExtendedFamily },
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_SomeoneSpecial },
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_CoWorker },
                new ud_BELRINOCircle { Name = AppResource.CircleRepository_Local },
            };

            // Each new instance builds and appends its own circle objects, so editing one
            // repository's entries never changes another's.
            AddRange(repository);
        }
    }
}
