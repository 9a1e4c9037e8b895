/*
 * The configuration module's context: its group in the shell's navigation bar lists the sections
 * that the modules add through IConfigurationService (those the signed-in user is permitted to see);
 * selecting a section shows its view, and a refresh (RefreshRequestedEvent) shows it again.
 */
using System;
using System.Collections.ObjectModel;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Configuration;
using Agilent.CyvaVik.UI.Infrastructure.Events;

namespace Agilent.CyvaVik.UI.Configuration
{
    public class ConfigurationModuleContext : ModuleContext, IConfigurationService
    {
        private ConfigurationSection _selectedSection;

        public ConfigurationModuleContext()
            : base("Configuration")
        {
            Header = UIElements.ConfigurationManagerTitle;
            Sections = new ObservableCollection<ConfigurationSection>();
            NavigationContent = this;
            ServiceFactory.Events.GetEvent<RefreshRequestedEvent>().Subscribe(shell => SelectedSection = SelectedSection);
        }

        public ObservableCollection<ConfigurationSection> Sections { get; private set; }

        public ConfigurationSection SelectedSection
        {
            get { return _selectedSection; }
            set
            {
                _selectedSection = value;
                if (value == null || value.ActivateView == null)
                {
                    return;
                }
                try
                {
                    value.ActivateView();
                }
                catch (Exception ex)
                {
                    ErrorHandler.Handle(Errors.FailedToLoadConfigurationWindow, ex);
                }
            }
        }

        public void AddSection(ConfigurationSection section)
        {
            if (ConfigurationSection.IsPermitted(section.Permissions))
            {
                Sections.Add(section);
            }
        }
    }
}
