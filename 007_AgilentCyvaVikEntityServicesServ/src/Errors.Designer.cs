namespace Agilent.CyvaVik.EntityServices.Service {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Errors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Errors() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.CyvaVik.EntityServices.Service.Errors", typeof(Errors).Assembly);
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
        
        internal static string AccessControlCantBeChangedFromTechSession {
            get {
                return ResourceManager.GetString("AccessControlCantBeChangedFromTechSession", resourceCulture);
            }
        }
        
        internal static string ControllerWithInstrumentCannotBeDeleted {
            get {
                return ResourceManager.GetString("ControllerWithInstrumentCannotBeDeleted", resourceCulture);
            }
        }
        
        internal static string FailedToAssignEverythingToRootLocation {
            get {
                return ResourceManager.GetString("FailedToAssignEverythingToRootLocation", resourceCulture);
            }
        }
        
        internal static string FailedToAssignEverythingToRootPrjGroup {
            get {
                return ResourceManager.GetString("FailedToAssignEverythingToRootPrjGroup", resourceCulture);
            }
        }
        
        internal static string FailedToRemoveEverythingFromRootLocation {
            get {
                return ResourceManager.GetString("FailedToRemoveEverythingFromRootLocation", resourceCulture);
            }
        }
        
        internal static string FailedToRemoveEverythingFromRootPrjGroup {
            get {
                return ResourceManager.GetString("FailedToRemoveEverythingFromRootPrjGroup", resourceCulture);
            }
        }
        
        internal static string OnlyOwnerCanChangePassword {
            get {
                return ResourceManager.GetString("OnlyOwnerCanChangePassword", resourceCulture);
            }
        }
        
        internal static string TryToRemoveAccessControlFromYouself {
            get {
                return ResourceManager.GetString("TryToRemoveAccessControlFromYouself", resourceCulture);
            }
        }
        
        internal static string UserDoesNotHavePermission {
            get {
                return ResourceManager.GetString("UserDoesNotHavePermission", resourceCulture);
            }
        }
        
        internal static string UserDoesNotHavePermissions {
            get {
                return ResourceManager.GetString("UserDoesNotHavePermissions", resourceCulture);
            }
        }
        
        internal static string UserDoesNotHaveSecManagementPermission {
            get {
                return ResourceManager.GetString("UserDoesNotHaveSecManagementPermission", resourceCulture);
            }
        }
    }
}
