/*
 * Builds a panel with a bold title row above a horizontal content row, and fills the content row
 * with a chart of one evaluation group's comment counts for the place in GooglePlaceId.
 * LoadContent fetches the counts for every group at the place and keeps only the selected group's
 * rows in Data. It shows the details link and the tap handler only when that list has rows.
 * Tapping the panel runs GoToDetail, which hands Data and GroupId to a new detail page and pushes
 * it. GooglePlaceId must be set before LoadContent or refreshControl runs, because the fetch uses
 * it.
 */
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.Pages;

namespace LanreRia.Shared.CustomViews
{
    public class CSafetyScoreSummary : StackLayout
    {
        #region Control Properties

        public Label lblTitle;
        public StackLayout stackContent;
        private ContentPage _page;
        private StackLayout stackChart, stackDetail;

        private TapGestureRecognizer placeNameTapRecognizer;
        private ExtendedLabel lblDetail;
        /// <summary>
        /// The group currently charted; LoadContent sets it, and GoToDetail reads it to find the
        /// page title and to pass it on.
        /// </summary>
        public int GroupId = 0;
        public string GooglePlaceId { get; set; }
        #endregion

        #region Auxiliary

        string[] EvaGroup = new string[] { };
        /// <summary>
        /// Rows of the selected group only, filled by LoadContent and handed as-is to the detail
        /// page.
        /// </summary>
        List<ud_BELRINOCommentCount_Result> Data = new List<ud_BELRINOCommentCount_Result>();
        private EvaluationGroupRepository evaluationGroupRepository = new EvaluationGroupRepository();


        #endregion

        public CSafetyScoreSummary(ContentPage page)
        {
            this.Children.Clear();
            _page = page;

            lblTitle = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = AppResource.CSafetyScoreSummary_lblTitle,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };


            // The title gets its own 45-unit-high row, added first so it stays above the chart
            // row.
            this.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children = { lblTitle },
                Padding = new Thickness(0, 0, 10, 0),
                HeightRequest = 45
            });

            stackChart = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackContent = new StackLayout { Orientation = StackOrientation.Horizontal };

            // Not added to the layout here; LoadContent appends it to stackContent, after the
            // chart, once the selected group is found.
            stackDetail = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 0, 0, 6)
            };
            Image triangle = new Image()
            {
                Source = "triangle",
                Rotation = 90,
                WidthRequest = 8,
                HeightRequest = 8
            };

            lblDetail = new ExtendedLabel
            {
                Text = AppResource.SafetyScoreSummary_lblDetail,
                TextColor = Color.FromHex("0077CC"),
                FontSize = 14,
                FontAttributes = FontAttributes.Italic,
                IsUnderline = true,
            };

            stackDetail.Children.Add(triangle);
            stackDetail.Children.Add(lblDetail);

            stackContent.Children.Add(stackChart);
            this.Children.Add(stackContent);

            // Registered at once, so the panel is tappable before any data loads; LoadContent
            // later removes or re-adds it depending on whether the group has rows.
            placeNameTapRecognizer = new TapGestureRecognizer()
            {
                TappedCallback = (v, o) =>
                {
                    GoToDetail();
                },
                NumberOfTapsRequired = 1
            };
            this.GestureRecognizers.Add(placeNameTapRecognizer);
        }

        private async void GoToDetail()
        {
            // Finds the repository entry for GroupId so its Name can title the detail page.
            var selectedItem = evaluationGroupRepository.FirstOrDefault(x => x.GroupId == GroupId);
            SafetyScoreDetailPage detailPage = new SafetyScoreDetailPage();
            detailPage.Title = selectedItem.Name;
            detailPage.Data = Data;
            detailPage.GroupId = GroupId;
            detailPage.LoadScore();
            await Navigation.PushAsync(detailPage);
        }

        public void LoadChart(int item)
        {
            LoadContent(item);            
        }

        /// <summary>
        /// Because this is async void, LoadChart and refreshControl return before the fetch
        /// finishes, and the chart appears only later.
        /// </summary>
        public async void LoadContent(int itemSelected)
        {
            GroupId = itemSelected;            

            // Group 3 gets a 5-unit left inset and a bottom inset of 6 on the details row; every
            // other group gets no left inset and a bottom inset of 8.
            if (itemSelected == 3)
            {
                stackDetail.Padding = new Thickness(5, 0, 0, 6);
            }
            else
            {
                stackDetail.Padding = new Thickness(0, 0, 0, 8);
            }                            

            // The old chart stays until this await returns, since the clear comes after it; a null
            // result leaves the chart row empty and the details row unchanged.
            List<ud_BELRINOCommentCount_Result> data = await new CommentService().CountByLocation(GooglePlaceId);
            stackChart.Children.Clear();

            if (data != null)
            {
                // Only the repository entry whose GroupId equals itemSelected builds a chart. For
                // example, with itemSelected 2 and counts for groups 1 and 2, only the group-2
                // rows are kept.
                foreach (ud_BELRINOCmonEvaGroup item in evaluationGroupRepository)
                {
                    if (item.GroupId == itemSelected)
                    {
                        Data = data.FindAll(x => x.GroupId == item.GroupId);
                        // With no rows, the link is hidden and the tap handler is detached so the
                        // panel can't open an empty detail page; the Contains checks keep the
                        // handler from being removed or added twice.
                        if (Data.Count == 0)
                        {
                            stackDetail.IsVisible = false;

                            if(this.GestureRecognizers.Contains(placeNameTapRecognizer))
                            {
                                this.GestureRecognizers.Remove(placeNameTapRecognizer);
                            }
                        }
                        else
                        {
                            stackDetail.IsVisible = true;

                            if (!this.GestureRecognizers.Contains(placeNameTapRecognizer))
                            {
                                this.GestureRecognizers.Add(placeNameTapRecognizer);
                            }
                        }
                        // The chart is built even when Data is empty.
                        CChart charBar = new CChart(item, Data);
                        stackChart.Children.Add(charBar);
                        stackContent.Children.Add(stackDetail);
                    }
                }                
            }
        }

        void BtnSelectEvaGroup_Clicked()
        {
        }        

        public void ClearContent()
        {
        }

        public void refreshControl()
        {
            lblTitle.Text = AppResource.CSafetyScoreSummary_lblTitle;
            lblDetail.Text = AppResource.SafetyScoreSummary_lblDetail;
            // After the texts are re-read from the resources, the panel reloads with group 1,
            // whatever group was shown before.
            LoadContent(1);
            this.UpdateChildrenLayout();

        }
    }
}
