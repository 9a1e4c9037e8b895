using System;

namespace Agilent.CyvaVik.UI.Shell
{
    /// <summary>
    /// Ends the startup without a further message: what stopped it (no server connection, a sign-in
    /// that was given up) was already shown to the user.
    /// </summary>
    [Serializable]
    public class ApplicationInitializationException : Exception
    {
        public ApplicationInitializationException()
            : base("The application could not be initialized.")
        {
        }
    }
}
