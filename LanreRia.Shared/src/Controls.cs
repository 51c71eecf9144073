/*
 * Controls that pages name with only LanreRia.Shared around them, beside Xamarin.Forms types of the same name.
 */
namespace LanreRia.Shared
{
    public class ExtendedLabel : XLabs.Forms.Controls.ExtendedLabel { }

    public class ExtendedEditor : XLabs.Forms.Controls.ExtendedEditor { }

    /// <summary>A check box whose state is Checked.</summary>
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public bool Checked
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }
    }

    /// <summary>The custom button for pages that import both CustomViews and Xamarin.Forms.</summary>
    public class ImageButton : CustomViews.ImageButton { }
}
