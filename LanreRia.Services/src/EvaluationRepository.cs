/*
 * Provides the evaluations that a place is rated by, each in one of the three evaluation groups, with a localized
 * Name from AppResource and a fixed EvaluationId. Accessibility heads the three evaluations whose ParentId points at it.
 */
using System.Collections.Generic;
using LanreRia.Models;
using LanreRia.Services.Resources;

namespace LanreRia.Services
{
    /// <summary>
    /// The repository is itself the list, and the constructor fills it, so every new instance holds
    /// the same 27 evaluations in the same order.
    /// </summary>
    public class EvaluationRepository : List<ud_BELRINOCmonEvaluation>
    {
        public EvaluationRepository()
        {
            // Order is data here: EvaluationIds are handed out by position across the three arrays
            // in turn. Group 1 gets ids 1–6, group 2 ids 7–16 and group 3 ids 17–27, so inserting,
            // removing or moving a name renumbers every later evaluation.
            string[][] groups =
            {
                new[] { AppResource.EvaluationRepository_Attitudes, AppResource.EvaluationRepository_Available, AppResource.EvaluationRepository_DurationOfWaiting,
                        AppResource.EvaluationRepository_Information, AppResource.EvaluationRepository_CompletionDue, AppResource.EvaluationRepository_Feeling },
                new[] { AppResource.EvaluationRepository_Cleanliness, AppResource.EvaluationRepository_Toilets, AppResource.EvaluationRepository_Lighting,
                        AppResource.EvaluationRepository_Security, AppResource.EvaluationRepository_Equipment, AppResource.EvaluationRepository_Hazards,
                        AppResource.EvaluationRepository_Accessibility, AppResource.EvaluationRepository_Elders, AppResource.EvaluationRepository_PublicTransport,
                        AppResource.EvaluationRepository_WalkPath },
                new[] { AppResource.EvaluationRepository_Whistling, AppResource.EvaluationRepository_Commenting, AppResource.EvaluationRepository_StaringPartsBody,
                        AppResource.EvaluationRepository_Courting, AppResource.EvaluationRepository_Inappropriate, AppResource.EvaluationRepository_Directly,
                        AppResource.EvaluationRepository_Touching, AppResource.EvaluationRepository_BeingStalked, AppResource.EvaluationRepository_Exhibitionism,
                        AppResource.EvaluationRepository_Photographing, AppResource.EvaluationRepository_Raped },
            };

            // id runs across all groups without resetting, and accessibilityId stays 0 until the
            // Accessibility name is reached.
            int id = 0, accessibilityId = 0;
            for (int group = 0; group < groups.Length; group++)
            {
                foreach (var name in groups[group])
                {
                    // The increment comes before any use, so the first evaluation gets id 1, not
                    // 0.
                    id++;
                    // The match compares resource text. Accessibility is the 7th name of group 2,
                    // so it gets id 6 + 7 = 13.
                    if (name == AppResource.EvaluationRepository_Accessibility)
                        accessibilityId = id;
                    // These three names follow Accessibility in its array, so accessibilityId is
                    // already 13 when they are met and they get ParentId 13 (ids 14, 15, 16).
                    // Placed before it, they would get 0.
                    bool underAccessibility = name == AppResource.EvaluationRepository_Elders || name == AppResource.EvaluationRepository_PublicTransport
                        || name == AppResource.EvaluationRepository_WalkPath;
                    // GroupId is the array index plus one (1–3). Every evaluation outside the
                    // three above gets a null ParentId.
                    Add(new ud_BELRINOCmonEvaluation { EvaluationId = id, GroupId = group + 1, Name = name, ParentId = underAccessibility ? accessibilityId : (int?)null });
                }
            }
        }
    }
}
