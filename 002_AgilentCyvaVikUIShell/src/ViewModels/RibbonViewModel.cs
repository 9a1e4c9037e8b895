/*
 * Holds the ribbon's tab models, keyed by Id. Callers add tabs without duplicating ids, CleanUp
 * then prunes tabs and guarantees at least one remains, and Clone gives an independent list of
 * cloned tabs.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels.Menu;
using Agilent.CyvaVik.UI.Common;

namespace Agilent.CyvaVik.UI.Shell.ViewModels
{
    /// <summary>
    /// Contains menu tree for all modules.
    /// </summary>
    internal class RibbonViewModel
    {
        #region Private Fields

        /// <summary>
        /// Exposed read-only through Tabs and changed only by AddTab and CleanUp.
        /// </summary>
        private readonly List<MenuTabViewModel> _tabs;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the all tabs.
        /// </summary>
        /// <value>The tabs.</value>
        public IEnumerable<MenuTabViewModel> Tabs => _tabs;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonViewModel"/> class.
        /// </summary>
        /// <param name="tabs">The tabs.</param>
        private RibbonViewModel(IEnumerable<MenuTabViewModel> tabs)
        {
            // Enumerates the given sequence once, so Clone's lazy Select runs here and each tab is
            // cloned exactly once.
            _tabs = new List<MenuTabViewModel>(tabs);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonViewModel"/> class.
        /// </summary>
        public RibbonViewModel()
        {
            _tabs = new List<MenuTabViewModel>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the tab.
        /// </summary>
        /// <param name="id">The tab id.</param>
        /// <param name="caption">The tab caption.</param>
        /// <returns>Tab model.</returns>
        public MenuTabViewModel AddTab(string id, string caption)
        {
            // A repeated id returns the existing tab, and its caption is filled only if still
            // empty, e.g. AddTab("A", "") then AddTab("A", "Run") gives "Run", and a later
            // AddTab("A", "Other") keeps "Run".
            var tab = _tabs.FirstOrDefault(t => t.Id == id);
            if (tab == null)
            {
                tab = new MenuTabViewModel { Id = id, Caption = caption };
                _tabs.Add(tab);
            }
            else if (string.IsNullOrEmpty(tab.Caption))
            {
                tab.Caption = caption;
            }

            return tab;
        }

        /// <summary>
        /// Removes extra empty tabs and groups.
        /// </summary>
        public void CleanUp()
        {
            // ClearUnusedGroups runs on every tab as the predicate, so each tab is cleaned and
            // those for which it returns true are dropped.
            _tabs.RemoveAll(item => item.ClearUnusedGroups());

            if (_tabs.Count == 0)
            {
                // An empty ribbon gets a single default tab, so Tabs is never empty after CleanUp.
                _tabs.Add(new MenuTabViewModel { Id = "DefaultTab", Caption = UIElements.DefaultTabName });
            }
        }

        /// <summary>
        /// Returns a copy of RibbonViewModel.
        /// </summary>
        /// <returns>Copy of RibbonViewModel</returns>
        public RibbonViewModel Clone()
        {
            return new RibbonViewModel(_tabs.Select(tab => tab.Clone()));
        }

        #endregion
    }
}
