/*
 * Page header that shows or hides its back button, airport name, alternative text, second image
 * and bottom separator from bindable properties and from the bound view model. Any property
 * change, a new binding context or a ShowBackButton change on the view model runs UpdateViews,
 * which recomputes every visibility from the current state. The back button closes an open modal
 * page, or else goes back on the navigation stack, through the shared NavigationManager.
 */
using System;
using System.ComponentModel;
using FenriNix.Services;
using FenriNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenriNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalsarioHeader : ContentView
    {
        /// <summary>
        /// All properties share OnHeaderPropertyChanged, so any change refreshes all header parts
        /// together.
        /// </summary>
        public static readonly BindableProperty IsBottomSeparatorVisibleProperty = BindableProperty.Create(nameof(IsBottomSeparatorVisible), typeof(bool), typeof(TalsarioHeader), true,
            propertyChanged: OnHeaderPropertyChanged);

        public static readonly BindableProperty AirportNameVisibleProperty = BindableProperty.Create(nameof(AirportNameVisible), typeof(bool), typeof(TalsarioHeader), true,
            propertyChanged: OnHeaderPropertyChanged);

        public static readonly BindableProperty BackVisibleProperty = BindableProperty.Create(nameof(BackVisible), typeof(bool), typeof(TalsarioHeader), false,
            propertyChanged: OnHeaderPropertyChanged);

        public static readonly BindableProperty IsAirportNameClickableProperty = BindableProperty.Create(nameof(IsAirportNameClickable), typeof(bool), typeof(TalsarioHeader), true,
            propertyChanged: OnHeaderPropertyChanged);

        public static readonly BindableProperty SecondImageUrlProperty = BindableProperty.Create(nameof(SecondImageUrl), typeof(string), typeof(TalsarioHeader), null,
            propertyChanged: OnHeaderPropertyChanged);

        public static readonly BindableProperty AlternativeHeaderTextProperty = BindableProperty.Create(nameof(AlternativeHeaderText), typeof(string), typeof(TalsarioHeader), null,
            propertyChanged: OnHeaderPropertyChanged);

        /// <summary>
        /// The view model whose PropertyChanged this header listens to, kept so the handler can be
        /// detached when the context changes.
        /// </summary>
        TalsarioBaseViewModel _viewModel;

        public TalsarioHeader()
        {
            InitializeComponent();

            BackButton.Clicked += OnBackClicked;
            // The label and image bind to this control's own properties (source: this), not to the
            // BindingContext, which holds the view model.
            AlternativeHeaderLabel.SetBinding(Label.TextProperty, new Binding(nameof(AlternativeHeaderText), source: this));
            SecondImage.SetBinding(Image.SourceProperty, new Binding(nameof(SecondImageUrl), source: this));
            // Applies the default values, since change callbacks do not run for defaults.
            UpdateViews();
        }

        public bool IsBottomSeparatorVisible
        {
            get => (bool)GetValue(IsBottomSeparatorVisibleProperty);
            set => SetValue(IsBottomSeparatorVisibleProperty, value);
        }

        public bool AirportNameVisible
        {
            get => (bool)GetValue(AirportNameVisibleProperty);
            set => SetValue(AirportNameVisibleProperty, value);
        }

        public bool BackVisible
        {
            get => (bool)GetValue(BackVisibleProperty);
            set => SetValue(BackVisibleProperty, value);
        }

        public bool IsAirportNameClickable
        {
            get => (bool)GetValue(IsAirportNameClickableProperty);
            set => SetValue(IsAirportNameClickableProperty, value);
        }

        public string SecondImageUrl
        {
            get => (string)GetValue(SecondImageUrlProperty);
            set => SetValue(SecondImageUrlProperty, value);
        }

        public string AlternativeHeaderText
        {
            get => (string)GetValue(AlternativeHeaderTextProperty);
            set => SetValue(AlternativeHeaderTextProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching first means a replaced view model no longer triggers updates here and its
            // event no longer references this header.
            if (_viewModel != null)
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel = BindingContext as TalsarioBaseViewModel;
            if (_viewModel != null)
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;

            UpdateViews();
        }

        static void OnHeaderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TalsarioHeader)bindable).UpdateViews();
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ShowBackButton affects the header; other view-model changes are ignored.
            if (e.PropertyName == nameof(TalsarioBaseViewModel.ShowBackButton))
                UpdateViews();
        }

        void UpdateViews()
        {
            // Called by property defaults before InitializeComponent has filled the fields.
            if (BackButton == null)
                return;

            // Either the BackVisible property or the view model's ShowBackButton shows the button;
            // a missing view model counts as false.
            BackButton.IsVisible = BackVisible || _viewModel?.ShowBackButton == true;
            AirportNameLabel.IsVisible = AirportNameVisible;
            AlternativeHeaderLabel.IsVisible = !string.IsNullOrEmpty(AlternativeHeaderText);
            SecondImage.IsVisible = !string.IsNullOrEmpty(SecondImageUrl);
            BottomSeparator.IsVisible = IsBottomSeparatorVisible;

            // UpdateViews runs often, so the tap is added only when absent to avoid duplicates,
            // and it is removed when the name must not be clickable.
            if (IsAirportNameClickable && !AirportNameLabel.GestureRecognizers.Contains(AirportNameTap))
                AirportNameLabel.GestureRecognizers.Add(AirportNameTap);
            else if (!IsAirportNameClickable)
                AirportNameLabel.GestureRecognizers.Remove(AirportNameTap);
        }

        async void OnBackClicked(object sender, EventArgs e)
        {
            // Settings asks before it leaves unsaved changes
            if (BindingContext is UserSettingsViewModel settings) { settings.OnBackTapped.Execute(); return; }
            // Prefers Shell's navigation and falls back to MainPage's when no shell is active; its
            // modal stack decides between closing a modal page and going back.
            var navigation = Shell.Current?.Navigation == null ? Application.Current.MainPage.Navigation : Shell.Current.Navigation;
            if (navigation.ModalStack.Count > 0)
                await ServiceLocator.Instance.NavigationManager.PopModalAsync(true);
            else
                await ServiceLocator.Instance.NavigationManager.PopAsync(true);
        }
    }
}
