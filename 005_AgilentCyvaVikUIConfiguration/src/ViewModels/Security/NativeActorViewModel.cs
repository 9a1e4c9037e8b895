/*
 * Base for actors built from native security data. These actors expose no principal, so reading
 * Principal always throws NotSupportedException.
 */
namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
  using System;

  using Agilent.CyvaVik.SharedServices.Security;

  public abstract class NativeActorViewModel : BasicSecurityActor
  {
    protected NativeActorViewModel()
    {
    }

    public override IPrincipal Principal
    {
      get
      {
        throw new NotSupportedException("There is no principal for NativeActorViewModel");
      }
    }
  }
}
