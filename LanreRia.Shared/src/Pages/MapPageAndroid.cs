/*
 * Builds an Android map screen in code. A CustomMapView fills an AbsoluteLayout, with a footer of
 * circle-friend avatars and an alert button at the bottom, and a hidden place-detail panel laid
 * over the whole map. Tapping the map or a marker runs LoadPlaceByLatLng, which recenters the map,
 * drops a pin, runs a nearby search and picks a place. It then hands that place to LoadDataPlace,
 * which saves the location, fills the labels and loads scores and comments before the panel is
 * shown. The three category icons switch the scoring group and summary, while the nearby-search
 * task kept in rootObject feeds the place list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;
using LanreRia.Shared.Helpers;
using Xamarin.Forms.Maps;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using LanreRia.Services.Models;
using LanreRia.Shared.CustomViews;
using LanreRia.Services;
using LanreRia.Models;
using LanreRia.Shared.ViewModels;
using LanreRia.Services.Resources;
using ImageCircle.Forms.Plugin.Abstractions;

namespace LanreRia.Shared.Pages
{
	public class MapPageAndroid : ContentPage
	{
		/// <summary>
		/// Map control; this page gives it Places, SearchType and Direction and listens to its map
		/// and marker click events.
		/// </summary>
		CustomMapView mapv;

		/// <summary>
		/// Pin for the last selected position; AddSelectPin removes it before adding a new one, so
		/// at most one selection pin is on the map.
		/// </summary>
		Pin selectedPin;
		/// <summary>
		/// Latest position reported by the location service, used as the start point for
		/// directions; the starting values only center the map until a fix arrives.
		/// </summary>
		double lat = 21;
		double lng = 105;
		private MapFragment _mapFragment;
		/// <summary>
		/// Last nearby-search task; BtnSearch_Clicked and the picker read its Result, which blocks
		/// until that search ends.
		/// </summary>
		private Task<RootObject> rootObject;
		/// <summary>
		/// Category shown in the summary: 1 service, 2 facilities, 3 harassment; it is reused to
		/// reload the summary after a successful send.
		/// </summary>
		int scoreSummary = 1;
		/// <summary>
		/// Place shown in the detail panel and used as the directions destination.
		/// </summary>
		private Result currentPlace;
		/// <summary>
		/// Set when places of a type are handed in, so that the next appearance, the return from
		/// the search page, keeps them instead of loading the history.
		/// </summary>
		bool keepPlaces;

		/// <summary>
		/// First location fix, kept once set; both being 0 means no fix has arrived yet, and
		/// BtnLocateTapped_Tapped recenters on it.
		/// </summary>
		double fLat, fLng;

		ILocationService loc;
		StackLayout stack, stackPlaceInfo;
		Entry txtPlaceName;
		Picker placePicker;
		AbsoluteLayout abso;

		ScrollView scrollViewFriend;

		Label lblPlaceName, lblPAddress, lblPType;
		ImageSource imgPPlace;
		ImageCell imgPlace;
		Xamarin.Forms.Image btnSearch;
		Button buttonClose;
		Button buttonSend;
		Button buttonDirection;
		StackLayout bottom;
		CSafetyScore safetyScore;
		CComment comment;
		CSafetyScoreSummary safetyScoreSummary;
		StackLayout tableView;

		StackLayout stackFooter;
		StackLayout header;

		CircleImage btnAlert;
		CircleImage btnLocate;

		Xamarin.Forms.Image btnService, btnFacility, btnHarassment;
		ActivityIndicator ai;

		private ScrollView scrollView;
		CircleImage imgAddFriend;
		StackLayout stackRootFriend;

		private MasterPage _mainPage;

		/// <summary>
		/// Creates the controls that the constructor and LoadPlace later put into layouts, so it
		/// must run first. The activity indicator binds IsVisible to this page's IsBusy, which
		/// ButtonSend_Clicked turns on around the post.
		/// </summary>
		void InitializeComponent()
		{
			btnSearch = new Xamarin.Forms.Image
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				WidthRequest = 20,
				HeightRequest = 20,
				Source = "list"
			};
			var tapRecognizer = new TapGestureRecognizer()
			{
				TappedCallback = (v, o) =>
				{
					BtnSearch_Clicked();
				},
				NumberOfTapsRequired = 1
			};
			btnSearch.GestureRecognizers.Add(tapRecognizer);

			lblPlaceName = new Label()
			{ 	
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black
			};

			lblPType = new Label() 
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black
			};

			lblPAddress = new Label()
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Black
			};

			btnService = new Xamarin.Forms.Image
			{
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Source = ImageSource.FromFile("ss_quality_of_services"),
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var services = new TapGestureRecognizer();
			services.Tapped += BtnService_Clicked;
			btnService.GestureRecognizers.Add(services);

			btnFacility = new Xamarin.Forms.Image
			{
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Source = ImageSource.FromFile("ss_conditions_facilities_d"),
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var facilities = new TapGestureRecognizer();
			facilities.Tapped += BtnFacility_Clicked;
			btnFacility.GestureRecognizers.Add(facilities);

			btnHarassment = new Xamarin.Forms.Image
			{
				HeightRequest = 50,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Source = ImageSource.FromFile("ss_harassment_d"),
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var harassment = new TapGestureRecognizer();
			harassment.Tapped += BtnHarassment_Clicked;
			btnHarassment.GestureRecognizers.Add(harassment);

			safetyScore = new CSafetyScore(this);

			var vmComment = new CommentViewModel();
			comment = new CComment(vmComment, this) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

			safetyScoreSummary = new CSafetyScoreSummary(this);

			buttonClose = new CButtonBg { Text = AppResource.MapPageAndroid_btnClose, HorizontalOptions = LayoutOptions.FillAndExpand};
			buttonClose.Clicked += ButtonClose_Clicked;

			buttonSend = new CButtonBg { Text = AppResource.MapPageAndroid_btnSend, HorizontalOptions = LayoutOptions.FillAndExpand };
			buttonSend.Clicked += ButtonSend_Clicked;

			buttonDirection = new CButtonBg { Text = AppResource.MapPageAndroid_btnDirection, HorizontalOptions = LayoutOptions.FillAndExpand };
			buttonDirection.Clicked += ButtonDirection_Clicked;

			bottom = new StackLayout() { Orientation = StackOrientation.Horizontal, Children =
				{
					buttonClose,
					buttonSend,
					buttonDirection
				}};

			stackFooter = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HeightRequest = 55,
				Padding = new Thickness(0, 0, 5, 5)
			};
			btnAlert = new CircleImage
			{
				Source = "btn_alert.png",
				Aspect = Aspect.AspectFit,
				BorderColor = Color.White,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HeightRequest = 60,
				WidthRequest = 60 	,
				BorderThickness = 5
			};
			var showAlert = new TapGestureRecognizer()
			{
				TappedCallback = (v, o) => 
				{
					_mainPage.Root.ShowAlertPage();
				},
				NumberOfTapsRequired = 1
			};
			btnAlert.GestureRecognizers.Add(showAlert);


			ai = new ActivityIndicator()
			{
				IsRunning = true,
				IsEnabled = true,
				BindingContext = this
			};
			ai.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
		}

		/// <summary>
		/// Recenters on the first location fix with a 0.3-mile radius.
		/// </summary>
		private void BtnLocateTapped_Tapped(object sender, EventArgs e)
		{
			mapv.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(fLat, fLng), Distance.FromMiles(0.3)));
		}

		/// <summary>
		/// Shows the chosen category's icon in its active image and the other two in their "_d"
		/// variants; an unknown key leaves all three unchanged.
		/// </summary>
		void setActiveImageSafetyScore(string safetyScore)
		{
			switch (safetyScore)
			{
				case "Service":
					btnService.Source = ImageSource.FromFile("ss_quality_of_services");
					btnFacility.Source = ImageSource.FromFile("ss_conditions_facilities_d");
					btnHarassment.Source = ImageSource.FromFile("ss_harassment_d");
					break;
				case "Facility":
					btnService.Source = ImageSource.FromFile("ss_quality_of_services_d");
					btnFacility.Source = ImageSource.FromFile("ss_conditions_facilities");
					btnHarassment.Source = ImageSource.FromFile("ss_harassment_d");
					break;
				case "Harassment":
					btnService.Source = ImageSource.FromFile("ss_quality_of_services_d");
					btnFacility.Source = ImageSource.FromFile("ss_conditions_facilities_d");
					btnHarassment.Source = ImageSource.FromFile("ss_harassment");
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Each category handler sets the icon state, records the category number for later
		/// reloads, refreshes the summary for it and switches the scoring control to the matching
		/// evaluation group.
		/// </summary>
		void BtnHarassment_Clicked(object sender, EventArgs e)
		{
			setActiveImageSafetyScore("Harassment");
			scoreSummary = 3;
			safetyScoreSummary.LoadContent(scoreSummary);

			safetyScore.SelectEvaGroup(AppResource.EvaluationGroupRepository_Harassment);
		}

		void BtnFacility_Clicked(object sender, EventArgs e)
		{
			setActiveImageSafetyScore("Facility");
			scoreSummary = 2;
			safetyScoreSummary.LoadContent(scoreSummary);
			safetyScore.SelectEvaGroup(AppResource.EvaluationGroupRepository_Conditionsoffacilities);
		}

		void BtnService_Clicked(object sender, EventArgs e)
		{
			setActiveImageSafetyScore("Service");
			scoreSummary = 1;
			safetyScoreSummary.LoadContent(scoreSummary);
			safetyScore.SelectEvaGroup(AppResource.EvaluationGroupRepository_QualityofServices);
		}
		/// <summary>
		/// Order matters: InitializeComponent creates the controls, LoadMap creates mapv before it
		/// is added to abso, and LoadPlace adds the panel and indicator after the map and footer,
		/// so in the AbsoluteLayout they draw on top of them.
		/// </summary>
		public MapPageAndroid(MasterPage mainPage)
		{
			InitializeComponent();

			this.SetValue(TitleProperty, AppResource.Menu_map);

			_mainPage = mainPage;
			this.SetBinding(Page.IconProperty, "Icon");

			stack = new StackLayout { Spacing = 0 };
			abso = new AbsoluteLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

			LoadMap();
			// The proportional rectangle (0, 0, 1, 1) with AbsoluteLayoutFlags.All makes the map
			// fill the whole layout.
			abso.Children.Add(mapv, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			scrollViewFriend = new ScrollView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = ScrollOrientation.Horizontal,
				HeightRequest = 55,
				Padding = new Thickness(5, 5, 5, 0)
			};

			stackRootFriend = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, Orientation = StackOrientation.Horizontal };

			imgAddFriend = new CircleImage
			{
				Source = "img_carousel_add_member.png",
				Aspect = Aspect.AspectFit,
				BorderColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				BorderThickness = 5,
				HeightRequest = 50,
				WidthRequest = 50
			};
			stackRootFriend.Children.Add(imgAddFriend);
			stackFooter.Children.Add(stackRootFriend);
			stackFooter.Children.Add(btnAlert);
			// Full width and 14% of the height, placed by proportional position (1, 1) so it sits
			// at the bottom edge.
			abso.Children.Add(stackFooter, new Rectangle(1, 1, 1, .14), AbsoluteLayoutFlags.All);

			LoadPlace();
			stack.Children.Add(abso);

			Content = stack;
		}

		/// <summary>
		/// Measures the Haversine distance from the center pin to each other pin and keeps the
		/// largest. With no other pins the result is 0; pins 2 km and 5 km away return 5.
		/// </summary>
		double GetGreatestDistanceBetweenCenterPinAndOtherPinsInKilometers(Pin centerPin, IEnumerable<Pin> otherPins)
		{
			double greatestDistanceInKm = 0;
			var centerLatLon = new LatLon(centerPin.Position.Latitude, centerPin.Position.Longitude);

			otherPins.ToList()
			  .ForEach(p =>
			  {
				  var latLon = new LatLon(p.Position.Latitude, p.Position.Longitude);
				  var km = Haversine.GetDistanceKM(centerLatLon, latLon);
				  if (km > greatestDistanceInKm)
				  {
					  greatestDistanceInKm = km;
				  }
			  });

			return greatestDistanceInKm;
		}

		/// <summary>
		/// Creates the map at the starting lat/lng and subscribes to location updates. Every update
		/// refreshes lat/lng, but only the first one, while fLat and fLng are still 0, stores the
		/// shared Constants position and recenters at a 1-mile radius. Later updates therefore do
		/// not move the view.
		/// </summary>
		private void LoadMap()
		{
			mapv = new CustomMapView(
				MapSpan.FromCenterAndRadius(new Position(lat, lng), Distance.FromMiles(0.3)))
			{
				IsShowingUser = true,
				HeightRequest = 100,
				WidthRequest = 960,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// If resolving or starting the location service throws, the error is reported as a
			// warning and the map keeps its starting center.
			try
			{
				loc = DependencyService.Get<ILocationService>();
				loc.locationObtained += (object sender, ILocationEventArgs e) =>
				{
					lat = e.lat;
					lng = e.lng;
					if (fLat == 0 && fLng == 0)
					{
						Constants.CurrentLat = e.lat;
						Constants.CurrentLng = e.lng;
						fLat = e.lat;
						fLng = e.lng;
						mapv.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(fLat, fLng), Distance.FromMiles(1)));
					}
				};
				loc.ObtainMyLocation();
			}
			catch (Exception ex)
			{
				var dict = new Dictionary<string, string>();
				dict.Add("MapPage", "ObtainMyLocation");
				Insights.Report(ex, dict, Xamarin.Insights.Severity.Warning);
			}

			// Click handlers are attached after the try block, so they are wired even when
			// location setup fails.
			mapv.OnMapClick += Mapv_OnMapClick;
			mapv.OnMarkerClick += Mapv_OnMarkerClick;
		}

		/// <summary>
		/// Public entry point for choosing the circle to show; it starts the async loader without
		/// awaiting it.
		/// </summary>
		public void LoadData(Guid circleId)
		{
			LoadFriendInCircle(circleId);
		}

		/// <summary>
		/// Loads the circle's members, drops blocked ones and builds a row of tappable avatars. An
		/// empty Guid or a failed request leaves the list empty, so only the add-friend button is
		/// shown.
		/// </summary>
		private async void LoadFriendInCircle(Guid circleId)
		{
			List<objPeopleInCircle> peopleList = new List<objPeopleInCircle>();
			if (circleId != Guid.Empty)
			{
				try
				{
					peopleList = await new CircleUserService().GetPeopleInCircle(circleId);
					peopleList = peopleList.Where(x =>
					{
						if (x.IsBlocked)
						{
							return false;
						}
						return true;
					}).ToList();
				}
				catch (Exception ex)
				{
					Xamarin.Insights.Report(ex, Xamarin.Insights.Severity.Warning);
				}
			}

			var tapRecognizer = new TapGestureRecognizer()
			{
				TappedCallback = (v, o) =>
				{
					// The callback's first argument is the tapped view; this one recognizer is
					// shared by all avatars, so each tap reports its own CFriend.
					CFriend friend = (CFriend)v;
					ShowFriendDetail(friend.UserName);
				},
				NumberOfTapsRequired = 1
			};

			var tapRecognizer2 = new TapGestureRecognizer()
			{
				TappedCallback = async (v, o) =>
				{
					Console.WriteLine("Image clicked");
					await Navigation.PushAsync((new AddFriendPage(circleId) { Icon = "list.png" }));
				},
				NumberOfTapsRequired = 1
			};

			// Clearing first replaces the earlier tap handler, so add-friend opens AddFriendPage
			// for the circle from the latest call.
			imgAddFriend.GestureRecognizers.Clear();
			imgAddFriend.GestureRecognizers.Add(tapRecognizer2);

			StackLayout stackAvatars = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
			if (peopleList.Count > 0)
			{
				foreach (objPeopleInCircle people in peopleList)
				{
					var friend = new CFriend
					{
						Aspect = Aspect.AspectFit,
						BorderColor = Color.White,
						HorizontalOptions = LayoutOptions.Center,
						UserName = people.Name,
						BorderThickness = 5,
						UserId = people.UserId,
						HeightRequest = 50,
						WidthRequest = 50
					};
					if (!string.IsNullOrEmpty(people.AvatarUrl))
					{
						// A stored avatar value is joined to the avatar base path plus "Avatar/";
						// an empty or null value falls back to the bundled image.
						string url = LanreRia.Services.Helpers.Constants.AvatarUrl + "Avatar/" + people.AvatarUrl;
						friend.Source = ImageSource.FromUri(new Uri(url));
					}
					else
					{
						friend.Source = ImageSource.FromFile("avatar_boy.png");
					}
					friend.GestureRecognizers.Add(tapRecognizer);
					stackAvatars.Children.Add(friend);
				}
			}

			scrollViewFriend.Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { stackAvatars }, Spacing = 8 };
			stackRootFriend.Children.Add(scrollViewFriend);
		}

		private async void ShowFriendDetail(string UserName)
		{
			await DisplayAlert("", UserName, AppResource.Cancel);
		}

		/// <summary>
		/// Builds the place panel: name row with the list icon, type, address, category icons,
		/// summary, scoring control and comments in a scroll view, with the close, send and
		/// direction buttons below it. The panel starts hidden and covers the whole map when shown.
		/// </summary>
		private void LoadPlace()
		{
			stackPlaceInfo = new StackLayout();
			txtPlaceName = new Entry();
			placePicker = new CPicker()
			{
				Title = "Place",
				VerticalOptions = LayoutOptions.Start
			};
			placePicker.SelectedIndexChanged += PlacePicker_SelectedIndexChanged;

			var placeNameStack = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Children = { lblPlaceName, btnSearch }, Padding= new Thickness(0,10,10,10) };
			
			var vcPlaceType = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Children = {
					lblPType
				}
			};

			var vcPlaceAddress = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Children = {
					lblPAddress
				}
			};
			var separator = new BoxView { Color = Helpers.Color.APP_TINT_COLOR.ToFormsColor(), HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 };
			var safeScoreIcon = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { btnService, btnFacility, btnHarassment } };

			tableView = new StackLayout
			{
				Children ={
					placeNameStack,
					vcPlaceType,
					vcPlaceAddress,
					separator,
					safeScoreIcon,
					safetyScoreSummary,
					safetyScore,
					new BoxView { Color = Helpers.Color.APP_TINT_COLOR.ToFormsColor(), HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 1 },
					comment
				}
			};

			scrollView = new ScrollView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = ScrollOrientation.Vertical,
				BackgroundColor = Color.FromHex("#E8E8E8"),
				Content = new StackLayout
				{
					Orientation = StackOrientation.Vertical,
					Children ={
						tableView
					}
				},
				Padding = new Thickness(5, 5, 5, 5)
			};
			stackPlaceInfo.Children.Add(scrollView);
			var contactStack = new StackLayout
			{
				VerticalOptions = LayoutOptions.End,
				Children ={
					bottom
				}
			};
			stackPlaceInfo.Children.Add(contactStack);

			stackPlaceInfo.BackgroundColor = Color.FromHex("#E8E8E8");
			stackPlaceInfo.IsVisible = false;

			abso.Children.Add(stackPlaceInfo, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			// PositionProportional centers the indicator at (0.5, 0.5), while AutoSize keeps its
			// natural size.
			abso.Children.Add(ai, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
		}
		/// <summary>
		/// Passes the search results and their type to the map control; nothing here is awaited.
		/// </summary>
		public async void SearchPlaceByType(List<Result> result, String SearchType)
		{
			mapv.SearchType = SearchType;
			mapv.Places = result;
			keepPlaces = true;
		}

		public async void SearchMyPlace(List<Result> result)
		{
			mapv.Places = result;
		}
		/// <summary>
		/// Main path for a selected point: recenter at 1 mile, optionally pin it, run a nearby
		/// search with radius 200, choose the place, then fill and show the panel. A given
		/// placeResult is used as is and inserted first in the results, so the place list offers
		/// it. Any exception is reported together with the coordinates, and the panel is not shown.
		/// </summary>
		public async void LoadPlaceByLatLng(double Lat, double Lng, Result placeResult = null, bool AddPin = true)
		{
			try
			{
				
				mapv.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(Lat, Lng), Distance.FromMiles(1)));

				if (AddPin)
				{
					AddSelectPin(new Position(Lat, Lng));
				}

				// NearBySearch also stores this task in rootObject, and the place list reads it
				// later.
				var address = await NearBySearch(Lat, Lng);

				if (address != null)
				{
					if (placeResult != null)
					{
						currentPlace = placeResult;
						address.results.Insert(0, currentPlace);
					}
					else
					{
						// Without a given place, more than two results picks the second and
						// otherwise the first. For example, 5 results pick index 1 and 2 results
						// pick index 0; its full details are then fetched.
						if (address.results.Count > 2)
						{
							currentPlace = address.results[1];
						}
						else
						{
							currentPlace = address.results[0];
						}
						var placeDetail = await new PlaceService().PlaceDetail(currentPlace.place_id);
						currentPlace = placeDetail.result;
					}
				}
				// When the search returns null, currentPlace keeps its previous value and that
				// place is shown again; with no place yet, no panel opens.
				if (currentPlace != null)
				{
					LoadDataPlace(currentPlace);
					stackPlaceInfo.IsVisible = true;
				}
			}
			catch (Exception ex)
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add("LoadPlaceByLatLng", Lat.ToString() + " " + Lng.ToString());
				Insights.Report(ex, dict, Xamarin.Insights.Severity.Warning);
			}
		}

		/// <summary>
		/// Saves the place as a location record created by the current user. It shows the place's
		/// name, readable type and address, points the summary, scoring and comment controls at its
		/// place id, and loads the user's own score. The panel resets to the service icon and the
		/// service summary each time.
		/// </summary>
		private async void LoadDataPlace(Result item)
		{
			try
			{
				setActiveImageSafetyScore("Service");
				PlaceService sv = new PlaceService();
				var m = new ud_BELRINOLocation();

				m.CreatedBy = Constants.UserId;
				m.Name = item.name;
				m.GooglePlaceId = item.place_id;
				m.FormattedAddress = item.formatted_address;
				m.Latitude = item.geometry.location.lat;
				m.Longitude = item.geometry.location.lng;
				m.Vicinity = item.vicinity;
				m.Type = item.types[0];
				sv.Save(m);

				string Type = "";
				// The first type decides the label: a code found in the repository shows its name,
				// otherwise the raw code is shown.
				var typeObject = new PlaceTypeRepository().FirstOrDefault(x => x.code == item.types[0]);
				if (typeObject == null) { Type = item.types[0]; }
				else
				{
					Type = typeObject.name;
				}

				lblPlaceName.Text = item.name;
				lblPType.Text = Type;
				lblPAddress.Text = item.formatted_address;
				safetyScore.ClearContent();

				// All three controls get the same place id, so their loads target one place.
				comment.GooglePlaceId = safetyScoreSummary.GooglePlaceId = safetyScore.GooglePlaceId = item.place_id;
				scoreSummary = 1;
				safetyScoreSummary.LoadContent(scoreSummary);

				var mySafetyScore = await new SafetyScoreService().GetByUserAndLocation(Constants.UserId, item.place_id);
				safetyScore.LoadData(mySafetyScore);
				comment.LoadData();
			}
			catch (Exception ex)
			{
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add("MapPage", "LoadDataPlace");
				Insights.Report(ex, dict, Xamarin.Insights.Severity.Warning);
			}
		}

		private async void LoadPins(List<Result> Places)
		{
			mapv.Places = Places;
		}
		/// <summary>
		/// Keeps the search task in rootObject so the place list can reuse the same results without
		/// searching again.
		/// </summary>
		private Task<RootObject> NearBySearch(double lat, double lng, int radius = 200, string type = "all")
		{
			var serviceClient = new PlaceService();
			rootObject = serviceClient.NearBySearch(lat, lng, radius, type);
			return rootObject;
		}
		/// <summary>
		/// A map tap selects the tapped point, adds a pin and picks a place from the nearby search.
		/// </summary>
		private async void Mapv_OnMapClick(object sender, OnMapClickEventArgs e)
		{
			LoadPlaceByLatLng(e.Position.Latitude, e.Position.Longitude);
		}
		/// <summary>
		/// A marker tap fetches details for the marker's place id and passes them in, so that place
		/// is shown instead of one picked from the search.
		/// </summary>
		private async void Mapv_OnMarkerClick(object sender, OnMarkerClickEventArgs e)
		{
			var placeId = e.Place_Id;
			if (placeId != null)
			{
				var serviceClient = new PlaceService();
				var placeDetail = await serviceClient.PlaceDetail(placeId);
				LoadPlaceByLatLng(e.Position.Latitude, e.Position.Longitude, placeDetail.result);
			}
			else
			{
				PlaceService client = new PlaceService();
				var placeDetail = await client.PlaceDetail(placeId);
				LoadPlaceByLatLng(e.Position.Latitude, e.Position.Longitude, placeDetail.result);
			}
		}
		private void PlacePicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (placePicker.Items.Count > 0)
			{
				int selectedIndex = placePicker.SelectedIndex;
				var mapSearch = rootObject.Result.results[selectedIndex];
			}
		}
		/// <summary>
		/// Reverse-geocodes the position for the pin label, then removes the previous selection pin
		/// and adds the new one.
		/// </summary>
		public async Task AddSelectPin(Position position)
		{
			var Address = await GetAddress(position);
			mapv.Pins.Remove(selectedPin);
			selectedPin = new Pin
			{
				Type = PinType.Place,
				Position = new Position(position.Latitude, position.Longitude),
				Label = Address ?? "",
			};
			mapv.Pins.Add(selectedPin);
		}

		/// <summary>
		/// Returns only the first geocoder line with newlines turned into ", ", so "A\nB" becomes
		/// "A, B", or null when there are no lines.
		/// </summary>
		public static async Task<string> GetAddress(Position position)
		{
			IEnumerable<string> approximateLines = await new Geocoder().GetAddressesForPositionAsync(position);

			foreach (string line in approximateLines)
			{
				return line.ToString().Replace("\n", ", ");
			}
			return null;
		}

		/// <summary>
		/// Only hides the panel; the map and the selection pin stay.
		/// </summary>
		void ButtonClose_Clicked(object sender, EventArgs e)
		{
			stackPlaceInfo.IsVisible = false;
		}
		void VcPlaceName_Tapped(object sender, EventArgs e)
		{
			BtnSearch_Clicked();
		}
		/// <summary>
		/// Lists the names from the last nearby search in an action sheet, and picking one loads
		/// it; Close or dismissing does nothing. Names are matched with First, so when two places
		/// share a name, both entries load the first one.
		/// </summary>
		async void BtnSearch_Clicked()
		{
			string[] Places = new string[rootObject.Result.results.Count];
			for (int i = 0; i < rootObject.Result.results.Count; i++)
			{
				Places[i] = rootObject.Result.results[i].name;
			}
			string item = await DisplayActionSheet(AppResource.MapPageAndroid_titlePlace, AppResource.MapPageAndroid_btnClose, null, Places);
			if (item != null && item != AppResource.MapPageAndroid_btnClose)
			{
				currentPlace = rootObject.Result.results.First(x => x.name == item);
				LoadDataPlace(currentPlace);
			}
		}

		/// <summary>
		/// Asks whether the score is public or private; cancelling does nothing. The scoring
		/// control's model is posted while IsBusy shows the indicator. On success, ErrorCode
		/// PENDING shows a pending notice and NONE offers to open RequestAttachPage. Any other code
		/// counts as saved: the comment text and photos are cleared, summary and comments reload
		/// for the current category, and the answer about updates is sent as status 1 for yes or 2
		/// for no. The history pins then reload.
		/// </summary>
		async void ButtonSend_Clicked(object sender, EventArgs e)
		{
			string action = await DisplayActionSheet(AppResource.MapPageAndroid_WhoShouldSeeThis, AppResource.Cancel, null, AppResource.MapPageAndroid_Public, AppResource.MapPageAndroid_OnlyMe);

			if (action == AppResource.MapPageAndroid_Public || action == AppResource.MapPageAndroid_OnlyMe)
			{
				var model = safetyScore.GetSafetyScore();
				if (action == AppResource.MapPageAndroid_Public)
				{
					model.IsPrivate = false;
				}
				else if (action == AppResource.MapPageAndroid_OnlyMe)
				{
					model.IsPrivate = true;
				}

				SafetyScoreService sv = new SafetyScoreService();
				this.IsBusy = true;
				ResponseResult resp = await sv.Post(model);
				this.IsBusy = false;
				if (resp.IsSuccess)
				{
					try
					{
						if (resp.ErrorCode == "PENDING")
						{
							await this.DisplayAlert("", AppResource.RequestAttachPage_PendingMessage, AppResource.OK);
						}
						else if (resp.ErrorCode == "NONE")
						{
							bool answer = await DisplayAlert("", AppResource.Request_Title, AppResource.Yes, AppResource.No);
							if (answer)
							{
								RequestAttachPage request = new RequestAttachPage();
								await this.Navigation.PushAsync(request);
							}
						}
						else
						{
							safetyScore.txtComment.Text = "";
							safetyScore.stackPhoto.Children.Clear();
							safetyScoreSummary.LoadContent(scoreSummary);
							comment.LoadData();
							var status = await DisplayAlert(AppResource.MapPageAndroid_thankyou, AppResource.MapPageAndroid_updateScoring, AppResource.Yes, AppResource.No);
							LocationUserEmailModels emailModel = new LocationUserEmailModels();
							if (status)
								emailModel.Status = 1;
							else
								emailModel.Status = 2;

							emailModel.GooglePlaceId = model.GooglePlaceId;
							new LocationUserEmailService().Post(emailModel);
							LoadHistory();
						}
					}
					catch (Exception ex)
					{
						this.IsBusy = false;
						var dict = new Dictionary<string, string>();
						dict.Add("MapPage", "ButtonSend_Clicked");
						Insights.Report(ex, dict, Xamarin.Insights.Severity.Warning);
					}
				}
				model = null;
				resp = null;
			}

		}

		/// <summary>
		/// Builds a route request from the latest reported position to the shown place and hands it
		/// to the map through Direction.
		/// </summary>
		async void ButtonDirection_Clicked(object sender, EventArgs e)
		{
			Result myplace = new Result();
			myplace.geometry = new Geometry();
			myplace.geometry.location = new Location();
			myplace.geometry.location.lat = lat;
			myplace.geometry.location.lng = lng;
			FromTo fromTo = new FromTo();
			fromTo.From = myplace;
			fromTo.To = currentPlace;
			mapv.Direction = fromTo;
		}

		/// <summary>
		/// Re-applies resource texts. The scoring control is rebuilt in its old slot in tableView
		/// for the same place, which drops any unsent input, and the button and comment titles are
		/// reset.
		/// </summary>
		public void refreshControl()
		{
			safetyScoreSummary.refreshControl();

			// The index is read before removal, so the new control lands in the same slot.
			int index = tableView.Children.IndexOf(safetyScore);
			tableView.Children.Remove(safetyScore);
			safetyScore = new CSafetyScore(this) { GooglePlaceId = safetyScore.GooglePlaceId };
			tableView.Children.Insert(index, safetyScore);

			comment.lblTitle.Text = AppResource.Comment_allReviews;

			buttonClose.Text = AppResource.MapPageAndroid_btnClose;
			buttonDirection.Text = AppResource.MapPageAndroid_btnDirection;
			buttonSend.Text = AppResource.MapPageAndroid_btnSend;
			UpdateChildrenLayout();
		}

		/// <summary>
		/// Fetches the user's score history and shows it as map places.
		/// </summary>
		private async void LoadHistory()
		{
			List<ud_BELRINOSafetyScoreHistory_GetByUser_Result> results = new List<ud_BELRINOSafetyScoreHistory_GetByUser_Result>();
			results = await new SafetyScoreService().GetHistoryByUser(null, 200);
			Console.WriteLine("GetHistoryByUser " + results.Count);
			BindingHistory(results);
		}

		/// <summary>
		/// History reloads each time the page appears, replacing whatever places the map was
		/// showing, except on the return from a search by type.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			if (!keepPlaces)
				LoadHistory();
			keepPlaces = false;
		}

		/// <summary>
		/// Marks the map as showing history and turns each entry that has a latitude, a longitude
		/// and a place name into a minimal Result with location, name and place id. Entries missing
		/// any of these are skipped, and the new list replaces mapv.Places.
		/// </summary>
		public void BindingHistory(List<ud_BELRINOSafetyScoreHistory_GetByUser_Result> results)
		{
			mapv.SearchType = "HISTORY";
			List<Result> Places = new List<Result>();
			foreach (ud_BELRINOSafetyScoreHistory_GetByUser_Result item in results)
			{
				if (item.Latitude.HasValue)
				{
					if (item.Longitude.HasValue && item.PlaceName != null)
					{
						Result place = new Result();
						place.geometry = new Geometry();
						place.geometry.location = new Location();
						place.geometry.location.lat = (double)item.Latitude;
						place.geometry.location.lng = (double)item.Longitude;
						place.name = item.PlaceName;
						place.place_id = item.GooglePlaceId;
						Places.Add(place);
					}
				}
			}
			mapv.Places = Places;
		}
	}
}
