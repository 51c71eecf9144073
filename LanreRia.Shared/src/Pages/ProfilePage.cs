/*
 * Builds a profile screen whose constructor lays out the avatar, a user-name label and a full-name
 * entry, then starts LoadData without awaiting it so the account data and the avatar fill in when
 * the service answers. Tapping the avatar or its caption asks the platform pick-image service for
 * a picture; the chosen image is shrunk, encoded as PNG and shown. The avatar's Source is the
 * state shared between loading, picking and saving: the Save command reads it back into PNG bytes
 * and sends them with the full name and the stored token to the account service, then pops the
 * page. Two further helpers shrink bitmaps and write them as PNG files, and another downloads a
 * bitmap from a URL.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Net;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

using Environment = System.Environment;
using Color = Xamarin.Forms.Color;
using Path = System.IO.Path;

using ImageCircle.Forms.Plugin.Abstractions;

using LanreRia.Services;
using LanreRia.Services.Resources;
using LanreRia.Shared.ViewModels;
using LanreRia.Shared.Helpers;
using LanreRia.Models;

namespace LanreRia.Shared.Pages
{
	public class ProfilePage : ContentPage
	{
		CircleImage avatar;
		Image image = new Image ();
		Entry txtFullName;
		Label txtUserName;
		Label lblUserName;
		string userId;
		/// <summary>
		/// LoadData sets userId and avatarUrl from the account service; avatarUrl holds only the
		/// file part, which LoadData appends to the avatar base address.
		/// </summary>
		string avatarUrl;

		CameraViewModel cameraViewModel;
		Label change;
		byte[] imageArray_WP;

		public ProfilePage ()
		{
			this.cameraViewModel = new CameraViewModel ();

			this.BackgroundColor = Color.White;

			Title = AppResource.ProfilePage_title;

			ToolbarItem saveButtonItem = new ToolbarItem {
					Text = AppResource.ProfilePage_save,
					Command = new Command (Save)
			};
			ToolbarItems.Add (saveButtonItem);

			var stack_1 = new StackLayout{
				Padding = new Thickness (0, 30, 0, 0)
			};

			var absStackAvatar = new StackLayout {
				Orientation = StackOrientation.Horizontal
			};

			// The avatar and the caption label share this one recognizer, so tapping either of
			// them opens the picture picker.
			TapGestureRecognizer tapGestureTakePicture = new TapGestureRecognizer ();
			tapGestureTakePicture.Tapped += TapChange_Tapped;

			//Load user Image Avatar
			avatar =  new CircleImage {
				WidthRequest = 80,
				HeightRequest = 80,
				TranslationX = 30,
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				Aspect = Aspect.AspectFill,
			};

			avatar.GestureRecognizers.Add (tapGestureTakePicture);
			absStackAvatar.Children.Add (avatar);

			change = new Label ()
			{
				Text = AppResource.ProfilePage_changeAvatar,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Element)),
				TextColor = Color.Black,
				TranslationX = 50,
				TranslationY = 25 
			};
			change.GestureRecognizers.Add (tapGestureTakePicture);

			absStackAvatar.Children.Add (change);

			stack_1.Children.Add (absStackAvatar);



			var stack_2 = new StackLayout {
				Padding = new Thickness (10, 40, 10, 0),
			};

			var lblTxtUserName = new Label () {
				Text = AppResource.LoginPage_txtUserName,
				TextColor = Color.Black,
				TranslationX = 10,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Element))
			};

			// Starts with the constant user name and is overwritten with the service's value once
			// LoadData finishes.
			lblUserName = new Label () {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				TextColor = Color.Black,
				TranslationX = 10,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Element)),
				Text = Constants.UserName
			};



			stack_2.Children.Add (lblTxtUserName);
			stack_2.Children.Add (lblUserName);

			var stack_userid = new StackLayout {
				Padding = new Thickness (10, 40, 10, 0)
			};

			var lbl_userId = new Label () {
				Text = AppResource.ProfilePage_fullName,
				TextColor = Color.Black,
				TranslationX = 10,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Element))
			};

			txtFullName = new Entry () {
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Placeholder = AppResource.ProfilePage_fullName,
			};

			stack_userid.Children.Add (lbl_userId);
			stack_userid.Children.Add (txtFullName);

			stack_1.Children.Add (stack_2);
			stack_1.Children.Add (stack_userid);

			this.Content = stack_1;

			// Not awaited, so the page appears at once and the fields and avatar fill in when the
			// service call completes.
			LoadData();
		}

		async void Save(){

			// A null or empty name stops the save with an alert; nothing is uploaded and the page
			// stays open.
			if (string.IsNullOrEmpty(txtFullName.Text)) {
				await DisplayAlert(Services.Resources.AppResource.Error, Services.Resources.AppResource.ProfilePage_msgFullName, AppResource.OK);
				return;
			}

			// Whatever the avatar shows at this point is what gets uploaded: the remote image, the
			// bundled placeholder or a picked picture.
			await SavePictureToServer (avatar.Source);

			await Navigation.PopAsync();
		}

		public async Task<bool> SavePictureToServer(ImageSource imgSrc){
			AccountService accountService = new AccountService ();
			byte[] imageArray = await imageToByteArray(imgSrc);
			// The token is read from the application properties under the shared key. The service
			// result is not checked, and the method returns true once the call returns.
			objResult result = await accountService.UpdateProfile (imageArray, txtFullName.Text, Application.Current.Properties [Constants.BELRINO_Token].ToString ());

			return true;
		}

		public async Task<byte[]> imageToByteArray(ImageSource imgSrc){
			// Turns any Forms image source back into a native bitmap. If that gives null, null is
			// returned and sent on as the image bytes.
			Bitmap bm =  await new StreamImagesourceHandler ().LoadImageAsync(imgSrc, Forms.Context);
			byte[] bitmapData;
			if (bm != null) {
				using (var stream = new MemoryStream ()) {
					// PNG is lossless, so Android ignores the quality argument of 0 here.
					bm.Compress (Bitmap.CompressFormat.Png, 0, stream);
					bitmapData = stream.ToArray ();
				}
				return bitmapData;
			} else {
				return null;
			}
		}

		async void TapChange_Tapped (object sender, EventArgs e)
		{
			// selectPicture only starts the picker. The chosen image arrives later through the
			// ImageSelected event, which hands it on to imageSelected.
			var pickImageService = DependencyService.Get<IPickImageService> ();
			pickImageService.ImageSelected -= imageSelected;
			pickImageService.ImageSelected += imageSelected;
			pickImageService.selectPicture ();
			
		}


		async void imageSelected (object sender, ImageSourceEventArgs e)
		{
			try
			{
				Bitmap bm =  await new StreamImagesourceHandler ().LoadImageAsync(e.ImageSource, Forms.Context);


				// y tracks the shorter side of the bitmap, and that side decides how many scaling
				// steps run.
				double y = bm.Height;

				if (y > bm.Width)
				{
					y = bm.Width;
				}
				bm.UnlockPixels();
				// Each step halves the image, or divides it by 1.5 once the shorter side is below
				// 400, until that side drops under 300. For example, 1200x1600 becomes 600x800,
				// then 300x400, then 200x266.
				while (y >= 300)
				{
					if (y < 400) {
						bm = Bitmap.CreateScaledBitmap (bm, (int)(bm.Width / 1.5), (int)(bm.Height / 1.5), false);
						y = y / 1.5;
					}else{
						bm = Bitmap.CreateScaledBitmap (bm, bm.Width / 2, bm.Height / 2, false);
						y = y / 2;
					}

				}
				bm = Bitmap.CreateScaledBitmap (bm, bm.Width, bm.Height, false);
				bm.LockPixels();

				byte[] byteArray;
				using (var stm = new MemoryStream())
				{
					bm.Compress(Bitmap.CompressFormat.Png, 0, stm);
					byteArray = stm.ToArray();
					stm.Close();
				}

				avatar.Source = null;
				// The factory opens a new stream over byteArray each time the image is read, so
				// the view can load the bytes again.
				avatar.Source = ImageSource.FromStream(() => new MemoryStream(byteArray));
			}
			catch (System.Threading.Tasks.TaskCanceledException)
			{
				// A cancelled load is retried by calling this handler again with the same
				// arguments. Any other failure is shown, and the avatar keeps its previous
				// image.
				imageSelected(sender,e);
			}
			catch (Exception ex)
			{
				await DisplayAlert(AppResource.Error, ex.Message, AppResource.OK);
			}
		}


		/// <summary>
		/// Shrinks like imageSelected but with lower limits: the loop runs while the shorter side
		/// is at least 200 and divides by 1.5 only below 300. For example, 1200x1600 becomes
		/// 600x800, then 300x400, then 150x200. A source that loads as null writes no file, but
		/// true is still returned.
		/// </summary>
		public async Task<bool> SavePictureToDiskFromGallery(ImageSource imgSrc, string photoname){
			Bitmap bm =  await new StreamImagesourceHandler ().LoadImageAsync(imgSrc, Forms.Context);
			if (bm != null) {

				double y = bm.Height;

				if (y > bm.Width) {
					y = bm.Width;
				} 
				bm.UnlockPixels ();
				while (y >= 200) {
					if (y < 300) {
						bm = Bitmap.CreateScaledBitmap (bm, (int)(bm.Width / 1.5), (int)(bm.Height / 1.5), false);
						y = y / 1.5;
					} else {
						bm = Bitmap.CreateScaledBitmap (bm, bm.Width / 2, bm.Height / 2, false);
						y = y / 2;
					}

				}
				bm.LockPixels ();
				// The file is written to the app's personal folder under photoname.
				using (var fileOutputStream = new System.IO.FileStream (Path.Combine (System.Environment.GetFolderPath (Environment.SpecialFolder.Personal), photoname), System.IO.FileMode.Create)) {
					bm.Compress (Android.Graphics.Bitmap.CompressFormat.Png, 100, fileOutputStream);
				}
			}

			return true;
		}

		/// <summary>
		/// Applies the same 200/300 reduction and the same PNG write as
		/// SavePictureToDiskFromGallery to a bitmap the caller supplies. bm must not be null,
		/// because its size is read at once.
		/// </summary>
		public async Task<bool> SavePictureToDiskFromUrl(Android.Graphics.Bitmap bm, string photoname){

			double y = bm.Height;

			if (y > bm.Width) {
				y = bm.Width;
			} 
			bm.UnlockPixels ();
			while (y >= 200) {
				if (y < 300) {
					bm = Bitmap.CreateScaledBitmap (bm, (int)(bm.Width / 1.5), (int)(bm.Height / 1.5), false);
					y = y / 1.5;
				} else {
					bm = Bitmap.CreateScaledBitmap (bm, bm.Width / 2, bm.Height / 2, false);
					y = y / 2;
				}

			}
			bm.LockPixels ();
			using (var fileOutputStream = new System.IO.FileStream (Path.Combine (System.Environment.GetFolderPath (Environment.SpecialFolder.Personal), photoname), System.IO.FileMode.Create)) {
				bm.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, fileOutputStream);
			}

			return true;
		}


		/// <summary>
		/// Asks the account service for the signed-in user and copies the returned fields into the
		/// page. If no user comes back, the fields keep their values and the avatar shows the
		/// bundled placeholder.
		/// </summary>
		async Task<bool> LoadData()
		{
			AccountService accountService = new AccountService ();
			UserInfoViewModel user = await accountService.UserInfo ();

			if (user != null) {
				this.userId = user.UserId;
				this.avatarUrl = user.AvatarUrl;
				this.txtFullName.Text = user.FullName;
				this.lblUserName.Text = user.UserName;
			}

			if (user != null && !string.IsNullOrEmpty(user.AvatarUrl)) {
				try{
					// This local avatarUrl hides the field and is built from the base address,
					// then "Avatar/", then the stored file part.
					string avatarUrl = Services.Helpers.Constants.AvatarUrl + "Avatar/" + this.avatarUrl;
					this.avatar.Source = ImageSource.FromUri (new Uri (avatarUrl));
				}catch{
					avatar.Source = ImageSource.FromFile ("avatar_new_user.png");
				}
			} else {
				avatar.Source = ImageSource.FromFile ("avatar_new_user.png");
			}




			return true;
		}

		/// <summary>
		/// Downloads with WebClient, blocking until done, and decodes the bytes. Empty data, data
		/// that cannot be decoded, or any exception gives null.
		/// </summary>
		private Android.Graphics.Bitmap GetImageBitmapFromUrl(string url)
		{
			try{
				Android.Graphics.Bitmap imageBitmap = null;

				using (var webClient = new WebClient())
				{
					var imageBytes = webClient.DownloadData(url);
					if (imageBytes != null && imageBytes.Length > 0)
					{
						imageBitmap = Android.Graphics.BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
					}
				}

				return imageBitmap;
				
			}catch{
				return null;
			}
			

		}


	}
}
