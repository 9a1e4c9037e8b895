/*
 * The events that the shell and the modules publish and subscribe to.
 */
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.UI.Infrastructure.Models;
using Agilent.CyvaVik.UI.Infrastructure.Services;

namespace Agilent.CyvaVik.UI.Infrastructure.Events
{
    /// <summary>A module starts its initialization; the payload is the module's name, shown on the splash screen.</summary>
    public class InitModuleEvent : Event<string>
    {
        public static void PublishEvent(string moduleName)
        {
            ServiceFactory.Events.GetEvent<InitModuleEvent>().Publish(moduleName);
        }
    }

    /// <summary>All modules are initialized, before the main window is shown.</summary>
    public class ModulesLoadedEvent : Event<object>
    {
    }

    /// <summary>The application was loaded without its main window; the payload is the startup mode.</summary>
    public class ApplicationLoadedEvent : Event<StartupModeEnum>
    {
    }

    /// <summary>The application was locked (true) or unlocked (false).</summary>
    public class SessionStateChangedEvent : Event<bool>
    {
    }

    /// <summary>A user signed in; the payload is the user's name.</summary>
    public class AuthenticatedEvent : Event<string>
    {
    }

    /// <summary>The user asked to refresh what is shown; the payload is the shell window.</summary>
    public class RefreshRequestedEvent : Event<object>
    {
    }

    /// <summary>The user leaves a module; a subscriber may cancel.</summary>
    public class ModuleContextSwitchingEvent : Event<CancellableEventContainer<ModuleContext>>
    {
    }

    /// <summary>The user entered a module.</summary>
    public class ModuleContextSwitchedEvent : Event<ModuleContext>
    {
    }

    /// <summary>The main window closes; the payload names the active module, and a subscriber may cancel with a reason.</summary>
    public class ApplicationClosingEvent : Event<CancellableEventContainer<string>>
    {
    }

    /// <summary>The permissions on a secured object were changed.</summary>
    public class SecurableObjectAccessChangedEvent : Event<ISecureEntity>
    {
    }

    /// <summary>The authentication provider or storage of the system is being changed.</summary>
    public class AuthProviderSwitchingEvent : Event<object>
    {
    }
}
