/*
 * The app's colours. Pages name them Helpers.Color.APP_TINT_COLOR and Helpers.Color.Gray, so Color is a namespace of its
 * own here: a type named Color in LanreRia.Shared.Helpers would clash with Xamarin.Forms.Color in every page that
 * imports both. Pages that name Color.APP_TINT_COLOR with Color as Xamarin.Forms.Color reach it through ColorExtensions.
 */
namespace LanreRia.Shared.Helpers.Color
{
    public static class APP_TINT_COLOR
    {
        public static Xamarin.Forms.Color ToFormsColor() => Xamarin.Forms.Color.FromHex("ED1C24");
    }

    public static class Gray
    {
        public static Xamarin.Forms.Color ToFormsColor() => Xamarin.Forms.Color.Gray;
    }
}

namespace LanreRia.Shared.Helpers
{
    public static class ColorExtensions
    {
        extension(Xamarin.Forms.Color)
        {
            public static Xamarin.Forms.Color APP_TINT_COLOR => Color.APP_TINT_COLOR.ToFormsColor();
        }

        extension(Xamarin.Forms.Color color)
        {
            public Xamarin.Forms.Color ToFormsColor() => color;
        }
    }
}
