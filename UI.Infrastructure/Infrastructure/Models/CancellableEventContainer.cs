namespace Agilent.CyvaVik.UI.Infrastructure.Models
{
    /// <summary>
    /// The payload of an event that its subscribers may cancel: a subscriber calls Cancel with the
    /// reason that the publisher shows.
    /// </summary>
    public class CancellableEventContainer<T>
    {
        public T EventObject { get; set; }

        public bool IsEventCanceled { get; private set; }

        public string Reason { get; private set; }

        public void Cancel(string reason)
        {
            IsEventCanceled = true;
            Reason = reason;
        }
    }
}
