/*
 * One rating row of an evaluation group: the evaluation's name beside a CRating whose face is its Score.
 */
using LanreRia.Models;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class CEvaluation : StackLayout
    {
        readonly CRating rating = new CRating();

        public CEvaluation(int groupId, ud_BELRINOCmonEvaluation evaluation)
        {
            EvaluationId = evaluation.EvaluationId;
            Orientation = StackOrientation.Horizontal;
            Children.Add(new Label { Text = evaluation.Name, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand });
            Children.Add(rating);
        }

        public int EvaluationId { get; }

        public int? Score
        {
            get { return rating.Score; }
            set { rating.Score = value; }
        }

        public void ClearContent() => Score = null;
    }
}
