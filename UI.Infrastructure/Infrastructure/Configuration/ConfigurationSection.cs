/*
 * The sections of the configuration module's tree, which modules add through IConfigurationService:
 * a section has a name, an icon, the permissions (on the site) that its user needs, a help topic
 * and the action that shows its view. A container section shows several views, each under its
 * header, on one page: those whose permissions the user has.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Agilent.CyvaVik.SharedServices.Security;
using Agilent.CyvaVik.UI.Infrastructure.Security;
using Agilent.CyvaVik.UI.Infrastructure.ViewModels;

namespace Agilent.CyvaVik.UI.Infrastructure.Configuration
{
    public interface IConfigurationService
    {
        void AddSection(ConfigurationSection section);
    }

    public static class ConfigurationSections
    {
        public const string OLCPSettingsSectionKey = "OLCPSettingsSectionKey";
    }

    public class ConfigurationSection
    {
        public ConfigurationSection(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public string Name { get; set; }

        public ImageSource TreeIcon { get; set; }

        public Action ActivateView { get; set; }

        public Permission[] Permissions { get; set; }

        public int HelpTopicId { get; set; }

        /// <summary>True when the signed-in user has every permission the section names.</summary>
        public static bool IsPermitted(Permission[] permissions)
        {
            return permissions == null || permissions.All(PermissionChecker.CheckRootAccess);
        }
    }

    public class ContainerConfigurationSection : ConfigurationSection
    {
        readonly List<ContainerElement> _elements = new List<ContainerElement>();

        public ContainerConfigurationSection(string key)
            : base(key)
        {
            ActivateView = () => ServiceFactory.Layout.Show(new ContainerViewModel(Name, _elements.Where(element => IsPermitted(element.Permissions))));
        }

        public void AppendView(ContainerElement element)
        {
            _elements.Add(element);
        }
    }

    public class ContainerElement
    {
        readonly Func<IViewPart> _createView;

        public ContainerElement(string key, Func<IViewPart> createView)
        {
            Key = key;
            _createView = createView;
        }

        public string Key { get; private set; }

        public string Header { get; set; }

        public Permission[] Permissions { get; set; }

        public IViewPart CreateView()
        {
            return _createView();
        }
    }

    /// <summary>The page of a container section: its elements' views, created when the page is shown.</summary>
    public class ContainerViewModel : RegionViewModel
    {
        public ContainerViewModel(string title, IEnumerable<ContainerElement> elements)
        {
            Title = title;
            Views = new ReadOnlyCollection<ContainerView>(elements.Select(element => new ContainerView(element.Header, element.CreateView())).ToList());
            foreach (var view in Views)
            {
                var initializable = view.View as IInitializable;
                if (initializable != null)
                    initializable.Initialize(null);
            }
        }

        public ReadOnlyCollection<ContainerView> Views { get; private set; }

        public override void Dispose()
        {
            foreach (var view in Views)
                view.View.Dispose();
        }
    }

    public class ContainerView
    {
        public ContainerView(string header, IViewPart view)
        {
            Header = header;
            View = view;
        }

        public string Header { get; private set; }

        public IViewPart View { get; private set; }
    }
}
