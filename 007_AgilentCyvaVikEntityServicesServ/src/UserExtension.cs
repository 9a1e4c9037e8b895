/*
 * Formats a user for display as full name with the domain name in brackets.
 */
using Agilent.CyvaVik.Security.Data;


namespace Agilent.CyvaVik.EntityServices.Service
{
	public static class UserExtension
	{
		public static string GetPrintableName(this User user)
		{
			var baseName = user.DomainAndName;
			// Example: FullName "Lab Admin", DomainAndName "LAB\admin" gives "Lab Admin
			// (LAB\admin)"; an empty FullName gives "LAB\admin".
			return string.IsNullOrEmpty(user.FullName) ? baseName : string.Format("{0} ({1})", user.FullName, baseName);
		}
	}
}
