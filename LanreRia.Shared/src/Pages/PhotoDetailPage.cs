/*
 * Page that shows one attachment image, loaded from the server address made from
 * Constants.RestUrl, the "Attachments/" segment and the given file path, with an activity
 * indicator above it.
 */
using LanreRia.Services.Helpers;
using System;
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
	public class PhotoDetailPage : ContentPage
	{
		ActivityIndicator ai;
		Image img;
		public PhotoDetailPage(string FilePath)
		{
			this.SetBinding(Page.IconProperty, "Icon");
			ai = new ActivityIndicator();
			ai.IsRunning = true;
			ai.IsEnabled = true;
			ai.BindingContext = this;
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
			ai.HorizontalOptions = LayoutOptions.CenterAndExpand;
			ai.VerticalOptions = LayoutOptions.StartAndExpand;
			StackLayout Layout = new StackLayout();
			// FilePath is appended unchanged to the formatted base address. The Uri constructor
			// throws if the result is not a valid absolute URI.
			img = new Image
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Source = ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, "Attachments/") + FilePath))
			};

			img.SizeChanged += Img_SizeChanged1;

			Layout.Children.Add(ai);
			Layout.Children.Add(img);
			
			var tapGesture = new TapGestureRecognizer();
			tapGesture.TappedCallback = async (v, o) => {				
				PhotoDetailPage page = new PhotoDetailPage(FilePath);
				

			};
			tapGesture.NumberOfTapsRequired = 1;
			this.Content = Layout;
		}

		/// <summary>
		/// The spinner's visibility follows IsBusy, which is only updated here. It copies the
		/// image's IsLoading flag whenever the image's laid-out size changes.
		/// </summary>
		void Img_SizeChanged1(object sender, EventArgs e)
		{
			IsBusy = img.IsLoading;
		}

		private void A_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			
		}

		private void A_PropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			
		}

		private void Img_ChildAdded(object sender, Xamarin.Forms.ElementEventArgs e)
		{
			
		}

		private void Img_SizeChanged(object sender, EventArgs e)
		{
		}
	}
}
