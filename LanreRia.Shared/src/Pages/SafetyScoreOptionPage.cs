/*
 * Shows one labelled checkbox for the safety-score option and keeps its state in the
 * Application.Current.Properties dictionary under Constants.Setting_SafetyScore. The constructor
 * builds the layout and wires the checkbox so each change is written straight back. It then
 * restores any stored value.
 */
using System;
using LanreRia.Shared.CustomViews;
using LanreRia.Services.Resources;
using Xamarin.Forms;

using LanreRia.Shared.Helpers;

namespace LanreRia.Shared.Pages
{
    public class SafetyScoreOptionPage : ContentPage
    {
        /// <summary>
        /// Held as a field so Save and loadData can read and set it after the constructor ends.
        /// </summary>
        CheckBox chkYesNo;
        public SafetyScoreOptionPage()
        {
            BackgroundColor = Color.White;
            Title = AppResource.SettingPage_safetyScoreOption;
            var layoutMain = new StackLayout()
            {
                Padding = new Thickness()
                {
                    Left = 5,
                    Top = 30,
                    Right = 5,
                    Bottom = 0
                }
            };

            var stackOrientation = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };

            Label lbYesNo = new Label()
            {
                Text = AppResource.SafetyScoreOptionPage_op1,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, (typeof(Label))),
                TranslationX = 10
            };
            chkYesNo = new CheckBox()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // There is no confirm step, so each toggle is stored at once.
            chkYesNo.CheckedChanged += (sender, e) =>
            {
                Save();
            };
            stackOrientation.Children.Add(lbYesNo);
            stackOrientation.Children.Add(chkYesNo);

            layoutMain.Children.Add(stackOrientation);
            this.Content = layoutMain;
            // Must run after chkYesNo is created, because it writes to it.
            loadData();
        }

        async void Save()
        {
            Application.Current.Properties[Constants.Setting_SafetyScore] = chkYesNo.Checked;
        }

        /// <summary>
        /// The key exists only after a first Save; while it is absent the checkbox keeps its
        /// default state. The stored object is cast back to bool, which is the type Save writes.
        /// </summary>
        async void loadData()
        {
            if (Application.Current.Properties.Keys.Contains(Constants.Setting_SafetyScore))
            {
                chkYesNo.Checked = (bool)Application.Current.Properties[Constants.Setting_SafetyScore];
            }
        }
    }
}
