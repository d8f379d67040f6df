/*
 * Builds the "More" page's view tree in code rather than XAML. The page takes its view model from
 * a locator and sends the Appearing event to that view model's command. Below a header, a
 * scrolling list holds two three-item link rows, contact entries and a settings entry. The helper
 * methods create separators, link grids and tap recognizers whose command bindings are resolved by
 * path against the page's inherited binding context. Styles and colours are looked up through
 * GetStaticResource, which checks the page's resources before the application's.
 */
using Prism.Behaviors;
using FenriNix.Controls;
using FenriNix.Globalization;
using FenriNix.ViewModels;
using FenriNix.ViewModels.More;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            SetBinding(BindingContextProperty, new Binding(nameof(ViewModelLocator.MorePageViewModel), source: ViewModelLocator.Instance));
            SetValue(CompressedLayout.IsHeadlessProperty, true);

            var appearingBehavior = new EventToCommandBehavior
            {
                EventName = "Appearing",
                CommandParameter = ""
            };
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(nameof(MorePageViewModel.OnAppearingCommand)));
            Behaviors.Add(appearingBehavior);

            var rootGrid = new Grid { Padding = new Thickness(15) };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var header = new TalsarioHeader();
            Grid.SetRow(header, 0);
            header.SetBinding(BindingContextProperty, new Binding("."));
            header.SetValue(TalsarioHeader.IsBottomSeparatorVisibleProperty, true);
            rootGrid.Children.Add(header);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Vertical
            };
            Grid.SetRow(scrollView, 1);

            var content = new StackLayout { Orientation = StackOrientation.Vertical };

            var topSeparator = CreateSeparator(new Thickness(0, 11, 0, 0));
            topSeparator.IsVisible = false;
            content.Children.Add(topSeparator);

            var atTheAirportLabel = new Label
            {
                Style = (Style)GetStaticResource("StartPageMediumLabel"),
                Text = Strings.AtTheAirport
            };
            atTheAirportLabel.SetDynamicResource(Label.TextColorProperty, "PetrolBlue");
            content.Children.Add(atTheAirportLabel);

            content.Children.Add(CreateLinkGrid("U", "UpperMoreSelectedCommand"));

            content.Children.Add(CreateSeparator(new Thickness(0, 11, 0, 0)));

            var communicationsLabel = new Label
            {
                Style = (Style)GetStaticResource("StartPageMediumLabel"),
                Text = Strings.Communications
            };
            communicationsLabel.TextColor = (Color)GetStaticResource("PetrolBlue");
            content.Children.Add(communicationsLabel);

            content.Children.Add(CreateLinkGrid("L", "LowerMoreSelectedCommand"));

            content.Children.Add(CreateSeparator(new Thickness(0, 10, 0, 0)));

            var contactLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                Style = (Style)GetStaticResource("StartPageMediumLabel"),
                Text = Strings.Contact
            };
            contactLabel.SetDynamicResource(Label.TextColorProperty, "PetrolBlue");
            // Hidden entry: the debug page with the push token
            contactLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Shell.Current.Navigation.PushAsync(new Debug.DebugPage())) });
            content.Children.Add(contactLabel);

            var contactRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            var contactDetails = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 20),
                Orientation = StackOrientation.Vertical
            };

            var emailLabel = new Label { Style = (Style)GetStaticResource("TalsarioSmallLabel") };
            emailLabel.SetBinding(Label.TextProperty, new Binding(nameof(MorePageViewModel.Email)));
            emailLabel.GestureRecognizers.Add(CreateTap("ContactCommand", "Mail"));
            contactDetails.Children.Add(emailLabel);

            var phoneLabel = new Label { Style = (Style)GetStaticResource("TalsarioSmallLabel") };
            phoneLabel.SetBinding(Label.TextProperty, new Binding(nameof(MorePageViewModel.PhoneNumberString)));
            phoneLabel.GestureRecognizers.Add(CreateTap("ContactCommand", "Call"));
            contactDetails.Children.Add(phoneLabel);

            contactRow.Children.Add(contactDetails);

            var messengerImage = new Image
            {
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("fb_messenger")
            };
            AutomationProperties.SetIsInAccessibleTree(messengerImage, true);
            AutomationProperties.SetName(messengerImage, "Messenger");
            messengerImage.GestureRecognizers.Add(CreateTap("ContactCommand", "Messenger"));
            contactRow.Children.Add(messengerImage);

            content.Children.Add(contactRow);

            content.Children.Add(CreateSeparator(new Thickness(0, -10, 0, 10)));

            var settingsGrid = new Grid { Padding = new Thickness(0, 0, 0, 10) };
            Grid.SetColumn(settingsGrid, 1);
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            settingsGrid.GestureRecognizers.Add(CreateTap("ContactCommand", "Settings"));

            var settingsIcon = new Image
            {
                Margin = new Thickness(0, 4, 0, 0),
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromFile("SettingsIcon"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25
            };
            Grid.SetRow(settingsIcon, 0);
            Grid.SetRowSpan(settingsIcon, 2);
            Grid.SetColumn(settingsIcon, 0);
            settingsGrid.Children.Add(settingsIcon);

            var settingsLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                Style = (Style)GetStaticResource("TalsarioSmallLabel"),
                Text = Strings.Settings,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(settingsLabel, 0);
            Grid.SetColumn(settingsLabel, 1);
            settingsGrid.Children.Add(settingsLabel);

            var settingsDescriptionLabel = new Label
            {
                Margin = new Thickness(0, -2, 0, 0),
                Style = (Style)GetStaticResource("SmallLabel"),
                Text = Strings.SettingsLinkDescription,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(settingsDescriptionLabel, 1);
            Grid.SetColumn(settingsDescriptionLabel, 1);
            settingsGrid.Children.Add(settingsDescriptionLabel);

            content.Children.Add(settingsGrid);

            scrollView.Content = content;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds a bar 2 units high whose colour comes from the dynamic "Greytone" resource, so it
        /// follows later changes to that resource.
        /// </summary>
        private static BoxView CreateSeparator(Thickness margin)
        {
            var separator = new BoxView
            {
                Margin = margin,
                HeightRequest = 2
            };
            separator.SetDynamicResource(BackgroundColorProperty, "Greytone");
            return separator;
        }

        /// <summary>
        /// Each of the three star columns weighs 33, so each gets a third of the 500-unit
        /// container. Items bind to paths such as "U1", "U2" and "U3" and pass "0", "1" or "2" as
        /// their command parameter.
        /// </summary>
        private static View CreateLinkGrid(string itemPrefix, string commandPath)
        {
            var container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 500
            };

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });

            // The outer paddings of 10 and the middle item's 5 on each side leave a 15-unit gap
            // between neighbouring items.
            grid.Children.Add(CreateLinkItem(itemPrefix + "1", 0, new Thickness(0, 0, 10, 0), commandPath, "0"));
            grid.Children.Add(CreateLinkItem(itemPrefix + "2", 1, new Thickness(5, 0, 5, 0), commandPath, "1"));
            grid.Children.Add(CreateLinkItem(itemPrefix + "3", 2, new Thickness(10, 0, 0, 0), commandPath, "2"));

            container.Children.Add(grid);
            return container;
        }

        /// <summary>
        /// With itemPath "L2", the accessible name and label bind to "L2.Text" and the image binds
        /// to "L2.ImageName".
        /// </summary>
        private static View CreateLinkItem(string itemPath, int column, Thickness padding, string commandPath, string commandParameter)
        {
            var item = new StackLayout
            {
                Padding = padding,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(item, column);
            AutomationProperties.SetIsInAccessibleTree(item, true);
            item.SetBinding(AutomationProperties.NameProperty, new Binding(itemPath + ".Text"));
            item.GestureRecognizers.Add(CreateTap(commandPath, commandParameter));

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start
            };
            image.SetBinding(Image.SourceProperty, new Binding(itemPath + ".ImageName"));
            item.Children.Add(image);

            var label = new Label();
            label.SetDynamicResource(StyleProperty, "StartPageMediumLabel");
            label.SetBinding(Label.TextProperty, new Binding(itemPath + ".Text"));
            item.Children.Add(label);

            return item;
        }

        private static TapGestureRecognizer CreateTap(string commandPath, string commandParameter)
        {
            var tap = new TapGestureRecognizer
            {
                CommandParameter = commandParameter,
                NumberOfTapsRequired = 1
            };
            // The command is bound by path, so it resolves only once the recognizer's parent view
            // has the page's binding context.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
            return tap;
        }

        /// <summary>
        /// A key found in the page's own dictionary takes precedence over the same key in the
        /// application's resources.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
