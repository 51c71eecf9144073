/*
 * Derives from ListView and adds no behavior beyond the base constructor.
 */
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class StripedListView : ListView
    {
        public StripedListView() : base()
        {
        }
    }
}
