/*
 * Holds one menu entry as bindable data: display text, an image name, the KnownPage to open and a
 * source string. Each setter goes through SetProperty, so bound views are notified only when the
 * new value differs from the stored one.
 */
using Prism.Mvvm;
using FenriNix.Services.Navigation;

namespace FenriNix.ViewModels.More
{
    public class MorePageItemViewModel : BindableBase
    {
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string ImageName
        {
            get => _imageName;
            set => SetProperty(ref _imageName, value);
        }

        public KnownPage TargetPage
        {
            get => _targetPage;
            set => SetProperty(ref _targetPage, value);
        }

        public string TargetPageSource
        {
            get => _targetPageSource;
            set => SetProperty(ref _targetPageSource, value);
        }

        private string _text;
        private string _imageName;
        private KnownPage _targetPage;
        private string _targetPageSource;
    }
}
