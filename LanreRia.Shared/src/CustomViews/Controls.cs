/*
 * Small controls the pages and views use: buttons, a picker, a page with a back button, the menu's cell and a circle
 * member's avatar.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class ImageButton : Button { }

    /// <summary>A button on the app's tint colour.</summary>
    public class CButtonBg : Button
    {
        public CButtonBg()
        {
            BackgroundColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor();
            TextColor = Color.White;
        }
    }

    /// <summary>A button with a border in the app's tint colour.</summary>
    public class CButtonBorder : Button
    {
        public CButtonBorder()
        {
            BorderColor = Helpers.Color.APP_TINT_COLOR.ToFormsColor();
            BorderWidth = 1;
        }
    }

    public class CPicker : Picker { }

    /// <summary>A page reached from another, left with the back button.</summary>
    public class BackPage : ContentPage { }

    public class LightTextCell : ImageCell
    {
        public LightTextCell()
        {
            TextColor = Color.Black;
        }
    }

    /// <summary>A circle member's avatar on the map.</summary>
    public class CFriend : CircleImage
    {
        public string UserName { get; set; }
        public int UserId { get; set; }
    }
}
