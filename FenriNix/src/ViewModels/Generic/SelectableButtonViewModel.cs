/*
 * Holds one button's group, identifier, label and select-all flag; only IsSelected raises change
 * notifications for bound views.
 */
using Prism.Mvvm;

namespace FenriNix.ViewModels.Generic
{
	public class SelectableButtonViewModel : BindableBase
	{
		bool _isSelected;

		public string ButtonGroupName
		{
			get;
			set;
		}

		public TerminalSelectionIdentifier Id
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public bool IsSelected
		{
			get => _isSelected;
			set => SetProperty(ref _isSelected, value);
		}

		public bool IsSelectAll
		{
			get;
			set;
		} = false;
	}
}
