/*
 * Builds a read-only list of evaluation items, each row showing the item's name and the summed
 * counts of ratings 1, 2 and 3 beside sad, normal and smile face icons. A caller fills Data and
 * GroupId and then calls LoadScore. LoadScore first folds the raw rows into one SafetyScoreDetail
 * per evaluation. It then looks each evaluation up in EvaluationRepository for its name and
 * nesting, and adds a separator and a row under stackScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using LanreRia.Models;
using LanreRia.Services;
using ImageCircle.Forms.Plugin.Abstractions;

namespace LanreRia.Shared.Pages
{
	public class SafetyScoreDetailPage : ContentPage
	{

		/// <summary>
		/// Receives the separator and row pairs that LoadScore appends, and is the only container
		/// on the page that gets rows.
		/// </summary>
		private StackLayout stackScore;

		/// <summary>
		/// Raw rows that LoadScore aggregates, possibly several per evaluation and score; it starts
		/// empty, so LoadScore adds nothing unless Data is assigned first.
		/// </summary>
		private List<ud_BELRINOCommentCount_Result> Data_ = new List<ud_BELRINOCommentCount_Result>();

		public SafetyScoreDetailPage()
		{
			this.SetBinding(ContentPage.IconProperty, "Icon");

			StackLayout layoutAll = new StackLayout ();

			//content
			this.stackScore = new StackLayout 
			{
				Padding = new Thickness(10, 10, 10, 10),
			};

			StackLayout sl = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { this.stackScore },
			};


			layoutAll.Children.Add (sl);

			//tabs
			StackLayout slTabs = new StackLayout()
			{
				Padding = new Thickness(5, 10, 5, 10),
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.EndAndExpand,
			};


			this.Content = layoutAll;

			this.Disappearing += AlertPage_Disappearing;
		}

		public List<ud_BELRINOCommentCount_Result> Data { 
			get {
				return this.Data_;
			}
			set {
				this.Data_ = value;
			}
		}

		/// <summary>
		/// When this is 3, rows show only the rating-1 count and a sad face; any other value shows
		/// all three counts and faces.
		/// </summary>
		public int GroupId { get; set; }

		EvaluationRepository evaluationRepository = new EvaluationRepository();
		private List<ud_BELRINOCountScoreById_Result> _SafetyScores = new List<ud_BELRINOCountScoreById_Result>();
		public List<ud_BELRINOCountScoreById_Result> SafetyScores { 
			get {
				return this._SafetyScores;
			}
			set {
				this._SafetyScores = value;
			}
		}

		/// <summary>
		/// LoadScore appends to this list and to stackScore without clearing either, so a second
		/// call repeats every row.
		/// </summary>
		public List<SafetyScoreDetail> SafetyScoreDetails = new List<SafetyScoreDetail>();

		public void LoadScore()
		{
			#region
			// Runs once per distinct EvaluationId, and the first row of each group supplies the
			// GroupId copied into the detail.
			foreach (var Evaluation in Data.GroupBy(x => x.EvaluationId).Select(grp => grp.First()).ToList()) {

				var ev = Data.Where (x => x.EvaluationId == Evaluation.EvaluationId).ToList ();

				SafetyScoreDetail sd = new SafetyScoreDetail ();


				// Sums CountScore for each score value. For example, rows (score 1, 2), (score 1,
				// 3) and (score 3, 4) give red 5 and green 4, while yellow keeps its initial
				// value. Scores other than 1, 2 or 3 are dropped.
				foreach(var x in ev.GroupBy(info => info.Score)
					.Select (g => new { Score = g.Key, Count = g.Sum(x => x.CountScore) }).OrderBy(x => x.Score))
				{

					sd.EvaluationId = Evaluation.EvaluationId;

					sd.GroupId = Evaluation.GroupId;

					if (x.Score == 1) {
						sd.RedScore = x.Count;
					} else if (x.Score == 2) {
						sd.YellowScore = x.Count;
					} else if (x.Score == 3) {
						sd.GreenScore = x.Count;
					}
				}

				SafetyScoreDetails.Add(sd);
			}

			foreach(var item in SafetyScoreDetails){
				// The label's name, ParentId and GroupId come from the repository rather than from
				// Data.
				ud_BELRINOCmonEvaluation Ev = evaluationRepository.FirstOrDefault (x => x.EvaluationId == item.EvaluationId);


				#region
				var lbl = new Label
				{VerticalOptions = LayoutOptions.CenterAndExpand,
					Text = "- " + Ev.Name,
					TextColor= Color.Black
				};
				// In group 2, top-level items are shown in bold and child items shift 10 units
				// right to show nesting.
				if ((Ev.ParentId == null) && (Ev.GroupId == 2))
				{
					lbl.FontAttributes = FontAttributes.Bold;
				}
				else if ((Ev.ParentId != null) && (Ev.GroupId == 2))
				{
					lbl.TranslationX = 10;
				}

				StackLayout slScore = new StackLayout 
				{
					Orientation=StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.EndAndExpand,
				};

				StackLayout sl = new StackLayout
				{
					Orientation= StackOrientation.Horizontal,
					Padding= new Thickness(0,2,0,2),
					Children = { 
						lbl, 
						slScore
					}
				};

				if (GroupId != 3) {
					// Each count label is 20 units wide and end-aligned, so the numbers line up
					// from row to row.
					slScore.Children.Add (new Label {
						VerticalOptions = LayoutOptions.Center,
						XAlign = TextAlignment.End,
						WidthRequest=20,
						FontSize = 13,
						TextColor = Color.Gray,
						Text =item.RedScore.ToString()
					});

					slScore.Children.Add (imgFace (1));

					slScore.Children.Add (new Label {
						VerticalOptions = LayoutOptions.Center,
						XAlign = TextAlignment.End,
						HorizontalOptions = LayoutOptions.EndAndExpand,
						WidthRequest=20,
						FontSize = 13,
						TextColor = Color.Gray,
						Text =item.YellowScore.ToString()
					});

					slScore.Children.Add (imgFace (2));

					slScore.Children.Add (new Label {
						VerticalOptions = LayoutOptions.Center,
						XAlign = TextAlignment.End,
						HorizontalOptions = LayoutOptions.EndAndExpand,
						WidthRequest=20,
						FontSize = 13,
						TextColor = Color.Gray,
						Text =item.GreenScore.ToString()
					});

					slScore.Children.Add (imgFace (3));
				} else {

					slScore.Children.Add (new Label {
						FontSize = 13,
						TextColor = Color.Gray,
						Text =item.RedScore.ToString()
					});

					slScore.Children.Add (imgFace (1));
				}

				// A 1-unit grey line goes before each row, so the list also starts with a
				// separator.
				this.stackScore.Children.Add (new BoxView{ 
					Color = Color.FromHex ("E1E1E1"),
					HeightRequest=1,
					HorizontalOptions=LayoutOptions.FillAndExpand
				});

				this.stackScore.Children.Add (sl);


				#endregion
			}
			#endregion
		}

		private void AlertPage_Disappearing(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Maps a score to its face image: 1 is sad, 2 is normal, 3 is smile, and anything else is
		/// sad. The switch replaces the Source set in the initializer in every case.
		/// </summary>
		CircleImage imgFace(int Score){
			CircleImage img = new CircleImage
			{
				Source = "sad.png",
				Aspect = Aspect.AspectFit,
				BorderColor = Color.White,
				HeightRequest = 22,
				WidthRequest = 22,
				HorizontalOptions = LayoutOptions.Center,
				ClassId="1",
				BorderThickness=5
			};

			switch (Score) {
			case 1:
				img.Source = "sad";
				break;
			case 2:
				img.Source = "normal";
				break;
			case 3:
				img.Source = "smile";
				break;
			default:
				img.Source = "sad";
				break;
			}
			return img;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
