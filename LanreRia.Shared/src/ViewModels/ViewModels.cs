/*
 * The view models the pages bind: login fields, place suggestions for typed text, a circle's wall, the comment list
 * and a picked photo.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using LanreRia.Models;
using LanreRia.Services;
using LanreRia.Services.Models;
using Xamarin.Forms;

namespace LanreRia.Shared.ViewModels
{
    public class LoginViewModel
    {
        public LoginViewModel(INavigation navigation) { }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The kind of item SearchPage's suggestions stand for.</summary>
    public class Contact { }

    /// <summary>Suggestions for Input near Lat, Lng; LoadModelsCommand replaces Models with them.</summary>
    public class AutoCompleteViewModel<T>
    {
        public ObservableCollection<ResultTerm> Models { get; } = new ObservableCollection<ResultTerm>();
        public ResultTerm SelectedModel { get; set; }
        public string Input { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public ICommand LoadModelsCommand => new Command(async () =>
        {
            var input = Input;
            var results = string.IsNullOrWhiteSpace(input) ? new System.Collections.Generic.List<ResultTerm>() : await new PlaceService().AutoComplete(input, Lat, Lng);
            // A slower answer for older text is dropped.
            if (input != Input)
                return;
            Models.Clear();
            foreach (var item in results)
                Models.Add(item);
        });
    }

    /// <summary>The first page of CircleId's wall; LoadModelsCommand replaces Models with it.</summary>
    public class WallViewModel
    {
        public ObservableCollection<WallModels> Models { get; } = new ObservableCollection<WallModels>();
        public WallModels SelectedModel { get; set; }
        public string CircleId { get; set; }
        public ICommand LoadModelsCommand => new Command(async () =>
        {
            var page = await new WallService().GetWall(CircleId, true, null, Helpers.Constants.PageLimit);
            Models.Clear();
            foreach (var item in page)
                Models.Add(item);
        });
    }

    public class CommentViewModel { }

    /// <summary>A photo taken or picked through the device's media picker.</summary>
    public class CameraViewModel
    {
        public ImageSource ImageSource { get; private set; }
        public string FileName { get; private set; }
        public byte[] FileByte { get; private set; }

        public Task TakePicture() => Load(picker => picker.TakePhotoAsync());

        public Task SelectPicture() => Load(picker => picker.SelectPhotoAsync());

        async Task Load(Func<IMediaPicker, Task<MediaFile>> pick)
        {
            ImageSource = null;
            var file = await pick(DependencyService.Get<IDeviceService>().MediaPicker);
            if (file == null)
                return;
            using (var memory = new MemoryStream())
            {
                await file.Source.CopyToAsync(memory);
                FileByte = memory.ToArray();
            }
            FileName = Path.GetFileName(file.Path);
            var bytes = FileByte;
            ImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
        }
    }
}
