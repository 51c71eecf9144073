/*
 * Subclasses ImageCell with an empty constructor, so it behaves as a plain ImageCell.
 */
using Xamarin.Forms;

namespace LanreRia.Shared.CustomViews
{
    public class ListTextCell : ImageCell {
        public ListTextCell() {

        }
    }
}
