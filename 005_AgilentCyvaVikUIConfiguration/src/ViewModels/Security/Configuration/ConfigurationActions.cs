namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Configuration
{
    /// <summary>
    /// Specifies the authentication change to apply.
    /// </summary>
    public enum AuthenticationActionType
    {
        KeepCurrent,
        NoSecurity,
        Internal,
        WindowsDomain,
        WindowsLocal,
        ECM
    }

    /// <summary>
    /// Specifies the storage change to apply.
    /// </summary>
    public enum StorageActionType
    {
        KeepCurrent,
        Filesystem,
        UNC,
        ECM
    }
}
