/*
 * Event arguments carrying a Xamarin.Forms ImageSource that is fixed at construction.
 */
namespace LanreRia.Services
{
    using System;
    using Xamarin.Forms;

    public class ImageSourceEventArgs : EventArgs
    {
        public ImageSourceEventArgs(ImageSource imageSource)
        {
            // Rejects null up front, so handlers can use ImageSource without checking it.
            if (imageSource == null)
            {
                throw new ArgumentNullException("imageSource");
            }

            ImageSource = imageSource;
        }

        public ImageSource ImageSource { get; private set; }
    }
}
