/*
 * A base page that takes a wall view model and makes it the binding context.
 */
using Xamarin.Forms;

namespace LanreRia.Shared.Pages
{
    public class ListPageBase : ContentPage
    {
        public ListPageBase(ViewModels.WallViewModel viewModel)
        {
            BindingContext = viewModel;
        }
    }
}
