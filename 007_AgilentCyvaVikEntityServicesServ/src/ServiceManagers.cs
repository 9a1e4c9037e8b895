namespace Agilent.CyvaVik.EntityServices.Service
{
	/// <summary>The lab service manager; it has no operations yet.</summary>
	public interface ILabServiceManager
	{
	}

	/// <summary>The user instrument service manager; it has no operations yet.</summary>
	public interface IUserInstrumentServiceManager
	{
	}

	/// <summary>The workcell communication service manager; it has no operations yet.</summary>
	public interface IWorkcellCommunicationServiceManager
	{
	}
}
