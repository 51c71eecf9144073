/*
 * Provides the three evaluation groups as a ready-filled list, each with a localized Name from
 * AppResource and an explicit GroupId of 1, 2 or 3.
 */
using System.Collections.Generic;
using LanreRia.Services.Resources;
using LanreRia.Models;

namespace LanreRia.Services
{
    public class EvaluationGroupRepository : List<ud_BELRINOCmonEvaGroup>
    {
        public EvaluationGroupRepository()
        {
            // GroupId is set by hand rather than taken from list position, so reordering the
            // entries keeps each name paired with its id.
            var repository = new List<ud_BELRINOCmonEvaGroup>
            {
                new ud_BELRINOCmonEvaGroup { Name = AppResource.EvaluationGroupRepository_QualityofServices, GroupId=1},
                new ud_BELRINOCmonEvaGroup { Name = AppResource.EvaluationGroupRepository_Conditionsoffacilities, GroupId=2 },
                new ud_BELRINOCmonEvaGroup { Name = AppResource.EvaluationGroupRepository_Harassment, GroupId=3 },
            };

            AddRange(repository);
        }
    }
}
