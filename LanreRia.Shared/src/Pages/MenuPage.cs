/*
 * Builds the side menu, a gray header label above a list with one row per option item in the order
 * the items are added. Each row takes its text from the item's Title and its image from its
 * IconSource through one shared template. Menu is a public property, so code outside the page can
 * reach the list and its selection.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using LanreRia.Models;
using LanreRia.Services.Resources;
using LanreRia.Shared.CustomViews;

namespace LanreRia.Shared.Pages
{
	public class MenuPage : ContentPage
	{		
		public ListView Menu { get; set; }
		private DataTemplate cell;

		/// <summary>
		/// The order of the adds below is the order of the rows on screen.
		/// </summary>
		private readonly List<OptionItem> OptionItems = new List<OptionItem>();

		public MenuPage()
		{
			OptionItems.Add(new AccountOptionItem ());
			OptionItems.Add(new MapOptionItem());
			OptionItems.Add(new CircleOptionItem());
			OptionItems.Add(new AlertOptionItem());
			OptionItems.Add(new HowToUseOptionItem());
			OptionItems.Add(new ShareOptionItem());
			OptionItems.Add (new LogOutOptionItem ());

			BackgroundColor = Color.White;
			var stack = new StackLayout
			{
				Spacing = 0,				
				VerticalOptions = LayoutOptions.FillAndExpand						
			};

			var lblContainer = new ContentView{ Padding = new Thickness (10, 36, 0, 5) };
			lblContainer.Content = new Label { TextColor = Color.Gray, Text = AppResource.Menu_header};
			var lbl = (Label)lblContainer.Content;

			// The header size depends on the platform: Micro on iOS, and Medium on Android and
			// Windows Phone.
			Device.OnPlatform(
				iOS: () => {
					lbl.FontSize = Device.GetNamedSize(NamedSize.Micro, lbl);
				},
				Android: () => {
					lbl.FontSize = Device.GetNamedSize(NamedSize.Medium, lbl);
				},
				WinPhone: () => {
					lbl.FontSize = Device.GetNamedSize(NamedSize.Medium, lbl);
				}
			);
			
			stack.Children.Add(lblContainer);

			Menu = new ListView{ ItemsSource =  OptionItems, VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.Transparent};

			cell = new DataTemplate (typeof(LightTextCell));
			cell.SetBinding(TextCell.TextProperty, "Title");
			cell.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
			cell.SetValue (BackgroundColorProperty, Color.Transparent);
			Menu.ItemTemplate = cell;			

			stack.Children.Add(Menu);

			Content = stack;	
		}			
	}
}
