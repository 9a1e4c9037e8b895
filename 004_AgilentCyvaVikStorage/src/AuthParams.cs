using Agilent.CyvaVik.SharedServices;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Parameters required to authenticate against remote content repositories.
    /// </summary>
	public class AuthParams
	{
	    public string Login { get; set; }
	    public string Password { get; set; }
	    public string Domain { get; set; }
        public TicketContainer Tickets { get; set; }
	}
}
