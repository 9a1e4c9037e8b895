namespace Agilent.CyvaVik.EntityServices.Service.ActivityLog {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ActivityLogMessagesRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ActivityLogMessagesRes() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.CyvaVik.EntityServices.Service.ActivityLog.ActivityLogMessagesRes", typeof(ActivityLogMessagesRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddPermissionToRole {
            get {
                return ResourceManager.GetString("AddPermissionToRole", resourceCulture);
            }
        }
        
        internal static string AddUserToGroup {
            get {
                return ResourceManager.GetString("AddUserToGroup", resourceCulture);
            }
        }
        
        internal static string Application {
            get {
                return ResourceManager.GetString("Application", resourceCulture);
            }
        }
        
        internal static string BreakPermissionsInheritance {
            get {
                return ResourceManager.GetString("BreakPermissionsInheritance", resourceCulture);
            }
        }
        
        internal static string Controller {
            get {
                return ResourceManager.GetString("Controller", resourceCulture);
            }
        }
        
        internal static string Driver {
            get {
                return ResourceManager.GetString("Driver", resourceCulture);
            }
        }
        
        internal static string EntityChanged {
            get {
                return ResourceManager.GetString("EntityChanged", resourceCulture);
            }
        }
        
        internal static string EntityCreated {
            get {
                return ResourceManager.GetString("EntityCreated", resourceCulture);
            }
        }
        
        internal static string EntityDeleted {
            get {
                return ResourceManager.GetString("EntityDeleted", resourceCulture);
            }
        }
        
        internal static string EntityMoved {
            get {
                return ResourceManager.GetString("EntityMoved", resourceCulture);
            }
        }
        
        internal static string EveryoneRoleGranted {
            get {
                return ResourceManager.GetString("EveryoneRoleGranted", resourceCulture);
            }
        }
        
        internal static string EveryoneRoleRemoved {
            get {
                return ResourceManager.GetString("EveryoneRoleRemoved", resourceCulture);
            }
        }
        
        internal static string FailedLoginAttempt {
            get {
                return ResourceManager.GetString("FailedLoginAttempt", resourceCulture);
            }
        }
        
        internal static string GropDelete {
            get {
                return ResourceManager.GetString("GropDelete", resourceCulture);
            }
        }
        
        internal static string GroupChange {
            get {
                return ResourceManager.GetString("GroupChange", resourceCulture);
            }
        }
        
        internal static string GroupCreate {
            get {
                return ResourceManager.GetString("GroupCreate", resourceCulture);
            }
        }
        
        internal static string GroupMap {
            get {
                return ResourceManager.GetString("GroupMap", resourceCulture);
            }
        }
        
        internal static string GroupRoleGranted {
            get {
                return ResourceManager.GetString("GroupRoleGranted", resourceCulture);
            }
        }
        
        internal static string GroupRoleRemoved {
            get {
                return ResourceManager.GetString("GroupRoleRemoved", resourceCulture);
            }
        }
        
        internal static string GroupUnmap {
            get {
                return ResourceManager.GetString("GroupUnmap", resourceCulture);
            }
        }
        
        internal static string Instrument {
            get {
                return ResourceManager.GetString("Instrument", resourceCulture);
            }
        }
        
        internal static string InstrumentConfigured {
            get {
                return ResourceManager.GetString("InstrumentConfigured", resourceCulture);
            }
        }
        
        internal static string InstrumentLocked {
            get {
                return ResourceManager.GetString("InstrumentLocked", resourceCulture);
            }
        }
        
        internal static string InstrumentUnlocked {
            get {
                return ResourceManager.GetString("InstrumentUnlocked", resourceCulture);
            }
        }
        
        internal static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        internal static string OneChangeFormat {
            get {
                return ResourceManager.GetString("OneChangeFormat", resourceCulture);
            }
        }
        
        internal static string PasswordForUserWasReset {
            get {
                return ResourceManager.GetString("PasswordForUserWasReset", resourceCulture);
            }
        }
        
        internal static string PrintServer {
            get {
                return ResourceManager.GetString("PrintServer", resourceCulture);
            }
        }
        
        internal static string Printer {
            get {
                return ResourceManager.GetString("Printer", resourceCulture);
            }
        }
        
        internal static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        internal static string ProjectGroup {
            get {
                return ResourceManager.GetString("ProjectGroup", resourceCulture);
            }
        }
        
        internal static string RemovePermissionFromRole {
            get {
                return ResourceManager.GetString("RemovePermissionFromRole", resourceCulture);
            }
        }
        
        internal static string RemoveUserFromGroup {
            get {
                return ResourceManager.GetString("RemoveUserFromGroup", resourceCulture);
            }
        }
        
        internal static string RestorePermissionsInheritance {
            get {
                return ResourceManager.GetString("RestorePermissionsInheritance", resourceCulture);
            }
        }
        
        internal static string RoleChange {
            get {
                return ResourceManager.GetString("RoleChange", resourceCulture);
            }
        }
        
        internal static string RoleCreate {
            get {
                return ResourceManager.GetString("RoleCreate", resourceCulture);
            }
        }
        
        internal static string RoleDelete {
            get {
                return ResourceManager.GetString("RoleDelete", resourceCulture);
            }
        }
        
        internal static string Site {
            get {
                return ResourceManager.GetString("Site", resourceCulture);
            }
        }
        
        internal static string SuccessfulLogin {
            get {
                return ResourceManager.GetString("SuccessfulLogin", resourceCulture);
            }
        }
        
        internal static string UnsuccessfulAttemptToChangePassword {
            get {
                return ResourceManager.GetString("UnsuccessfulAttemptToChangePassword", resourceCulture);
            }
        }
        
        internal static string UserChange {
            get {
                return ResourceManager.GetString("UserChange", resourceCulture);
            }
        }
        
        internal static string UserChangePassword {
            get {
                return ResourceManager.GetString("UserChangePassword", resourceCulture);
            }
        }
        
        internal static string UserCreate {
            get {
                return ResourceManager.GetString("UserCreate", resourceCulture);
            }
        }
        
        internal static string UserDelete {
            get {
                return ResourceManager.GetString("UserDelete", resourceCulture);
            }
        }
        
        internal static string UserDisabled {
            get {
                return ResourceManager.GetString("UserDisabled", resourceCulture);
            }
        }
        
        internal static string UserEnabled {
            get {
                return ResourceManager.GetString("UserEnabled", resourceCulture);
            }
        }
        
        internal static string UserIsDisabled {
            get {
                return ResourceManager.GetString("UserIsDisabled", resourceCulture);
            }
        }
        
        internal static string UserIsTemporarilyBlocked {
            get {
                return ResourceManager.GetString("UserIsTemporarilyBlocked", resourceCulture);
            }
        }
        
        internal static string UserMap {
            get {
                return ResourceManager.GetString("UserMap", resourceCulture);
            }
        }
        
        internal static string UserRoleGranted {
            get {
                return ResourceManager.GetString("UserRoleGranted", resourceCulture);
            }
        }
        
        internal static string UserRoleRemoved {
            get {
                return ResourceManager.GetString("UserRoleRemoved", resourceCulture);
            }
        }
        
        internal static string UserUnmap {
            get {
                return ResourceManager.GetString("UserUnmap", resourceCulture);
            }
        }
    }
}
