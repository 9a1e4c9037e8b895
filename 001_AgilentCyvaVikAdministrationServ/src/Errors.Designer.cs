namespace Agilent.CyvaVik.Administration.Service
{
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agilent.CyvaVik.Administration.Service.Errors", typeof(Errors).Assembly);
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
        
        internal static string AllProjectsMustBeDeleted {
            get {
                return ResourceManager.GetString("AllProjectsMustBeDeleted", resourceCulture);
            }
        }
        
        internal static string AuthProviderDoesNotSupportECMStorage {
            get {
                return ResourceManager.GetString("AuthProviderDoesNotSupportECMStorage", resourceCulture);
            }
        }
        
        internal static string ECMProviderSupportsOnlyECMStorage {
            get {
                return ResourceManager.GetString("ECMProviderSupportsOnlyECMStorage", resourceCulture);
            }
        }
        
        internal static string MisformattedStoragePath {
            get {
                return ResourceManager.GetString("MisformattedStoragePath", resourceCulture);
            }
        }
        
        internal static string ProjectsAreNotUnderStoragePath {
            get {
                return ResourceManager.GetString("ProjectsAreNotUnderStoragePath", resourceCulture);
            }
        }
        
        internal static string StoragePathDoesNotMatchParams {
            get {
                return ResourceManager.GetString("StoragePathDoesNotMatchParams", resourceCulture);
            }
        }
        
        internal static string UserIsDisabled {
            get {
                return ResourceManager.GetString("UserIsDisabled", resourceCulture);
            }
        }
        
        internal static string YouNeedPermission {
            get {
                return ResourceManager.GetString("YouNeedPermission", resourceCulture);
            }
        }
    }
}
