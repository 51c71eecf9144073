/*
 * A photo thumbnail. One that came from the server (FilePath set) opens PhotoDetailPage when tapped.
 */
using LanreRia.Shared.Pages;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class CPhoto : StackLayout
    {
        public CPhoto(CSafetyScore safetyScore, int width, int height, Page page)
        {
            // The fixed width and height, together with AspectFill, crop the picture to fill the
            // thumbnail.
            Photo = new Image { WidthRequest = width, HeightRequest = height, Aspect = Aspect.AspectFill };
            Children.Add(Photo);
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                TappedCallback = async (v, o) =>
                {
                    // FilePath is read at tap time, so setting it after construction still enables
                    // the tap. A photo holding only FileName and FileByte, or one built without a
                    // page, ignores taps.
                    if (page != null && FilePath != null)
                        await page.Navigation.PushAsync(new PhotoDetailPage(FilePath));
                }
            });
        }

        public Image Photo { get; }
        public string FileName { get; set; }
        public byte[] FileByte { get; set; }
        public string FilePath { get; set; }
    }
}
