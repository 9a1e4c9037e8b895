/*
 * Reads and updates the single root site record by converting between the Site entity and its
 * stored data object. Updates check Site_Edit rights on the converted object and log the change
 * before persisting it.
 */
using System.ServiceModel;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Sites;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
    /// <summary>
    /// Site business layer
    /// </summary>
    public class SiteManager : BaseEntityManager, ISiteManager
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public SiteManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions)
        {
        }

        #endregion

        #region ISiteManager Members
        /// <summary>
        /// Read site
        /// </summary>
        /// <returns>Site</returns>
        public Site ReadSite()
        {
            DataObject doEntity = ReadRoot<Site>();
            // The root data object is converted back into a Site entity for the caller.
            Site site = DoConverter.ConvertFromDataObject<Site>(doEntity);
            return site;
        }

        /// <summary>
        /// Update site
        /// </summary>
        /// <param name="site">site entity</param>
        public void UpdateSite(Site site)
        {
            DataObject doEntity = DoConverter.ConvertToDataObject(site);

            // Order matters here: the permission check runs on the converted data object before
            // the log entry and the write.
            AuthManager.CheckPermissions(doEntity, Permissions.Site_Edit);

            LogWriter.LogUpdated(site);

            // The same converted data object that was checked is the one that gets persisted.
            Services.DataObjectService.UpdataDataObject(doEntity);
        }

        #endregion
    }
}
