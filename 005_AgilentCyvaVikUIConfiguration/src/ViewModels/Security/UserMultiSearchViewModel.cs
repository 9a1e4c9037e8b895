/*
 * Backs a dialog that searches users, groups or both through an injected search strategy and lets
 * the user move hits from Items into a SelectedItems list. The Domain and Username getters split
 * the search text into a domain and a name. ExecuteSearchCommand checks the name and then hands
 * SearchUsers, ShowUsers and ShowError to the shared long-operation service. Domain support is
 * read from the strategy once in the constructor, before the domain list is loaded, and closing
 * the dialog cancels a search that is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    public class UserMultiSearchViewModel : DialogContentViewModel
    {
        /// <summary>
        /// Supplies the domain list, the domain support flag and the user and group queries; its
        /// runtime type also decides IsInternalSearch.
        /// </summary>
        private readonly ISearchStrategy _searchStrategy;
        private readonly SearchOptionsEnum _searchOptions;
        /// <summary>
        /// Service that runs the search; its IsActive state disables SearchCommand and is checked
        /// when the dialog closes.
        /// </summary>
        private readonly ILongOperationService _longOperation = ServiceFactory.LongOperation;

        private IEnumerable<string> _domains;
        private string _selectedDomain;
        private bool _isDomainsSupportedForCurrentAuthProvider;
        public SearchOptionsEnum SearchOptions
        {
            get { return _searchOptions; }
        }

        public ObservableCollectionExt<BasicSecurityActor> Items { get; private set; }
        public ObservableCollectionExt<BasicSecurityActor> SelectedItems { get; private set; }
        public RelayCommand<UserMultiSearchViewModel> SearchCommand { get; private set; }
        public RelayCommand<IList> AddCommand { get; private set; }
        public RelayCommand<IList> RemoveCommand { get; private set; }
        public string SearchPattern { get; set; }
        public bool SearchCompleted { get; set; }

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

        public UserMultiSearchViewModel(ISearchStrategy strategy, SearchOptionsEnum searchOptions)
        {
            _searchOptions = searchOptions;
            _searchStrategy = strategy;

            Items = new ObservableCollectionExt<BasicSecurityActor>();
            SelectedItems = new ObservableCollectionExt<BasicSecurityActor>();

            // Must run before InitializeDomainsList, which loads domains only when this flag is
            // already true.
            IsDomainsSupportedForCurrentAuthProvider = GetDomainsSupportStateForCurrentAuthProvider();
            InitializeDomainsList();

            SearchCommand = new RelayCommand<UserMultiSearchViewModel>(ExecuteSearchCommand, CanExecuteSearchCommand);
            // Add and Remove are enabled only when the passed selection list has at least one
            // entry.
            AddCommand = new RelayCommand<IList>(ExecuteAddCommand, items => items.Count != 0);
            RemoveCommand = new RelayCommand<IList>(ExecuteRemoveCommand, items => items.Count != 0);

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
            // Cancels a search that is still running when the dialog is closed.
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

        public bool IsInternalSearch
        {
            get { return _searchStrategy is InternalSearchStrategy; }
        }

        public bool IsDomainsNeededForThisSearch
        {
            // True only when the strategy supports domains and is not the internal strategy.
            get { return IsDomainsSupportedForCurrentAuthProvider && !IsInternalSearch;}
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
                // dom\abc* gives position 3 and domain dom, while a\b\c gives a\b.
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

                // Mirrors Domain: dom\abc* yields abc*. Only the part after a backslash is
                // trimmed; a pattern without a backslash is returned untrimmed.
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
            // returns null, which ShowUsers reports as no results.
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
            // A null or empty result shows the no-results dialog and leaves Items empty, because
            // Items was cleared when the search started.
            if (source != null && source.Count() > 0)
            {
                Items.AddRangeAndNotifyOnce(source);
            }
            else
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.NoResultsFound);
            }
        }

        private static void ShowError(Exception ex)
        {
            // Timeouts are reported as a result that is too large and an unavailable provider as a
            // domain server that cannot be reached; every other exception goes to ErrorHandler
            // with the generic search failure message.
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

        private bool CanExecuteSearchCommand(UserMultiSearchViewModel arg)
        {
            // Disables the search while the service reports an active operation, so a second
            // search cannot be started on top of the first.
            return !_longOperation.IsActive;
        }

        public void ExecuteSearchCommand(UserMultiSearchViewModel arg)
        {
            // Earlier hits are cleared even when the checks below reject the new pattern.
            Items.Clear();

            if (String.IsNullOrEmpty(Username))
            {
                ServiceFactory.StandardDialogs.ShowInformationDialog(Messages.SearchCriteriaEmpty);
                return;
            }

            // Enforced only with domain support: a name made only of asterisks, e.g. **, is
            // rejected as too short. Whitespace-only names land here too, because the trimmed
            // empty string satisfies All.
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

        private void ExecuteAddCommand(IList items)
        {
            // Duplicates are judged by runtime type and Id for the internal strategy, and by Name
            // and Domain otherwise.
            Func<BasicSecurityActor, BasicSecurityActor, bool> isEqual;

            if(IsInternalSearch)
            {
                isEqual = (a, b) => (a.GetType() == b.GetType()) && (a.Id == b.Id);
            }
            else
            {
                isEqual = (a, b) => (a.Name == b.Name) && (a.Domain == b.Domain);
            }

            foreach (BasicSecurityActor item in items)
            {
                // Each item is checked against SelectedItems as it grows, so an actor repeated
                // within the same selection is added only once.
                if (!SelectedItems.Any(x => isEqual(item, x)))
                {
                    SelectedItems.Add(item);
                }
            }
        }

        private void ExecuteRemoveCommand(IList items)
        {
            var actors = items.Cast<BasicSecurityActor>();
            SelectedItems.RemoveRangeAndNotifyOnce(actors);
        }

        public ICommand SaveCommand { get; set; }
    }
}
