/*
 * Builds a safety-score form as a vertical stack: a tappable group header, one hidden-or-shown
 * question panel per evaluation group, a comment editor and a horizontal strip of photo
 * thumbnails. The constructor creates the panels from the evaluation repositories through
 * LoadContent and shows only the first; ShowListGroupEva later swaps which single panel is visible
 * and rewrites the header. LoadData pushes saved score details into every panel, and ClearContent
 * resets panels, comment and photos. GetSafetyScore reads the panels, comment, an app setting and
 * the photo strip back into one new SafetyScoreModels, while BtnAttach_Clicked and AddPhoto feed
 * that strip from the camera or gallery.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using LanreRia.Models;
using LanreRia.Services;
using System.Threading.Tasks;
using System.IO;
using LanreRia.Services.Resources;
using LanreRia.Shared.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using LanreRia.Shared.Helpers;
using Color = Xamarin.Forms.Color;

namespace LanreRia.Shared.CustomViews
{
    /// <summary>
    /// A form view that must be given the page it sits on, because that page is the one used to
    /// show the attachment action sheet.
    /// </summary>
    public class CSafetyScore : StackLayout
    {


        public Label lblReview;
        public Label lblAttach;
        public Label lblEvaGroup;
        public Image btnSelectEvaGroup;
        public Image btnAddAttach;
        /// <summary>
        /// Replaced by a new model on every GetSafetyScore call, so it holds only the result of the
        /// last call.
        /// </summary>
        public SafetyScoreModels SafetyScore = new SafetyScoreModels();
        public StackLayout stackContent;
        public List<CEvaluationGroup> cEvaluationGroups = new List<CEvaluationGroup> ();
        /// <summary>
        /// Filled in LoadContent with group names in the same order as cEvaluationGroups.
        /// </summary>
        string[] EvaGroup = new string[]{ };
        ContentPage _page;
        string title = AppResource.CSafetyScore_title;
        CameraViewModel cameraViewModel = new CameraViewModel();
        public List<AttachmentModels> Attachments = new List<AttachmentModels>();
        /// <summary>
        /// The same list instance is cleared and refilled on each GetSafetyScore call and assigned
        /// as the result's Attachments.
        /// </summary>
        List<AttachmentModels> Photos = new List<AttachmentModels>();
        public ExtendedEditor txtComment;
        public StackLayout stackPhoto;
        EvaluationGroupRepository evaluationGroupRepository;
        EvaluationRepository evaluationRepository;
        public string GooglePlaceId { get; set; }
        public CSafetyScore(ContentPage page)
        {
            _page = page;
            lblEvaGroup = new Label() { FontAttributes = FontAttributes.Bold, Text = title+ AppResource.CSafetyScore_lblEvaGroup, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Black };
            btnSelectEvaGroup = new Image() { HorizontalOptions = LayoutOptions.EndAndExpand, WidthRequest = 20, HeightRequest = 20, Source = "list", IsVisible = false };
            txtComment = new ExtendedEditor() { Placeholder = AppResource.CSafetyScore_txtComment, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.StartAndExpand, HeightRequest = 60 ,Font = Font.Default};
            // One recognizer is attached to both the header label and the list icon, so tapping
            // either one runs BtnSelectEvaGroup_Clicked.
            var _tapBtn = new TapGestureRecognizer
            {
                TappedCallback = (v, o) =>
                {
                    BtnSelectEvaGroup_Clicked();
                },
                NumberOfTapsRequired = 1
            };
            btnSelectEvaGroup.GestureRecognizers.Add(_tapBtn);
            lblEvaGroup.GestureRecognizers.Add(_tapBtn);
            stackContent = new StackLayout();
            Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    lblEvaGroup,
                    btnSelectEvaGroup
                },
                Padding = new Thickness(0, 0, 10, 0),
                HeightRequest = 50
            });
            // Must follow the creation of stackContent, because LoadContent adds each group panel
            // to it.
            LoadContent();
            Children.Add(stackContent);


            lblReview = new Label() { Text= AppResource.CSafetyScore_lblReview , VerticalOptions = LayoutOptions.StartAndExpand,
                 TextColor = Color.Black
             };

            lblAttach = new Label() { Text= AppResource.CSafetyScore_lblAttach , VerticalOptions = LayoutOptions.CenterAndExpand,
                 TextColor = Color.Black
            };
            btnAddAttach = new Image() { HorizontalOptions = LayoutOptions.Start, WidthRequest = 30, HeightRequest = 20, Source = "camera" };
            var _tapBtnAttach = new TapGestureRecognizer
            {
                TappedCallback = async (v, o) =>
                {
                    BtnAttach_Clicked();
                },
                NumberOfTapsRequired = 1
            };
            btnAddAttach.GestureRecognizers.Add(_tapBtnAttach);
            Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lblReview, txtComment} });
            stackPhoto = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            var stkPhotoMaster = new ScrollView() { HorizontalOptions = LayoutOptions.StartAndExpand, Orientation = ScrollOrientation.Horizontal, HeightRequest = 55, Padding = new Thickness(5, 5, 5, 0), Content = stackPhoto };
            Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { lblAttach,btnAddAttach, stkPhotoMaster } });
        }
        private void LoadContent()
        {
            evaluationGroupRepository = new EvaluationGroupRepository();
            evaluationRepository = new EvaluationRepository();
            // The array is sized from the repository count, so it has exactly one slot per group
            // index read below.
            EvaGroup = new string[evaluationGroupRepository.Count];
            for (int i = 0; i < evaluationGroupRepository.Count; i++)
            {
                var evagroup = evaluationGroupRepository[i];
                EvaGroup[i] = evagroup.Name;
                // Questions are matched to a group by GroupId; a group with no matching
                // evaluations still gets a panel.
                var evaluations = evaluationRepository.FindAll(x => x.GroupId == evagroup.GroupId);
                var groupEva = new CEvaluationGroup(evagroup.GroupId, evagroup.Name, evaluations);
                // Every panel starts hidden so that only the first one is shown below; with no
                // groups, no panel is shown at all.
                groupEva.IsVisible = false;
                cEvaluationGroups.Add(groupEva);
                stackContent.Children.Add(groupEva);
            }
            if (cEvaluationGroups.Count > 0)
            {
                cEvaluationGroups[0].IsVisible = true;
            }
        }
        /// <summary>
        /// If data or its detail list is null, nothing is loaded, but the Quality of Services group
        /// is still shown. Every panel gets the full detail list, not only the details for its own
        /// group.
        /// </summary>
        public void LoadData(LanreRia.Models.ud_BELRINOSafetyScore data)
        {
            if (data != null && data.ud_BELRINOSafetyScoreDetail != null)
            {
                foreach (CEvaluationGroup evaGroup in cEvaluationGroups)
                {
                    evaGroup.LoadData(data.ud_BELRINOSafetyScoreDetail.ToList());
                }
            }
            // Selects by exact name match, so if no group is named with this resource text, every
            // panel stays hidden.
            ShowListGroupEva(AppResource.EvaluationGroupRepository_QualityofServices);
        }
        public void SelectEvaGroup(string itemSelected)
        {            
            ShowListGroupEva(itemSelected);
        }
        async void BtnSelectEvaGroup_Clicked()
        {
            // Offers the group names; closing the sheet keeps the shown panel.
            var itemSelected = await _page.DisplayActionSheet(title, AppResource.CSafetyScore_btnCancel, null, EvaGroup);
            if (EvaGroup.Contains(itemSelected))
                ShowListGroupEva(itemSelected);
        }

        /// <summary>
        /// Clears the visible photo strip, comment and panels; the Attachments and Photos lists are
        /// not touched here.
        /// </summary>
        public void ClearContent()
        {
            stackPhoto.Children.Clear();
            txtComment.Text = "";
            foreach (CEvaluationGroup evaGroup in cEvaluationGroups)
            {
                evaGroup.ClearContent();
            }
        }
        /// <summary>
        /// Contains no await, so it runs to completion synchronously: it hides all panels, then
        /// shows the first whose GroupName equals itemSelected exactly.
        /// </summary>
        async void ShowListGroupEva(string itemSelected)
        {
            foreach (CEvaluationGroup evaGroup in cEvaluationGroups)
            {
                evaGroup.IsVisible = false;
            }
            lblEvaGroup.Text = title + itemSelected;
            var selectedGroup = cEvaluationGroups.FirstOrDefault(x => x.GroupName == itemSelected);
            if (selectedGroup != null)
            {
                selectedGroup.IsVisible = true;
            }

        }

        public SafetyScoreModels GetSafetyScore()
        {
            SafetyScore = new SafetyScoreModels();
            var score = new ud_BELRINOSafetyScore();
            score.ud_BELRINOSafetyScoreDetail = new List<ud_BELRINOSafetyScoreDetail>();
            foreach (var evaGroup in cEvaluationGroups)
            {
                var scoreDetail = evaGroup.ud_BELRINOSafetyScores;
                // Union drops items that the default equality comparer of the detail type treats
                // as equal. For example, 3 details from one group and 2 distinct details from
                // another give 5, but a detail object returned by two groups is kept once.
                score.ud_BELRINOSafetyScoreDetail = score.ud_BELRINOSafetyScoreDetail.Union(scoreDetail).ToList();
            }
            SafetyScore.SafetyScore = score;
            // The chained assignment puts the same place id on both the wrapper model and the
            // inner score record.
            SafetyScore.GooglePlaceId = SafetyScore.SafetyScore.GooglePlaceId = GooglePlaceId;
            // A null comment becomes an empty string, and leading and trailing whitespace is
            // removed.
            SafetyScore.Comment = (txtComment.Text ?? "").Trim();
            // Email2Org is set only when the setting key exists; otherwise it keeps the new
            // model's default. A stored value that is not a bool makes the cast throw
            // InvalidCastException.
            if (Xamarin.Forms.Application.Current.Properties.Keys.Contains(Constants.Setting_SafetyScore))
            {
                SafetyScore.Email2Org = (bool)Xamarin.Forms.Application.Current.Properties[Constants.Setting_SafetyScore];
            }
            Photos.Clear();
            // The loop casts every child to CPhoto, so any other kind of child in stackPhoto would
            // throw InvalidCastException; attachment order follows the strip's order.
            foreach (CPhoto image in stackPhoto.Children)
            {
                var attachSafety = new AttachmentModels();
                attachSafety.FileName = image.FileName;
                attachSafety.FileByte = image.FileByte;                
                Photos.Add(attachSafety);
            }
            SafetyScore.Attachments = Photos;

            return SafetyScore;
        }

        /// <summary>
        /// A photo is added only if the chosen action matches one of the two options and the view
        /// model ends up with a non-null ImageSource; closing the sheet does nothing.
        /// </summary>
        async void BtnAttach_Clicked()
        {
            string action = await _page.DisplayActionSheet(AppResource.CSafetyScore_lblAttach, AppResource.MapPageAndroid_btnClose, null, AppResource.CSafetyScore_TakeAPhoto, AppResource.CSafetyScore_ChooseFromGallery);
            if (action == AppResource.CSafetyScore_TakeAPhoto)
            {
                await cameraViewModel.TakePicture();
                if (cameraViewModel.ImageSource != null)
                {
                    AddPhoto(cameraViewModel.ImageSource, cameraViewModel.FileName, cameraViewModel.FileByte);
                }
            }
            else if (action == AppResource.CSafetyScore_ChooseFromGallery)
            {
                await cameraViewModel.SelectPicture();
                if (cameraViewModel.ImageSource != null)
                {
                    AddPhoto(cameraViewModel.ImageSource, cameraViewModel.FileName, cameraViewModel.FileByte);
                }
            }


        }

        /// <summary>
        /// Each photo becomes a 60 by 60 CPhoto appended to the end of the strip, carrying the file
        /// name and bytes that GetSafetyScore later reads.
        /// </summary>
        private void AddPhoto(ImageSource img, string FileName, byte[] FileByte)
        {
            var photo = new CPhoto(this,60, 60, null);
            photo.Photo.Source = img;
            photo.FileByte = FileByte;
            photo.FileName = FileName;
            stackPhoto.Children.Add(photo);
        }
        /// <summary>
        /// Decodes the image source into an Android Bitmap and re-encodes it, returning null if
        /// decoding yields no bitmap. A null type throws on ToLower.
        /// </summary>
        public async Task<byte[]> imageToByteArray(ImageSource imgSrc, string type)
        {
            StreamImagesourceHandler imgHandler = new StreamImagesourceHandler();
            // A default CancellationToken can never be cancelled, so the load cannot be stopped
            // once started.
            System.Threading.CancellationToken canceler = new System.Threading.CancellationToken();
            Bitmap bitmap = await imgHandler.LoadImageAsync(imgSrc, Forms.Context, canceler);
            if (bitmap != null)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // The ".png" check ignores case, and any other type falls back to JPEG at
                    // full quality, while Android ignores quality for lossless PNG.
                    if(type.ToLower() == ".png")
                        bitmap.Compress(Bitmap.CompressFormat.Png, 0, memory);
                    else
                        bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, memory);
                    return memory.ToArray();
                }
            }
                return null;
        }
    }
}
