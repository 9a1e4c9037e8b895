/*
 * Adds a per-item IsSelected flag to a group view model, so each group in a list can carry its own
 * selection state.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
  using Agilent.CyvaVik.SharedServices.Security;

  public class GroupSelectionViewModel : GroupViewModel
  {
    private bool _isSelected;

    public bool IsSelected
    {
      get
      {
        return this._isSelected;
      }

      set
      {
        this.SetValue(ref this._isSelected, value, "IsSelected");
      }
    }

    public GroupSelectionViewModel(Group group)
      : base(group)
    {
    }
  }
}
