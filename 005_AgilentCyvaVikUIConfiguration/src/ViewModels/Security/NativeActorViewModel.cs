namespace Agilent.CyvaVik.UI.Configuration.ViewModels.Security
{
  using System;

  using SDP = Agilent.CyvaVik.SharedServices.Security;

  public abstract class NativeActorViewModel : BasicSecurityActor
  {
    protected NativeActorViewModel()
    {
    }

    public override SDP.IPrincipal Principal
    {
      get
      {
        throw new NotSupportedException("There is no principal for NativeActorViewModel");
      }
    }
  }
}
