using System;
using System.Linq;
using FenriNix.ViewModels.Start;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        public StartPage()
        {
            InitializeComponent();

            var vm = BindingContext as StartPageViewModel;

            // These hooks let the view model scroll the list without holding a reference to the
            // page.
            vm.ScrollToItemHook = new Action<object, bool>(ScrollToItem);
            // A ListView scrolls to rows, not to points: the top, else the last row that appeared
            vm.ScrollToPositionHook = (x, y, animated) => ScrollToItem(y <= 0 ? vm.Items.FirstOrDefault() : vm.LastItemToAppear, animated);
        }

        void ScrollToItem(object item, bool animated)
        {
            // Null happens when the list is empty or no row has appeared yet; nothing scrolls
            // then.
            if (item != null)
                StartPageList.ScrollTo(item, ScrollToPosition.Start, animated);
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var vm = BindingContext as StartPageViewModel;
            // IndexOf gives -1 when the item is not a StartPageItemViewModel or not in Items.
            vm?.ItemAppearingCommand.Execute(vm.Items.IndexOf(e.Item as StartPageItemViewModel));
        }
    }
}
