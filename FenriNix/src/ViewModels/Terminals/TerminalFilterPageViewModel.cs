/*
 * Drives a filter page of selectable buttons in two groups, terminals and security sides, where
 * each group has one "All" button that stands for the whole group. OnNavigatedTo reads the
 * caller's parameters and decides whether SetupButtons must rebuild Buttons. ToggleSelection then
 * keeps each group in one of two states: either specific buttons are selected, or only its "All"
 * button is. Callers read the result through the Get and All methods, which expand an "All"
 * selection into every specific item of the group. An "AirportChanged" message rebuilds the
 * buttons, and leaving the page runs the command the caller passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;
using FenriNix.Globalization;
using FenriNix.Services;
using FenriNix.Services.Navigation;
using FenriNix.Shims;
using FenriNix.ViewModels.Generic;

namespace FenriNix.ViewModels.Terminals
{
    public class TerminalFilterPageViewModel : TalsarioBaseViewModel
    {
        /// <summary>
        /// Remembers the mode the buttons were last built for, so a return visit in the same mode
        /// keeps the user's earlier selections.
        /// </summary>
        internal class CurrentViewState {
            internal bool OnlyTerminals { set; get; }
        }

        bool DismissModal { get; set; } = true;

        const string TerminalGroup = "terminal";
        const string SecurityGroup = "security";
        readonly IMessagingCenterShim _msgCenter;

        /// <summary>
        /// Null until the first navigation, and reset to null by "clearFilter", which forces
        /// SetupButtons to run even when the mode is unchanged.
        /// </summary>
        CurrentViewState _currentViewState; 
        public ObservableCollection<SelectableButtonViewModel> Buttons { get; }
        public DelegateCommand<SelectableButtonViewModel> ButtonItemClickedCommand { get; }
        public DelegateCommand TerminalsSelectedCommand { get; set; }
        public DelegateCommand CloseWindowCommand { get; }
        
        SelectableButtonViewModel _selectedTerminalItem;
        public SelectableButtonViewModel SelectedTerminalItem { get => _selectedTerminalItem; set => SetProperty(ref _selectedTerminalItem, value); }

        public TerminalFilterPageViewModel(IUIDispatcher dispatcher, ITalsarioNavigation navigation, IMessagingCenterShim msgCenter)
            : base(dispatcher, navigation)
        {
            _msgCenter = msgCenter;
            Buttons = new ObservableCollection<SelectableButtonViewModel>();
            ButtonItemClickedCommand = new DelegateCommand<SelectableButtonViewModel>(ToggleSelection);
            CloseWindowCommand = new DelegateCommand(CloseWindow);
            // Subscribed once for the life of the view model, so the handler rebuilds the buttons
            // even while the page is not shown.
            _msgCenter.Subscribe("AirportChanged", OnAirportChanged);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            SelectedTerminalItem = null;

            // Only the presence of these keys matters and their values are ignored, except for
            // "selectedCommand", whose value must be a DelegateCommand or the cast throws.
            var onlyTerminals = parameters.ContainsKey("onlyTerminals");
            DismissModal = !parameters.ContainsKey("notModal");
            TerminalsSelectedCommand = parameters.ContainsKey("selectedCommand") ? (DelegateCommand)parameters["selectedCommand"] : null;

            var isTheSame = false;
            if (parameters.ContainsKey("clearFilter"))
                _currentViewState = null;

            // Example: a first visit with "onlyTerminals" builds five terminal buttons. A second
            // visit with it again sets isTheSame and returns, so the user's picks remain. A visit
            // without it rebuilds the full set and drops those picks.
            if (_currentViewState != null) {
                isTheSame = _currentViewState.OnlyTerminals == onlyTerminals;
                _currentViewState.OnlyTerminals = onlyTerminals;
            } else {
                _currentViewState = new CurrentViewState { 
                    OnlyTerminals = onlyTerminals
                };
            }
            if (isTheSame)
                return;

            SetupButtons(onlyTerminals);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            try
            {
                // Runs the caller's command on every departure from the page; an exception it
                // throws is reported to the crash handler and not rethrown.
                if (TerminalsSelectedCommand != null)
                    TerminalsSelectedCommand.Execute();
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.CrashHandler.ReportError($"{nameof(TerminalFilterPageViewModel)}::{nameof(OnNavigatedFrom)}()", e);
            }
        }

        void CloseWindow()
        {
            // DismissModal is true unless the page was opened with "notModal", in which case the
            // page is popped from the modal stack instead.
            if (DismissModal)
                DismissModalView();
            else
                Navigation.PopModalAsync(true);
        }

        public List<TerminalSelectionIdentifier> GetSelectedTerminals()
        {
            return GetSelectedItemsForGroup(TerminalGroup);
        }
        public List<TerminalSelectionIdentifier> GetSelectedSecuritySides()
        {
            return GetSelectedItemsForGroup(SecurityGroup);
        }

        public List<string> GetSelectedTerminalNames()
        {
            return GetSelectedItemNamesForGroup(TerminalGroup);
        }

        public bool AllTerminalsSelected()
        {
            // True when the group's "All" button is selected. ToggleSelection makes this the state
            // whenever no specific terminal is picked, or every one of them was.
            return Buttons.FirstOrDefault(x => x.ButtonGroupName == TerminalGroup && x.IsSelectAll && x.IsSelected) != null;
        }

        public bool AllSecuritySidesSelected()
        {
            // In onlyTerminals mode no security buttons exist, so this returns false.
            return Buttons.FirstOrDefault(x => x.ButtonGroupName == SecurityGroup && x.IsSelectAll && x.IsSelected) != null;
        }

        List<string> GetSelectedItemNamesForGroup(string group)
        {
            // Example: with Terminal 3 and SkyCity picked, this returns those two names. With
            // "All" selected nothing specific is selected, so the fallback returns every non-All
            // name of the group.
            var selected = Buttons.Where(x => x.ButtonGroupName == group && !x.IsSelectAll && x.IsSelected).Select(x => x.Name).ToList();

            if (selected.Count < 1)
            {
                selected = Buttons.Where(x => x.ButtonGroupName == group && !x.IsSelectAll).Select(x => x.Name).ToList();
            }

            return selected;
        }

        List<TerminalSelectionIdentifier> GetSelectedItemsForGroup(string group)
        {
            // Uses the same fallback as GetSelectedItemNamesForGroup but yields ids. For the
            // security group in onlyTerminals mode, both queries find no buttons and an empty list
            // comes back.
            var selected = Buttons.Where(x => x.ButtonGroupName == group && !x.IsSelectAll && x.IsSelected).Select(x => x.Id).ToList();

            if (selected.Count < 1)
            {
                selected = Buttons.Where(x => x.ButtonGroupName == group && !x.IsSelectAll).Select(x => x.Id).ToList();
            }

            return selected;
        }

        void OnAirportChanged()
        {
            // Rebuilds in the last mode, or with both groups if the page was never navigated to;
            // any selections are discarded.
            SelectedTerminalItem = null;
            var terminalsOnly = false;
            if (_currentViewState != null)
                terminalsOnly = _currentViewState.OnlyTerminals;

            SetupButtons(terminalsOnly);
        }

        void SetupButtons(bool onlyTerminals)
        {
            // The order of the adds sets the order of the buttons. Each group gets exactly one
            // IsSelectAll button, which ToggleSelection relies on when it calls First.
            Buttons.Clear();
            Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.Terminal2, Name = "Terminal 2", IsSelected = false });
            Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.Terminal3, Name = "Terminal 3", IsSelected = false });
            Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.Terminal4, Name = "Terminal 4", IsSelected = false });
            Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.Terminal5, Name = "Terminal 5",  IsSelected = false });

            // In onlyTerminals mode only the four numbered terminals and "All" are added, with no
            // SkyCity and no security group.
            if (onlyTerminals)
                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.AllTerminals, Name = Strings.All, IsSelectAll = true, IsSelected = true });

            if (!onlyTerminals)
            {
                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.SkyCity, Name = "SkyCity", IsSelected = false });
                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = TerminalGroup, Id = TerminalSelectionIdentifier.AllTerminals, Name = Strings.All, IsSelectAll = true, IsSelected = true });

                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = SecurityGroup, Id = TerminalSelectionIdentifier.BeforeSecurity, Name = Strings.BeforeSecurity, IsSelected = false });
                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = SecurityGroup, Id = TerminalSelectionIdentifier.AfterSecurity, Name = Strings.AfterSecurity, IsSelected = false });
                Buttons.Add(new SelectableButtonViewModel { ButtonGroupName = SecurityGroup, Id = TerminalSelectionIdentifier.AllSecurity, Name = Strings.All, IsSelectAll = true, IsSelected = true });
            }

            // Forces the start state of every group, in which only its "All" button is selected.
            foreach (var i in Buttons)
                i.IsSelected = i.IsSelectAll;
                
        }

        public void ToggleSelection(SelectableButtonViewModel button)
        {
            if (button == null)
                return;

            // Tapping an "All" button that is already selected does nothing, so it cannot be
            // turned off directly. Tapping one that is not selected clears the group and selects
            // it alone.
            if(button.IsSelectAll)
            {
                if (button.IsSelected)
                    return;

                Buttons.Where(b => b.ButtonGroupName == button.ButtonGroupName).ToList().ForEach(i => i.IsSelected = false);
                button.IsSelected = true;
            }
            else
            {
                // Picking a specific item turns "All" off first, since the two states exclude each
                // other.
                if (!button.IsSelected)
                    Buttons.First(b => b.ButtonGroupName == button.ButtonGroupName && b.IsSelectAll).IsSelected = false;

                button.IsSelected = !button.IsSelected;

                // Deselecting the last specific item leaves nothing selected, so "All" is selected
                // again. Example: with "All" on, tapping Terminal 2 leaves only Terminal 2
                // selected; tapping it again brings "All" back.
                if (Buttons.FirstOrDefault(b => b.ButtonGroupName == button.ButtonGroupName && b.IsSelected) == null)
                    Buttons.First(b => b.ButtonGroupName == button.ButtonGroupName && b.IsSelectAll).IsSelected = true;

                // Picking every specific item collapses to "All". Example: in onlyTerminals mode,
                // selecting Terminals 2, 3, 4 and 5 one after another clears all four and turns
                // "All" on.
                var allSelected = Buttons.Where(x => x.ButtonGroupName == button.ButtonGroupName && !x.IsSelectAll).All(x => x.IsSelected);
                if(allSelected)
                {
                    Buttons.Where(x => x.ButtonGroupName == button.ButtonGroupName && !x.IsSelectAll).ToList().ForEach(x => x.IsSelected = false);
                    Buttons.First(b=> b.ButtonGroupName == button.ButtonGroupName && b.IsSelectAll).IsSelected = true;
                }
            }
            // Resets the bound selected item after every handled tap, as navigation and an airport
            // change also do.
            SelectedTerminalItem = null;
        }
    }
}
