namespace Agilent.CyvaVik.Storage.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.CyvaVik.Storage.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string DriveNotReady {
            get {
                return ResourceManager.GetString("DriveNotReady", resourceCulture);
            }
        }
        
        internal static string ECM_RootNode {
            get {
                return ResourceManager.GetString("ECM_RootNode", resourceCulture);
            }
        }
        
        internal static string ErrorEmptyPath {
            get {
                return ResourceManager.GetString("ErrorEmptyPath", resourceCulture);
            }
        }
        
        internal static string Error_AFS_DuplicateToken {
            get {
                return ResourceManager.GetString("Error_AFS_DuplicateToken", resourceCulture);
            }
        }
        
        internal static string Error_AFS_LogonUserFailed {
            get {
                return ResourceManager.GetString("Error_AFS_LogonUserFailed", resourceCulture);
            }
        }
        
        internal static string Error_InvalidLocation {
            get {
                return ResourceManager.GetString("Error_InvalidLocation", resourceCulture);
            }
        }
        
        internal static string MissingDrive {
            get {
                return ResourceManager.GetString("MissingDrive", resourceCulture);
            }
        }
        
        internal static string WrongDriveType {
            get {
                return ResourceManager.GetString("WrongDriveType", resourceCulture);
            }
        }
    }
}
