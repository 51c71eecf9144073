/*
 * Builds a list cell for one review: an avatar, the bound name and place, a created date, a
 * per-group safety-score summary and the review text. The constructor lays out a fixed skeleton
 * and keeps references to the parts that are filled in later. When the binding context changes,
 * the handler writes the date, and then LoadScore and LoadComment append score rows and the review
 * section to that skeleton. LoadScore reads evaluation groups from a repository and, for each
 * group with matching results, shows either a pie of score shares or a plain total.
 */
using LanreRia.Models;
using LanreRia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XLabs.Forms.Charting.Controls;

namespace LanreRia.Shared.CustomViews
{
    public class WallCell : ViewCell
    {
        public static readonly BindableProperty IdProperty =
    BindableProperty.Create<WallCell, Guid?>(p => p.Id, null);

        public static readonly BindableProperty GooglePlaceIdProperty =
    BindableProperty.Create<WallCell, string>(p => p.GooglePlaceId, null);

        public static readonly BindableProperty CommentProperty =
    BindableProperty.Create<WallCell, string>(p => p.Comment, null);

        public static readonly BindableProperty CreatedDateProperty =
    BindableProperty.Create<WallCell, DateTime?>(p => p.CreatedDate, null);

        /// <summary>
        /// Backs the CountScore property; each result row carries a GroupId, a Score and a
        /// CountScore that LoadScore aggregates.
        /// </summary>
        public static readonly BindableProperty ScoreProperty =
    BindableProperty.Create<WallCell, List<ud_BELRINOCountScoreById_Result>>(p => p.CountScore, new List<ud_BELRINOCountScoreById_Result>());

        public Guid? Id
        {
            get { return (Guid?)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public string GooglePlaceId
        {
            get { return (string)GetValue(GooglePlaceIdProperty); }
            set { SetValue(GooglePlaceIdProperty, value); }
        }

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public DateTime? CreatedDate
        {
            get { return (DateTime?)GetValue(CreatedDateProperty); }
            set { SetValue(CreatedDateProperty, value); }
        }

        public List<ud_BELRINOCountScoreById_Result> CountScore
        {
            get { return (List<ud_BELRINOCountScoreById_Result>)GetValue(ScoreProperty); }
            set { SetValue(ScoreProperty, value); }
        }

        /// <summary>
        /// Kept as fields so the binding-context handler and the Load methods can fill these parts
        /// after the constructor has built the layout.
        /// </summary>
        Label createdDate;
        StackLayout cellWrapper;
        StackLayout stackScore;
        StackLayout content;
        public WallCell()
        {
            var avatar = new Image() { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Start, WidthRequest = 45, HeightRequest = 45 };

            var name = new Label() { FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.End };
            var placeName = new Label();
            createdDate = new Label() { TextColor = Color.FromHex("a1a1a1"), FontSize = 10, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.CenterAndExpand };
            // FullName and PlaceName are read straight from the binding context, while the date,
            // scores and comment come through this cell's bindable properties.
            name.SetBinding(Label.TextProperty, "FullName");
            placeName.SetBinding(Label.TextProperty, "PlaceName");

            avatar.Source = "avatar_ninja.png";
            cellWrapper = new StackLayout();
            cellWrapper.BackgroundColor = Color.FromHex("#eee");
            
            var layoutSub = new StackLayout() { Orientation = StackOrientation.Horizontal };
            // The content column stacks the name/date row, the place and the score stack (assigned
            // inline), and then whatever LoadComment appends below them.
            content = new StackLayout() { HorizontalOptions = LayoutOptions.FillAndExpand, Children = {
                    new StackLayout() {Orientation = StackOrientation.Horizontal, Children = { name, createdDate } },
                    placeName,
                    (stackScore = new StackLayout())                     
                } };
            layoutSub.Children.Add(avatar);
            layoutSub.Children.Add(content);

            cellWrapper.Children.Add(layoutSub);

            var btnAccept = new ImageButton() { HeightRequest = 35, WidthRequest = 65, Text = "Accept", FontSize = 11, HorizontalOptions = LayoutOptions.End };
            btnAccept.Clicked += Accept_Clicked;
            var btnReject = new ImageButton() { HeightRequest = 35, WidthRequest = 65, Text = "Reject", FontSize = 11, HorizontalOptions = LayoutOptions.End };

            cellWrapper.Padding = new Thickness(5, 10, 5, 10);
            // Starting height before layout; WallCell_PropertyChanged replaces it with the
            // wrapper's measured height.
            this.Height = 100;
            this.View = cellWrapper;
            this.BindingContextChanged += WallCell_BindingContextChanged;
            this.PropertyChanged += WallCell_PropertyChanged;
        }

        void CellWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        void WallCell_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copies the wrapper's current height onto the cell whenever any cell property
            // changes, so the row height follows the added score and review content.
            Height = cellWrapper.Height;
        }

        void WallCell_BindingContextChanged(object sender, EventArgs e)
        {
            if (CreatedDate.HasValue)
            {
                // Printed as day/month/year with a leading dash because it follows the name in the
                // same horizontal row.
                createdDate.Text = " - " + CreatedDate.Value.ToString("dd/MM/yyyy");
            }
            LoadScore();
            LoadComment();
        }

        void LoadScore()
        {
            // Rows of an earlier binding context go first. With no results there is no summary, so
            // the whole score stack, header included, stays hidden.
            stackScore.Children.Clear();
            stackScore.IsVisible = true;
            if (CountScore == null || CountScore.Count == 0)
            {
                stackScore.IsVisible = false;
                return;
            }

            var dataEvaluation = new EvaluationGroupRepository();
            stackScore.Children.Add(new BoxView() { Color = Color.FromHex("d9d9d9"), HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand });
            stackScore.Children.Add(new Label() { Text = "Safety Score Summary: ", FontAttributes = FontAttributes.Bold });
            // Rows appear in the order the repository yields the groups; the count check below
            // skips groups that have no matching results.
            foreach (var item in dataEvaluation)
            {
                List<ud_BELRINOCountScoreById_Result> groupScores = CountScore.FindAll(x => x.GroupId == item.GroupId);
                if (groupScores.Count > 0)
                {
                    var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                    var name = new Label() { Text = item.Name, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.EndAndExpand, FontSize=14 };
                    // Total of all counts in this group, used as the denominator for the pie
                    // slices and as the number shown for group 3.
                    var count = groupScores.Sum(x => x.CountScore);

                    // GroupId 3 gets a numeric total instead of a chart.
                    if (item.GroupId != 3)
                    {
                        var dataPoints = new DataPointCollection();
                        // Counts are summed per score and ordered ascending, so the slices come
                        // out as score 1, 2, 3. Example: rows with score 1 count 2, score 2 count
                        // 1 and score 3 count 1 give totals 2, 1 and 1 against a group count of 4.
                        foreach (var i in groupScores.GroupBy(info => info.Score).Select(g => new { Score = g.Key, Count = g.Sum(x => x.CountScore) }).OrderBy(x => x.Score))
                        {
                            // Score 2 is yellow, score 3 is green, and any other score falls back
                            // to red.
                            var color = Color.Red;
                            if (i.Score == 2)
                                color = Color.Yellow;
                            else if (i.Score == 3)
                                color = Color.Green;

                            // The double casts avoid integer division; with the example above this
                            // gives 50, 25 and 25 percent.
                            double value = ((double)i.Count / (double)count.Value) * 100.00;
                            
                            dataPoints.Add(new DataPoint() { Color = color, Value = value });
                        }

                        Chart chart = new Chart
                        {
                            Series =
						    {
							    new Series
							    {
                                    Type= ChartType.Pie,
								    Points = dataPoints
							    }
						    },
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            WidthRequest = 30,
                            HeightRequest = 30
                        };
                        layout.Children.Add(name);
                        layout.Children.Add(chart);
                        stackScore.Children.Add(layout);
                    }
                    else
                    {                        
                        layout.Children.Add(name);
                        layout.Padding = new Thickness(0,0,10,9);
                        // Shows the summed count, for example 4, right-aligned beside the group
                        // name.
                        layout.Children.Add(new Label() { Text = count.ToString(), HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.End, FontSize=15 });
                        stackScore.Children.Add(layout);
                    }

                    
                }
            }
        }

        void LoadComment()
        {
            // The review section of an earlier binding context, below the score stack, goes first.
            // An empty or null comment adds nothing, so no review header or divider appears.
            while (content.Children.Count > content.Children.IndexOf(stackScore) + 1)
                content.Children.RemoveAt(content.Children.Count - 1);
            if (!string.IsNullOrEmpty(Comment))
            {
                var lbl = new Label() { Text = Comment, TextColor = Color.FromHex("a1a1a1") };
                content.Children.Add(new BoxView() { Color = Color.FromHex("d9d9d9"), HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand });
                content.Children.Add(new Label() { Text = "Review: ", FontAttributes = FontAttributes.Bold});
                content.Children.Add(lbl);
            }
        }
        
        void Accept_Clicked(object sender, EventArgs e)
        {
        }
    }
}
