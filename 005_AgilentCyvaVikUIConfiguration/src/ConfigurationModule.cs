/*
 * Sets up the Configuration module when the composite framework initializes it. It announces the
 * module, registers its services, XAML resources and ribbon, and then adds the configuration tree
 * sections. The ConfigurationModuleContext created during type registration is also the
 * IConfigurationService that section registration fetches, so that step must come first. Sections
 * about the user's own settings and about security are added only when the connection extension
 * reports that login is required.
 */
using System.Reflection;
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Infrastructure.Configuration;
using Agilent.CyvaVik.UI.Infrastructure.Security;
using Microsoft.Practices.Composite.Modularity;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Configuration
{
	[Module(ModuleName = "Configuration")]
	public class ConfigurationModule : IModule
	{
		/// <summary>
		/// Help topic id attached to the system settings container section.
		/// </summary>
		private const int HelpTopicSystemConfiguration = 23;

		public void Initialize()
		{
			// Announces the module under the UserModuleName text before any registration happens.
			Infrastructure.Events.InitModuleEvent.PublishEvent(UIElements.UserModuleName);
			// Must run before RegisterConfiguration, which resolves the IConfigurationService
			// registered here.
			RegisterModuleTypes();
			RegisterRibbons();
			RegisterConfiguration();
		}

		private void RegisterModuleTypes()
		{
			ServiceFactory.RegisterType<IServiceMode, Services.ServiceModeContainer>(true);
			// The lambda takes a connection from the pool each time the factory runs, not during
			// Initialize.
			ServiceFactory.RegisterFactory(() => new SharedServices.Administration.UserSecuritySettingsManager(ConnectionPool.GetConnection()));

			var resourceService = ServiceFactory.Get<IResourceService>();
			// Both dictionaries are loaded by relative path from this module's own assembly.
			resourceService.AddResource(new ResourceDescription(GetType().Assembly, "DataTemplates/DataTemplates.xaml"));
			resourceService.AddResource(new ResourceDescription(GetType().Assembly, "DataTemplates/ConfigurationTemplates.xaml"));

			var context = new ConfigurationModuleContext();
			// One context object is registered twice: by name as a ModuleContext and again as the
			// IConfigurationService.
			ServiceFactory.RegisterInstance(context.Name, (ModuleContext)context);
			ServiceFactory.RegisterInstance((IConfigurationService)context);
		}

		private void RegisterConfiguration()
		{
			var configurationService = ServiceFactory.Get<IConfigurationService>();
			var assembly = GetType().Assembly;

		    var connectionExtension = ServiceFactory.Get<IConnectionExtension>();
            // When IsLoginRequired is false, only the local preferences and system settings
            // sections are added.
            if (connectionExtension.IsLoginRequired)
            {
                configurationService.AddSection(new ConfigurationSection("MySettingsSectionKey")
                {
                    Name = UIElements.UserInfoTitle,
                    TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeUserPreferences.png"),
                    ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.UserInfoViewModel())
                });
            }

			configurationService.AddSection(new ConfigurationSection("LocalPreferencesSectionKey")
			{
				Name = UIElements.LocalConfigurationTitle,
				TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeLocalPreferences.png"),
				ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.ServersListViewModel())
			});

			// Unlike the other sections, this one sets no ActivateView. Its content comes from
			// views appended through AppendView, and it requires ManageComponents.
			var storageSection = new ContainerConfigurationSection(ConfigurationSections.OLCPSettingsSectionKey)
			                     	{
			                     		Name = UIElements.ConfigurationSectionCyvaVikSettings,
			                     		TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeConfig.png"),
																Permissions = new[] {WellKnownPermissions.Administration.ManageComponents},
																HelpTopicId = HelpTopicSystemConfiguration
			                     	};
			configurationService.AddSection(storageSection);

			// The element receives a factory, so SystemConfigurationInfoViewModel is built only
			// when the element invokes it. Its own permission list names ManageSecurity.
			storageSection.AppendView(new ContainerElement("securityView", () => new ViewModels.Security.Configuration.SystemConfigurationInfoViewModel())
			                          	{
			                          		Header = UIElements.SystemSettingsHeader,
			                          		Permissions = new[] {WellKnownPermissions.Administration.ManageSecurity}
																	})	;

            if (connectionExtension.IsLoginRequired)
            {
                // The security policy, users, groups and roles sections all require
                // ManageSecurity, and each builds its view model inside ActivateView.
                configurationService.AddSection(new ConfigurationSection("SecuritySectionKey")
                {
                    Name = UIElements.ConfigurationSectionSecurity,
                    TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreePolicy.png"),
                    ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.Security.SecurityPolicyViewModel()),
                    Permissions = new[] { WellKnownPermissions.Administration.ManageSecurity }
                });

                configurationService.AddSection(new ConfigurationSection("UsersManagementSubSection")
                                                    {
												Name = UIElements.ConfigurationSectionUsers,
												TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeUsers.png"),
												ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.Security.Users.UsersManagementViewModel()),
																Permissions = new[] {WellKnownPermissions.Administration.ManageSecurity}
                                                    });

                configurationService.AddSection(new ConfigurationSection("GroupsManagementSubSection")
                {
                    Name = UIElements.ConfigurationSectionGroups,
                    TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeGroups.png"),
                    ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.Security.Groups.GroupManagementViewModel()),
                    Permissions = new[] { WellKnownPermissions.Administration.ManageSecurity }
                });

                configurationService.AddSection(new ConfigurationSection("RolesManagementSubSection")
                                                    {
                                                        Name = UIElements.ConfigurationSectionRoles,
                                                        TreeIcon = ResourceHelper.LoadResourceImage(assembly, "TreeRoles.png"),
                                                        ActivateView = () => ServiceFactory.Layout.Show(new ViewModels.Security.Roles.RolesManagementViewModel()),
                                                        Permissions = new[] {WellKnownPermissions.Administration.ManageSecurity}
                                                    });
            }
		}

		private void RegisterRibbons()
		{
			var ribbonService = ServiceFactory.Get<IRibbonService>();
			ribbonService.RegisterRibbon(new ResourceDescription(GetType().Assembly, "Menu/Ribbon.xaml"));
		}
	}
}
