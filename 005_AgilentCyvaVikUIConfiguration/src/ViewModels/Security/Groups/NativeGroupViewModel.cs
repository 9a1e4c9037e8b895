/*
 * Wraps a security-data group as a native actor. The constructor copies the group's principal
 * reference, that reference's Id, its name and its description. ObjectType reports the group
 * security object type.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security.Groups
{
  using Agilent.CyvaVik.Security.Data;

  public class NativeGroupViewModel : NativeActorViewModel
  {
    public PrincipalRef NativeReference { get; protected set; }

    public NativeGroupViewModel(Group group)
    {
      this.NativeReference = group.PrincipalReference;
      this.Id = group.PrincipalReference.Id;
      this.Name = group.Name;
      this.Description = group.Description;
    }

    public override string ObjectType
    {
      get
      {
        return SecurityObjectType.Group.ToString();
      }
    }
  }
}
