/*
 * Backs a dialog that searches users, groups or both through an injected search strategy and
 * preselects one hit in Items as SelectedItem. The Domain and Username getters split the search
 * text into a domain and a name. ExecuteSearchCommand checks the name and then hands SearchUsers,
 * ShowUsers and ShowError to the shared long-operation service. Domain support is read from the
 * strategy once in the constructor, before the domain list is loaded, and closing the dialog
 * cancels a running search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Agilent.CyvaVik.UI.Configuration.ViewModels.Security.SearchStrategies;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Controls.Dialogs.Events;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
    public class UserSingleSearchViewModel : DialogContentViewModel
    {
        private readonly ISearchStrategy _searchStrategy;
        private readonly SearchOptionsEnum _searchOptions;

        /// <summary>
        /// The hit chosen in the dialog; ShowUsers sets it to the first result after each search
        /// that finds something.
        /// </summary>
        private BasicSecurityActor _selectedItem;
        private IEnumerable<string> _domains;
        private string _selectedDomain;
        private bool _isDomainsSupportedForCurrentAuthProvider;

        public ObservableCollection<BasicSecurityActor> Items { get; private set; }

        public BasicSecurityActor SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetValue(ref _selectedItem, value, () => SelectedItem);
            }
        }

        public RelayCommand<UserSingleSearchViewModel> SearchCommand { get; private set; }
        public string SearchPattern { get; set; }

        public IEnumerable<string> Domains
        {
            get { return _domains; }
            set
            {
                SetValue(ref _domains, value, () => Domains);
            }
        }

        public string SelectedDomain
        {
            get { return _selectedDomain; }
            set
            {
                SetValue(ref _selectedDomain, value, () => SelectedDomain);
            }
        }

        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// Service that runs the search; its IsActive state disables SearchCommand and is checked
        /// when the dialog closes.
        /// </summary>
        private readonly ILongOperationService _longOperation = ServiceFactory.LongOperation;

        public UserSingleSearchViewModel(ISearchStrategy strategy, SearchOptionsEnum searchOptions)
        {
            _searchOptions = searchOptions;
            _searchStrategy = strategy;

            Items = new ObservableCollection<BasicSecurityActor>();

            // Must run before InitializeDomainsList, which loads domains only when this flag is
            // already true.
            IsDomainsSupportedForCurrentAuthProvider = GetDomainsSupportStateForCurrentAuthProvider();
            InitializeDomainsList();

            SearchCommand = new RelayCommand<UserSingleSearchViewModel>(ExecuteSearchCommand, CanExecuteSearchCommand);
            
            string searchTitle = null;
            // An option outside the three cases leaves the title null.
            switch (_searchOptions)
            {
                case SearchOptionsEnum.Groups:
                    searchTitle = UIElements.TitleSearchGroupsOnly;
                    break;
                case SearchOptionsEnum.Users:
                    searchTitle = UIElements.TitleSearchUsersOnly;
                    break;
                case SearchOptionsEnum.UsersAndGroups:
                    searchTitle = UIElements.TitleSearchUsersAndGroups;
                    break;
            }
            Title = searchTitle;

            Closed += OnClosed;
        }

        private void OnClosed(object sender, Microsoft.Practices.Composite.Events.DataEventArgs<DialogContentViewModel> e)
        {
            if (_longOperation.IsActive)
            {
                _longOperation.Cancel();
            }
        }

        private void InitializeDomainsList()
        {
            if (IsDomainsSupportedForCurrentAuthProvider)
            {
                Domains = _searchStrategy.GetAvailableDomains();

                // The first domain becomes the default; an empty list leaves SelectedDomain null,
                // which the Domain getter later turns into an empty string.
                if (Domains.Count() > 0)
                {
                    SelectedDomain = Domains.First();
                }
            }
        }

        public bool IsDomainsSupportedForCurrentAuthProvider
        {
            get
            {
                return _isDomainsSupportedForCurrentAuthProvider;
            }
            set
            {
                _isDomainsSupportedForCurrentAuthProvider = value;
                OnPropertyChanged("IsDomainsSupportedForCurrentAuthProvider");
            }
        }

        private bool GetDomainsSupportStateForCurrentAuthProvider()
        {
            return _searchStrategy.IsDomainAvailable;
        }

        public string Domain
        {
            get
            {
                if (!IsDomainsSupportedForCurrentAuthProvider)
                {
                    return string.Empty;
                }

                // Side effect of reading Domain: a null selection is replaced with an empty string
                // through the property setter.
                if (SelectedDomain == null)
                {
                    SelectedDomain = string.Empty;
                }
                if (string.IsNullOrEmpty(SearchPattern))
                {
                    return SelectedDomain;
                }

                // A domain typed before the last backslash overrides the selected domain, e.g.
                // dom\abc* gives position 3 and domain dom.
                int position = SearchPattern.LastIndexOf("\\");
                if (position < 0)
                {
                    return SelectedDomain;
                }
                return SearchPattern.Substring(0, position).Trim();
            }
        }

        public string Username
        {
            get
            {
                if (!IsDomainsSupportedForCurrentAuthProvider)
                {
                    // Without domain support the whole pattern is the user name, backslashes
                    // included, and a null pattern is stored back as an empty string.
                    return SearchPattern ?? (SearchPattern = string.Empty);
                }

                if (string.IsNullOrEmpty(SearchPattern))
                {
                    return string.Empty;
                }

                // Mirrors Domain: dom\abc* yields abc*. A pattern without a backslash is returned
                // untrimmed.
                int position = SearchPattern.LastIndexOf("\\");
                if (position < 0)
                {
                    return SearchPattern;
                }
                return SearchPattern.Substring(position + 1).Trim();
            }
        }

        private IEnumerable<BasicSecurityActor> SearchUsers()
        {
            IEnumerable<BasicSecurityActor> result = null;
            // In the combined case, groups come before users; an option outside the three cases
            // returns null, which ShowUsers treats as no results.
            switch (_searchOptions)
            {
                case SearchOptionsEnum.Groups:
                    result = _searchStrategy.SearchGroups(Username, Domain);
                    break;
                case SearchOptionsEnum.Users:
                    result = _searchStrategy.SearchUsers(Username, Domain);
                    break;
                case SearchOptionsEnum.UsersAndGroups:
                    result = _searchStrategy.SearchGroups(Username, Domain).Concat(_searchStrategy.SearchUsers(Username, Domain));
                    break;
            }
            return result;
        }

        private void ShowUsers(IEnumerable<BasicSecurityActor> source)
        {
            if (source != null && source.Count() > 0)
            {
                Items.AddRange(source);
            } 
                
            // Items was cleared when the search started, so an empty list here means nothing was
            // found; otherwise the first hit is preselected, e.g. with three results SelectedItem
            // becomes Items[0].
            if (Items.Count == 0)
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.NoResultsFound);
            }
            else
            {
                SelectedItem = Items[0];
            }
        }

        private static void ShowError(Exception ex)
        {
            // Timeouts are reported as a result that is too large and an unavailable provider as a
            // domain server that cannot be reached; all other exceptions go to ErrorHandler.
            if (ex is TimeoutException)
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.SearchResultTooBig);
            }
            else if(ex is Agilent.CyvaVik.SharedServices.Exceptions.ProviderNotAvailableException)
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Errors.ErrorDomainServerNotAvailable);
            }
            else
            {
                ErrorHandler.Handle(Errors.FailedToSearch, ex);
            }
        }

        private bool CanExecuteSearchCommand(UserSingleSearchViewModel arg)
        {
            // Disables the search while the service reports an active operation.
            return !_longOperation.IsActive;
        }

        public void ExecuteSearchCommand(UserSingleSearchViewModel arg)
        {
            // Earlier hits are cleared even when the checks below reject the new pattern.
            Items.Clear();

            if (String.IsNullOrEmpty(Username))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.SearchCriteriaEmpty);
                return;
            }

            // Enforced only with domain support: a name of only asterisks, or only whitespace (the
            // trimmed empty string satisfies All), is rejected as too short.
            if (IsDomainsSupportedForCurrentAuthProvider && DoesStringContainSameCharacters(Username, '*'))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.SearchCriteriaTooShort);
                return;
            }

            // Passes SearchUsers to the long-operation service, with ShowUsers for its results and
            // ShowError for its failures.
            _longOperation.LongOperationInDialogWindow(SearchUsers, ShowUsers, ShowError);
        }

        private static bool DoesStringContainSameCharacters(string pattern, char charToMatch)
        {
            pattern = pattern.Trim();
            return pattern.All(t => Equals(t, charToMatch));
        }
    }
}
