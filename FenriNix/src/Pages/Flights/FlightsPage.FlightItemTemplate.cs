/*
 * Builds, in code, the list cell for one flight: a ViewCell holding a three-column grid with the
 * time and flight id on the left, the destination, via stops and animated remarks in the middle,
 * and a favorite switch on the right. LoadDataTemplate builds the whole control tree on each call
 * and binds every control to the cell's BindingContext item. It depends on root being set first,
 * both for resource lookup through FindResource and for the switch's Toggled handler.
 */
using System;
using Prism.Navigation;
using FenriNix.Controls;
using FenriNix.Globalization;
using FenriNix.ViewModels.Flights;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.Flights
{
    public partial class FlightsPage : ContentPage
    {
        private sealed partial class FlightItemTemplate
        {
            /// <summary>
            /// Must be assigned before LoadDataTemplate runs; if it is null, the first FindResource
            /// call throws when it reads root.Resources.
            /// </summary>
            internal FlightsPage root;

            /// <summary>
            /// Returns a new ViewCell on every call, so each row gets its own controls, bindings
            /// and name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // A separate name scope per cell lets every row register the same name,
                // AnimatedRemarksLabel, without collisions.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    RowSpacing = 0,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                // The time column is fixed at 75 units, the middle column takes the remaining
                // width, and the last column sizes itself to the switch.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var timeStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };
                Grid.SetColumn(timeStack, 0);

                var scheduledTimeLabel = new Label { Style = (Style)FindResource("LargeHeadlineWhite") };
                scheduledTimeLabel.SetBinding(Label.TextProperty, "ScheduledTimeString");
                timeStack.Children.Add(scheduledTimeLabel);

                var flightIdLabel = new Label { Style = (Style)FindResource("SmallBoldLabel") };
                flightIdLabel.SetBinding(Label.TextProperty, "FlightId");
                timeStack.Children.Add(flightIdLabel);

                grid.Children.Add(timeStack);

                var destinationStack = new StackLayout
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0
                };
                Grid.SetColumn(destinationStack, 1);

                var remoteAirportLabel = new Label { Style = (Style)FindResource("LargeHeadlineWhite") };
                remoteAirportLabel.SetBinding(Label.TextProperty, "RemoteAirport");
                destinationStack.Children.Add(remoteAirportLabel);

                var viaLabel = new Label();
                // Visibility and the span's text both come from ViaDestinationsString, so the
                // label is shown or hidden according to the same value it displays.
                viaLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ViaDestinationsString", converter: (IValueConverter)FindResource("EmptyToFalseConverter")));
                viaLabel.Style = (Style)FindResource("SmallBoldLabel");

                // The text is built from the localized Via word, a literal space and a span bound
                // to the stops.
                var viaText = new FormattedString();
                viaText.Spans.Add(new Span { Text = Strings.Via });
                viaText.Spans.Add(new Span { Text = " " });
                var viaDestinationsSpan = new Span();
                viaDestinationsSpan.SetBinding(Span.TextProperty, "ViaDestinationsString");
                viaText.Spans.Add(viaDestinationsSpan);
                viaLabel.FormattedText = viaText;
                destinationStack.Children.Add(viaLabel);

                var remarksLabel = new AnimatedLabel();
                ((INameScope)nameScope).RegisterName("AnimatedRemarksLabel", remarksLabel);
                // The registered name is copied into StyleId only when no StyleId has been set
                // already.
                if (remarksLabel.StyleId == null)
                    remarksLabel.StyleId = "AnimatedRemarksLabel";
                remarksLabel.SetValue(AnimatedLabel.FontSizeProperty, 16d);
                remarksLabel.SetBinding(AnimatedLabel.LabelTextProperty, "CurrentActiveRemarksString");
                // The path "." passes the whole flight item to the converter, so the text colour
                // can depend on any of its properties.
                remarksLabel.SetBinding(AnimatedLabel.TextColorProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("FlightStatusConverter")));
                destinationStack.Children.Add(remarksLabel);

                grid.Children.Add(destinationStack);

                var favoriteSwitch = new Switch
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(favoriteSwitch, 2);
                // TwoWay mode writes the user's toggle back into IsFavorite on the item.
                favoriteSwitch.SetBinding(Switch.IsToggledProperty, "IsFavorite", BindingMode.TwoWay);
                // Dynamic resources make the switch pick up later changes to these colour entries.
                favoriteSwitch.SetDynamicResource(Switch.OnColorProperty, "Green");
                favoriteSwitch.SetDynamicResource(Switch.ThumbColorProperty, "GreytoneLight");
                // Every cell attaches to the page's handler, which runs whenever IsToggled
                // changes.
                favoriteSwitch.Toggled += root.Switch_Toggled;
                favoriteSwitch.WidthRequest = 60;
                grid.Children.Add(favoriteSwitch);

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Page resources take precedence over application resources. If a key is found in
            /// neither, the application dictionary's indexer throws KeyNotFoundException.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
