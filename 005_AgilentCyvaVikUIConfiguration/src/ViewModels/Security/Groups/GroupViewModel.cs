/*
 * Subclass of GroupSimpleViewModel offering a parameterless constructor and one that hands a group
 * to the base.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
  public class GroupViewModel : GroupSimpleViewModel
  {
    public GroupViewModel()
    {
    }

    public GroupViewModel(SharedServices.Security.Group group)
      : base(group)
    {
    }
  }
}
