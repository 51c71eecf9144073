/*
 * The ratings of one wall post in one evaluation group: each evaluation's name with how many gave it each face
 * (Harassment, group 3, counts reports only).
 */
using System.Collections.Generic;
using System.Linq;
using LanreRia.Models;
using LanreRia.Services;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class WallSafetyScore : StackLayout
    {
        public int GroupId { get; set; }
        public List<ud_BELRINOCountScoreById_Result> SafetyScores { get; set; }

        public void Binding()
        {
            var evaluations = new EvaluationRepository();
            foreach (var byEvaluation in SafetyScores.GroupBy(x => x.EvaluationId))
            {
                var evaluation = evaluations.FirstOrDefault(x => x.EvaluationId == byEvaluation.Key);
                int Count(int score) => byEvaluation.Where(x => x.Score == score).Sum(x => x.CountScore ?? 0);
                var counts = GroupId == 3 ? Count(1).ToString() : $"{Count(1)} / {Count(2)} / {Count(3)}";
                Children.Add(new Label { Text = "- " + evaluation?.Name + ": " + counts, FontSize = 13, TextColor = Color.Gray });
            }
        }
    }
}
