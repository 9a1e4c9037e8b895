using System;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    /// <summary>Thrown when a view model is used in a way its view does not allow.</summary>
    [Serializable]
    public class UiException : Exception
    {
        public UiException(string message)
            : base(message)
        {
        }
    }
}
