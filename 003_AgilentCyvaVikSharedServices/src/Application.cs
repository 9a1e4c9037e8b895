using System.Collections.Generic;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents an CyvaVik Shared Services Application.
    /// </summary>
    public sealed class Application : Entity {
		/// <summary>
		/// KeyComparer
		/// </summary>
		public static readonly IEqualityComparer<Application> KeyComparer = new AppComparer();
		private class AppComparer: IEqualityComparer<Application>
		{
			public bool Equals(Application x, Application y)
			{
				return x.UniqueKey == y.UniqueKey;
			}

			public int GetHashCode(Application obj)
			{
				return obj.UniqueKey.GetHashCode();
			}
		}

		private readonly string _key;

        /// <summary>
        /// Initializes the Application entity for new request.
        /// </summary>
        /// <param name="key">The key.</param>
        public Application(string key)
        {
            _key = key;
            InnerData.UniqueKey = key;
        	Controlling = false;
        }

        /// <summary>
        /// Initializes the Application entity for data reading.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="innerApplication">The inner application.</param>
        internal Application(Connection connection, Agilent.CyvaVik.EntityServices.Applications.Application innerApplication)
            : base(connection, innerApplication) {
            _key = innerApplication.UniqueKey;
        }

	    /// <summary>
		/// Gets unique user-defined application key.
		/// </summary>
		public string UniqueKey
		{
			get { return _key; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this application supports projects.
        /// If <c>true</c> an application can access projects.
		/// </summary>
		public bool AreProjectsSupported
		{
			get { return InnerData.AreProjectsEnabled; }
			set { InnerData.AreProjectsEnabled = value; }
		}

        /// <summary>
        /// Gets or sets a value indicating whether this application supports project ACL functionality.
        /// If <c>true</c> an application can configure and query project access control lists.
        /// </summary>
        public bool Controlling
        {
            get { return InnerData.Controlling; }
            set { InnerData.Controlling = value; }
        }

        internal Agilent.CyvaVik.EntityServices.Applications.Application InnerData {
            get { return (Agilent.CyvaVik.EntityServices.Applications.Application) base.InnerData; }
            set { base.InnerData = value; }
        }

        /// <summary>
        /// Creates the specified application.
        /// </summary>
        /// <param name="connection">The user session with server.</param>
        public void Create(Connection connection)
        {
            State.Check(EntityState.New);
            Connection = connection;

			DataObjectRef objRef = Manager.CreateApplication(InnerData);
			InnerData = Manager.ReadApplication(objRef);
			Connection.Applications.Refresh();
		}

        /// <summary>
        /// Updates this instance with data from server.
        /// </summary>
        public override void Update()
        {
            State.Check(EntityState.Loaded);

            Manager.UpdateApplication(InnerData);
            InnerData = Manager.ReadApplication(Reference);
            Connection.Applications.Refresh();
		}

        /// <summary>
        /// Deletes the Application.
        /// </summary>
        public void Delete()
        {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            
			Manager.DeleteApplication(Reference);
            State.Set(EntityState.Deleted);

            Connection.Applications.Refresh();
        }

        /// <summary>
        /// Creates a new inner data object for this instance.
        /// </summary>
        /// <returns>The inner data object</returns>
        protected override BaseObject LoadNewObject() {
            return new Agilent.CyvaVik.EntityServices.Applications.Application();
        }

        /// <summary>
        /// Gets the activity log subsystem.
        /// </summary>
        /// <value>
        /// The activity log subsystem.
        /// </value>
        protected override ActivityLogSubsystem ActivityLogSubsystem {
            get { return ActivityLogSubsystem.System; }
        }

        /// <summary>
        /// Gets the subsystem.
        /// </summary>
        /// <returns></returns>
        internal override Security.Subsystem GetEntitySubsystem() {
            return Security.Subsystem.Administrative;
        }
    }
}
