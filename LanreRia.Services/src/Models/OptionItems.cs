/*
 * The menu's entries. Name is the key RootPage matches to build or run an entry; Title is the text shown.
 */
using LanreRia.Services.Resources;
using Xamarin.Forms;

namespace LanreRia.Models
{
    /// <summary>
    /// Subclasses supply only Name and Title; Icon and IconSource are derived from Name.
    /// </summary>
    public abstract class OptionItem
    {
        public abstract string Name { get; }
        public abstract string Title { get; }
        /// <summary>
        /// The icon file comes from Name, not Title: "Circle Option" gives circle_option.png, "How
        /// To Use" gives how_to_use.png and "LogOut" gives logout.png.
        /// </summary>
        public virtual string Icon => Name.ToLower().Replace(" ", "_") + ".png";
        /// <summary>
        /// Each read of IconSource builds a new ImageSource from the file name.
        /// </summary>
        public ImageSource IconSource => ImageSource.FromFile(Icon);
        public bool Selected { get; set; }
    }

    public class AccountOptionItem : OptionItem
    {
        public override string Name => "Account";
        public override string Title => AppResource.Menu_account;
    }

    public class MapOptionItem : OptionItem
    {
        public override string Name => "Map";
        public override string Title => AppResource.Menu_map;
    }

    public class CircleOptionItem : OptionItem
    {
        public override string Name => "Circle Option";
        public override string Title => AppResource.SettingPage_circleOption;
    }

    /// <summary>The settings entry: RootPage builds "Settings" with the builder's BuildAlert.</summary>
    public class AlertOptionItem : OptionItem
    {
        /// <summary>
        /// Since Name is "Settings", this entry's icon is settings.png, whatever the class is
        /// called.
        /// </summary>
        public override string Name => "Settings";
        public override string Title => AppResource.Menu_setting;
    }

    public class HowToUseOptionItem : OptionItem
    {
        public override string Name => "How To Use";
        public override string Title => AppResource.Menu_HowToUser;
    }

    public class ShareOptionItem : OptionItem
    {
        public override string Name => "Share";
        public override string Title => AppResource.Menu_share;
    }

    public class LogOutOptionItem : OptionItem
    {
        public override string Name => "LogOut";
        public override string Title => AppResource.Menu_Logout;
    }
}
