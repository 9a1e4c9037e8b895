namespace Agilent.CyvaVik.SharedServices.Properties {
    /// <summary>
    ///   A strongly-typed resource class for the texts in Resources.resx.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Agilent.CyvaVik.SharedServices.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Looks up a localized string similar to Everyone.
        /// </summary>
        internal static string EveryoneName {
            get { return ResourceManager.GetString("EveryoneName", Culture); }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All users.
        /// </summary>
        internal static string EveryoneDescription {
            get { return ResourceManager.GetString("EveryoneDescription", Culture); }
        }
    }
}
