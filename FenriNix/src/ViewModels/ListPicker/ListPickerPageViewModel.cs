/*
 * Backs a page that lists id and text pairs for the user to pick from. Callers fill ListItems
 * through Clear and AddItem and may set ItemSelectedCommand. A tap stores the chosen id in
 * SelectedItemId and runs that command. The page then closes, either as a modal or by popping the
 * navigation stack.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using System.Collections.Generic;

namespace FenriNix.ViewModels.ListPicker
{
	public class ListPickerItem
	{
		public string Id
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}
	}

	public class ListPickerPageViewModel : TalsarioBaseViewModel
	{
		readonly IMessagingCenterShim _msgCenter;
		ListPickerItem _selectedListItem;

		public string HeadingText { get; set; }

		public DelegateCommand ItemSelectedCommand { get; set; }

		public bool DismissModal { get; set; }

		public List<ListPickerItem> ListItems { get; set; } = new List<ListPickerItem>();

		public DelegateCommand<ListPickerItem> ItemClickedCommand { get; }

		public DelegateCommand CloseWindowCommand { get; }

		public ListPickerItem SelectedListItem
		{
			get => _selectedListItem;
			set => SetProperty(ref _selectedListItem, value);
		}

		public ListPickerPageViewModel(IUIDispatcher dispatcher,
									   ITalsarioNavigation navigation,
									   IMessagingCenterShim msgCenter) :
			base(dispatcher, navigation)
		{
			ItemClickedCommand = new DelegateCommand<ListPickerItem>(ListItemClicked);
			CloseWindowCommand = new DelegateCommand(CloseWindow);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// The page is treated as modal unless the caller passes a "notModal" key; the key's
			// value is not read.
			DismissModal = !parameters.ContainsKey("notModal");
		}

		public void ListItemClicked(ListPickerItem listItem)
		{
			// The selection comes from the bound SelectedListItem, not the argument.
			// SelectedItemId is set before the command runs so its handler can read it, and the
			// selection is reset to null afterwards.
			if (SelectedListItem != null)
			{
				SelectedItemId = SelectedListItem.Id;
				ItemSelectedCommand?.Execute();
				SelectedListItem = null;

				if (DismissModal)
					DismissModalView();
				else
					Navigation.PopAsync(true);
			}
		}

		void CloseWindow()
		{
			if (DismissModal)
				DismissModalView();
			else
				Navigation.PopAsync(true);
		}

		public void Clear()
		{
			HeadingText = string.Empty;
			ListItems.Clear();
		}

		public void AddItem(string id, string text)
		{
			ListItems.Add(new ListPickerItem
			{
				Id = id,
				Text = text,
			});
		}

		public string SelectedItemId
		{
			get;
			set;
		}
	}
}
