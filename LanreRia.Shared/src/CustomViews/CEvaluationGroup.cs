/*
 * Builds one group of per-criterion rating rows, with one CEvaluation child per evaluation passed
 * in, and moves scores into and out of them. LoadData copies stored scores onto the matching
 * children by EvaluationId. GetSafetyScore, also read through ud_BELRINOSafetyScores, collects the
 * current scores back, and ClearContent passes a reset to each row. Children that are not
 * CEvaluation are skipped, so other views added to the layout are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using LanreRia.Models;

namespace LanreRia.Shared.CustomViews
{
    public class CEvaluationGroup : StackLayout
    {
        public string GroupName { get; set; }
        /// <summary>
        /// Recomputed from the child rows on every read, so it reflects the latest taps rather than
        /// a stored list.
        /// </summary>
        public List<ud_BELRINOSafetyScoreDetail> ud_BELRINOSafetyScores { get { return GetSafetyScore(); } }
        public CEvaluationGroup(int groupid,string groupName, List<ud_BELRINOCmonEvaluation> Evaluations)
        {
            this.GroupName = groupName;
            foreach (var item in Evaluations)
            {
                this.Children.Add(new CEvaluation(groupid, item));
            }
        }
        public void ClearContent()
        {
            foreach (var item in this.Children)
            {
                if (item is CEvaluation)
                {
                    (item as CEvaluation).ClearContent();
                }
            }
        }
        public void LoadData(List<ud_BELRINOSafetyScoreDetail> ud_BELRINOSafetyScores)
        {
            foreach (var item in this.Children)
            {
                if (item is CEvaluation)
                {
                    var ev = (item as CEvaluation);
                    // If the list holds several entries for one EvaluationId, the first one wins;
                    // a child with no entry keeps the score it already had.
                    var safety = ud_BELRINOSafetyScores.FirstOrDefault(x => x.EvaluationId == ev.EvaluationId);
                    if (safety != null)
                    {
                        ev.Score = safety.Score;
                    }
                }
            }
        }
        public List<ud_BELRINOSafetyScoreDetail> GetSafetyScore()
        {
            var list = new List<ud_BELRINOSafetyScoreDetail>();
            foreach (var item in this.Children)
            {
                if (item is CEvaluation)
                {
                    // Unscored rows are left out, so a group with nothing chosen returns an empty
                    // list rather than entries with null scores.
                    if ((item as CEvaluation).Score.HasValue)
                    {
                        ud_BELRINOSafetyScoreDetail itemEv = new ud_BELRINOSafetyScoreDetail();
                        itemEv.EvaluationId = ((CEvaluation)item).EvaluationId;
                        itemEv.Score = ((CEvaluation)item).Score;
                        list.Add(itemEv);
                    }
                }
            }
            return list;
        }
    }
}
