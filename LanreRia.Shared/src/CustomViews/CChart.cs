/*
 * Renders a summary of how customers rated one evaluation group, from pre-counted rows of score
 * and count. An empty list shows a no-data label. Otherwise the counts are totalled; for any group
 * whose GroupId is not 3 they become three percentage bars for scores 1, 2 and 3, and for GroupId
 * 3 only the total is shown beside the sad face. Everything is built once in the constructor, so
 * changing Group or Data afterwards does not redraw.
 */
using System;

namespace LanreRia.Shared.CustomViews
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xamarin.Forms;
		using LanreRia;
		using LanreRia.Models;
    using XLabs.Forms.Charting;
		using XLabs.Forms.Charting.Controls;

		using XLabs.Forms.Controls;
		using ImageCircle.Forms.Plugin.Abstractions;
    public class CChart : StackLayout
    {
        public ud_BELRINOCmonEvaGroup Group { get; set; }
        public List<ud_BELRINOCommentCount_Result> Data { get; set; }
        public CChart(ud_BELRINOCmonEvaGroup group, List<ud_BELRINOCommentCount_Result> data)
        {
            this.Padding =new Thickness(10,0,0,0);
            this.Group = group;
            this.Data = data;
            if (this.Data.Count == 0)
            {
                this.Children.Add(new Label() { Text = Services.Resources.AppResource.CChart_lblNoData, FontSize = 18, HeightRequest = 80, TextColor = Color.Black });
            }
            else
            {
                // Totals every row, including rows whose score is not 1, 2 or 3; such rows enlarge
                // the divisor without getting a bar, so the three bars can add up to less than
                // 100.
                int? sum = data.Sum(x => x.CountScore);
                if (Group.GroupId != 3)
                {
                    DataPointCollection colls = new DataPointCollection();
                    // Merges rows that share a score and sums their counts, so each lookup below
                    // sees one entry per score.
                    var bars = data.GroupBy(info => info.Score).Select(g => new { Score = g.Key, Count = g.Sum(x => x.CountScore) }).OrderBy(x => x.Score);

                    DataPoint eva1 = new DataPoint();
                    var bar1 = bars.FirstOrDefault(x => x.Score == 1);
                    // A score nobody gave still gets a zero-height bar with its face icon, which
                    // keeps the three bars in sad, normal, smile order; no colour is set for it.
                    if (bar1 == null)
                    {
                        eva1.Icon = "sad";
                        eva1.Value = 0;
                    }
                    else
                    {
                        // Gives the bar's share of all ratings as a percentage; for example,
                        // counts of 2, 1 and 1 give a sum of 4, and this bar gets 2 / 4 * 100 =
                        // 50.
                        var value = ((double)bar1.Count) / ((double)sum) * 100;
                        eva1.Color = Color.Red;
                        eva1.Value = value;
                        eva1.Icon = "sad";
                    }

                    colls.Add(eva1);



                    DataPoint eva2 = new DataPoint();
                    var bar2 = bars.FirstOrDefault(x => x.Score == 2);
                    if (bar2 == null)
                    {
                        eva2.Icon = "normal";
                        eva2.Value = 0;
                    }
                    else
                    {
                        var value = ((double)bar2.Count) / ((double)sum) * 100;
                        eva2.Color = Color.Yellow;
                        eva2.Value = value;
                        eva2.Icon = "normal";
                    }

                    colls.Add(eva2);

                    DataPoint eva3 = new DataPoint();
                    var bar3 = bars.FirstOrDefault(x => x.Score == 3);
                    if (bar3 == null)
                    {
                        eva3.Icon = "smile";
                        eva3.Value = 0;
                    }
                    else
                    {
                        var value = ((double)bar3.Count) / ((double)sum) * 100;
                        eva3.Color = Color.Green;
                        eva3.Value = value;
                        eva3.Icon = "smile";
                    }
                    colls.Add(eva3);

                    ChartNew chart = new ChartNew()
                    {
                        WidthRequest = 200,
                        HeightRequest = 80,
                        Series = {
                            new Series{
                                Type = ChartType.NewBar,
                                Points = colls
                            }
                        }
                    };

                    chart.DrawChart();
                    this.Children.Add(chart);
                }
                else
                {
                    // For GroupId 3 no distribution is drawn; the summed count is printed next to
                    // a single sad face image.
                    StackLayout stackTotal = new StackLayout() { Orientation = StackOrientation.Horizontal };
                    stackTotal.HorizontalOptions = LayoutOptions.CenterAndExpand;
                    stackTotal.Children.Add(new Label { Text = sum.ToString(), VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = 18, TextColor = Color.Black });
                    stackTotal.Children.Add(new CircleImage() { Source = "sad.png", Aspect = Aspect.AspectFill, BorderColor = Color.White, HeightRequest = 30, WidthRequest = 30, ClassId = "1", BorderThickness = 5, VerticalOptions = LayoutOptions.CenterAndExpand });
                    this.Children.Add(stackTotal);
                }
            }
           
        }
    }
}
