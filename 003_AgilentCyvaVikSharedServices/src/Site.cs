/*
 * Wraps the single site record in an Entity whose inner data is the site service's Sites.Site,
 * reached through the Manager as site manager. The base class drives loading through the
 * overrides here. Update sends the current inner data and then replaces it with a fresh read, so
 * the wrapper always ends up holding the service's copy. It reports the Administrative security
 * area and the System activity log area.
 */
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Sites;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Site is one of fundamental entities in CyvaVik, and is the physical or
    /// logical grouping of systems. Each site has a name and description, along with
    /// the following:
    /// <list type="bullet">
    ///     <item>
    ///         <term>A storage location</term>
    ///     </item>
    /// </list>
    /// 
    /// </summary>
    public sealed class Site : Entity
    {
        /// <summary>
        /// Being const, this value is compiled into any caller that uses it.
        /// </summary>
        public  const string StorageAttachmentKey = "StoragePath";

        /// <summary>
        /// Constructor of a Site object
        /// </summary>
        internal Site(Connection connection, Agilent.CyvaVik.EntityServices.Sites.Site innerSite)
            : base(connection, innerSite)
        {
        }

        /// <summary>
        /// Since we are just a wrapper around an inner API worker object, we
        /// need to be able to get/set it.
        /// </summary>
        internal new Agilent.CyvaVik.EntityServices.Sites.Site InnerData
        {
            // The cast assumes the base holds a Sites.Site; any other type throws
            // InvalidCastException. Code that sees this object as an Entity gets the hidden base
            // property instead.
            get { return (Agilent.CyvaVik.EntityServices.Sites.Site)(base.InnerData); }
            set { base.InnerData = value; }
        }
        #region Entity base methods
        /// <summary>
        /// Updates the object's persisted data.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The entity's current properties will be sent to the site manager
        /// to be saved, and the entity's data is then read back from it.
        /// </para>
        /// </remarks>
        public override void Update()
        {
            // Update is only allowed once the entity is Loaded.
            State.Check(EntityState.Loaded);
            Manager.UpdateSite(InnerData);
            // Reading back after the write means local data mirrors what the service stored, not
            // what was sent.
            this.InnerData = Manager.ReadSite();
        }

        /// <summary>
        /// doRef is ignored, so every load yields the same site.
        /// </summary>
        protected override BaseObject LoadInnerData(DataObjects.Data.DataObjectRef doRef)
        {
            // the id is not used as the service only returns one site at this time.
            return Manager.ReadSite();
        }

        protected override BaseObject LoadNewObject()
        {
            // Blank inner object for a site not yet read from the service.
            return new Agilent.CyvaVik.EntityServices.Sites.Site();
        }

        internal override Security.Subsystem GetEntitySubsystem()
        {
            // Checks on site operations fall under the Administrative area.
            return Security.Subsystem.Administrative;
        }

        protected override ActivityLogSubsystem ActivityLogSubsystem
        {
            // Site changes are logged under the System area.
            get { return ActivityLogSubsystem.System; }
        }


        #endregion
    }
}
