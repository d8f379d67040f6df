/*
 * Offer card whose content is made in code from CreateOfferCardTemplate. The private properties
 * read the card's fields from a StartPageItemViewModel binding context and give null for any other
 * context.
 */
using Prism.Commands;
using FenriNix.ViewModels.Start;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls.StartPageViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferCardView : ContentView
    {
        public OfferCardView()
        {
            // CreateContent builds one grid; its bindings resolve against this view's
            // BindingContext once that is set.
            Content = (View)CreateOfferCardTemplate().CreateContent();
        }

        private DelegateCommand<string> OpenLink => (BindingContext as StartPageItemViewModel)?.Data?.OpenLinkCommand;
        private string LinkUrl => (BindingContext as StartPageItemViewModel)?.Data?.LinkUrl;
        private string ImageUrl => (BindingContext as StartPageItemViewModel)?.Data?.MainImageUrl;
        private string ImageUrlBW => (BindingContext as StartPageItemViewModel)?.Data?.MainImageUrl;
        private string Heading => (BindingContext as StartPageItemViewModel)?.Data?.MainHeading;
        private string Body => (BindingContext as StartPageItemViewModel)?.Data?.MainBody;
    }
}
