namespace Agilent.CyvaVik.UI
{
    /// <summary>Decides whether a context menu entry is shown for the object it was opened on.</summary>
    public interface ICommandPredicate
    {
        bool CanShow(object parameter);
    }
}
