/*
 * Bindable pair of an item type, which StartPageDataSelector uses to pick a template, and its
 * content, each raising change notifications.
 */
using Prism.Mvvm;

namespace FenriNix.ViewModels.Start
{
    public class StartPageItemViewModel : BindableBase
    {
        private StartPageItemType _itemType;
        private ContentItemViewModel _data = null;

        public StartPageItemType ItemType { get => _itemType; set => SetProperty(ref _itemType, value); }
        public ContentItemViewModel Data { get => _data; set => SetProperty(ref _data, value); }
    }
}
