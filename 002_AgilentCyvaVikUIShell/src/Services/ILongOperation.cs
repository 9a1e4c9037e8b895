using System;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    /// <summary>
    /// Defines contract for long operation.
    /// </summary>
    internal interface ILongOperation
    {
        /// <summary>
        /// Executes a certain work.
        /// This method performs in separate thread.
        /// </summary>
        void DoWork();

        /// <summary>
        /// Shows result in UI.
        /// This method performs in the same thread where calling <code>BeginDoWork</code>.
        /// </summary>
        void ShowResult();

        /// <summary>
        /// Shows the error in UI.
        /// This method performs in the same thread where calling <code>BeginDoWork</code>.
        /// </summary>
        /// <param name="ex">The ex.</param>
        void ShowError(Exception ex);
    }
}
