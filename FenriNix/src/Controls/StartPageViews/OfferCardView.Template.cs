/*
 * Builds the offer card's layout in code: a grid with image, heading and body rows, all bound to
 * the item's Data object, plus a tap that opens the offer's link. The constructor in
 * OfferCardView.cs creates its content from CreateOfferCardTemplate once, and
 * CreateOfferCardCellTemplate wraps a whole OfferCardView in a ViewCell for list use.
 */
namespace FenriNix.Controls.StartPageViews
{
    using FFImageLoading.Cache;
    using FFImageLoading.Forms;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    using FenriNix.Controls.StartPageViews;
    using FenriNix.ViewModels.Flights;

    /// <inheritdoc />
    public partial class OfferCardView : ContentView
    {
        private static DataTemplate CreateOfferCardCellTemplate()
        {
            return new DataTemplate(() => new ViewCell { View = new OfferCardView() });
        }

        private DataTemplate CreateOfferCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(10, 0, 10, 15) };

                // Tapping anywhere on the card runs Data.OpenLinkCommand with Data.LinkUrl as its
                // parameter.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, "Data.OpenLinkCommand");
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Data.LinkUrl");
                grid.GestureRecognizers.Add(tap);

                // Three auto-height rows, one each for image, heading and body, each sized to its
                // content.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // A fixed height of 180 filled edge to edge with AspectFill, cached on disk,
                // retried three times and faded in over 125 ms.
                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    CacheType = CacheType.Disk,
                    DownsampleToViewSize = false,
                    FadeAnimationDuration = 125,
                    FadeAnimationEnabled = true,
                    HeightRequest = 180,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsOpaque = true,
                    MinimumHeightRequest = 180,
                    RetryCount = 3,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                };
                Grid.SetColumn(image, 0);
                AutomationProperties.SetIsInAccessibleTree(image, true);
                // The image URL also serves as the image's accessibility name.
                image.SetBinding(AutomationProperties.NameProperty, "Data.MainImageUrl");
                image.SetBinding(CachedImage.SourceProperty, "Data.MainImageUrl");
                grid.Children.Add(image);

                var heading = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                Grid.SetRow(heading, 1);
                // The heading style is looked up in this view's resources first, then in the
                // application's; the second lookup runs only if the first finds nothing, and with
                // neither the label keeps its default style.
                if (Resources.TryGetValue("TraficalBlueToWhiteLabel", out object headingStyle)
                    || (Application.Current != null && Application.Current.Resources.TryGetValue("TraficalBlueToWhiteLabel", out headingStyle)))
                {
                    heading.Style = (Style)headingStyle;
                }

                heading.SetBinding(Label.TextProperty, "Data.MainHeading");
                grid.Children.Add(heading);

                var body = new Label
                {
                    Margin = new Thickness(0, -6, 0, 8),
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                Grid.SetRow(body, 2);
                body.SetBinding(Label.TextProperty, "Data.MainBody");
                // A dynamic resource, so the colour follows when App swaps the theme dictionaries.
                body.SetDynamicResource(Label.TextColorProperty, "BGGreen");
                grid.Children.Add(body);

                return grid;
            });
        }
    }
}
