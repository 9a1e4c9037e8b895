using Agilent.CyvaVik.Data;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.SharedServices.Security;
using static Agilent.CyvaVik.SharedServices.UserSession;
using Agilent.CyvaVik.Storage;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SecurityData = Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// For internal use only.
	/// Base class for entities.
	/// </summary>
	public abstract class Entity : ISecureEntity, ILoggable
	{
        private Connection _connection;
        private readonly EntityStateMachine _state = new EntityStateMachine();
        private AttachmentsContainer _attachments;
        private UserSettingsContainer _userSettings;
        //
        // keep inner data
        //
        private BaseObject _innerData;
        private DataObjectRef _reference;
        private SecurableObject _secuity;

        /// <summary>
        /// Updates this instance with data from server.
        /// </summary>
        public abstract void Update();
        /// <summary>
        /// Gets the subsystem.
        /// </summary>
        /// <returns></returns>
        internal abstract Security.Subsystem GetEntitySubsystem();
        /// <summary>
        /// Gets the activity log subsystem.
        /// </summary>
        /// <value>
        /// The activity log subsystem.
        /// </value>
        protected abstract ActivityLogSubsystem ActivityLogSubsystem { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class.
        /// </summary>
        protected Entity() {
            _reference = DataObjectRef.Empty;
            _innerData = LoadNewObject();
            _state.Set(EntityState.New);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="objRef">The object reference.</param>
        protected Entity(Connection connection, DataObjectRef objRef) {
            Connection = connection;
            _reference = objRef;
            State.Set(EntityState.NotLoaded);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="innerData">The inner data.</param>
        protected Entity(Connection connection, BaseObject innerData) {
            Connection = connection;
            InnerData = innerData;
        }

        /// <summary>
        /// Gets the data object reference.
        /// </summary>
        /// <value>The data object reference.</value>
        internal DataObjectRef Reference {
            get {
                return _reference;
            }
        }
		
		/// <summary>
		/// Gets the unique identifier of the project.
		/// </summary>
		public int Id {
			get { return _reference.Id; }
		}

        /// <summary>
        /// Determines whether data storage contains the same version of inner data as this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if entity in storage is up to date
        /// </returns>
        public EntityPersistentState GetPersistentState() {
            State.Check(EntityState.NotLoaded | EntityState.Loaded);

            EntityInfo current;
            try {
                current = Manager.GetEntityInfo(Reference);
            } catch(UserPermissionsException) {
                return EntityPersistentState.Inaccessible;
            } catch (EntityNotFoundException) {
                return EntityPersistentState.DoesNotExist;
            }

            if (current.ModifiedDate > InnerData.ModifiedDate)
                return EntityPersistentState.OutOfDate;
            return EntityPersistentState.UpToDate;
        }

        /// <summary>
        /// Gets or sets the inner data.
        /// </summary>
        /// <value>The inner data.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected BaseObject InnerData {
            get {
                if(_innerData != null)
                    State.Check(EntityState.New | EntityState.Loaded);
                else {
                    State.Check(EntityState.NotLoaded);
                    _innerData = LoadInnerData(Reference);
                    State.Set(EntityState.Loaded);
                }
                return _innerData;
            }
            set {
                _innerData = value;
                _reference = _innerData.Reference;
                State.Set(EntityState.Loaded);
            }
        }

        /// <summary>
        /// Lazy loads an inner data object for this instance.
        /// </summary>
        /// <param name="objRef">The object reference.</param>
        /// <returns>The inner data object</returns>
        protected virtual BaseObject LoadInnerData(DataObjectRef objRef) {
            throw new NotSupportedException("Lazy loading is not supported by this entity");
        }

        /// <summary>
        /// Creates a new inner data object for this instance.
        /// </summary>
        /// <returns>The inner data object</returns>
        protected virtual BaseObject LoadNewObject() {
            throw new NotSupportedException("Creation of new instances is not supported by this entity");
        }

        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>The connection.</value>
        internal Connection Connection {
            get { return _connection; }
            set { _connection = value; }
        }

        /// <summary>
        /// Gets the state machine.
        /// </summary>
        /// <value>The state machine.</value>
        internal EntityStateMachine State {
            get { return _state; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public String Name {
            get {
                return this.InnerData.Name;
            }
            set {
                LogChange(ActivityLogMessages.EntityNameParameter, this.InnerData.Name, value);
                this.InnerData.Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public String Description {
            get {
                return this.InnerData.Description;
            }
            set {
                LogChange(ActivityLogMessages.EntityDescriptionParameter, this.InnerData.Description, value);
                this.InnerData.Description = value;
            }
        }

        /// <summary>
        /// Gets the repository of user-defined project attributes.
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public virtual IMixedDictionary Attributes {
			get
			{
                return InnerData.Attributes;
            }
		}

        /// <summary>
        /// Gets the repository of user-defined project attachments.
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public virtual IMixedDictionary Attachments {
			get
			{
                State.Check(EntityState.NotLoaded | EntityState.Loaded);
                if(_attachments == null)
                    _attachments = new AttachmentsContainer(Connection, new DataObjectRef(Id));
                return _attachments;
            }
		}

	    /// <summary>
	    /// Gets the user settings.
	    /// </summary>
	    /// <value>
	    /// The user settings.
	    /// </value>
	    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public virtual IMixedDictionary UserSettings {
            get {
                State.Check(EntityState.NotLoaded | EntityState.Loaded);
                if (_userSettings == null)
                    _userSettings = new UserSettingsContainer(Connection, new DataObjectRef(Id), _connection.CurrentUser.UserId);
                return _userSettings;
            }
        }

        /// <summary>
        /// Gets the time the project was created (Coordinated Universal Time).
        /// </summary>
        public DateTime CreationTimeUtc {
            get {
                return this.InnerData.CreatedDate;
            }
        }
		
		/// <summary>
		/// Gets the time the project was last modified (Coordinated Universal Time).
		/// </summary>
		public DateTime LastModificationTimeUtc {
			get {
                return this.InnerData.ModifiedDate;
            }
		}

        /// <summary>
        /// Gets the information for the user that has created the project.
        /// </summary>
        public UserInfo CreatedBy {
            get {
                return new UserInfo(this.InnerData.CreatedBy);
            }
        }
		
		/// <summary>
		/// Gets the information for the user that last modified the project.
		/// </summary>
		public UserInfo LastModifiedBy {
			get {
                return new UserInfo(this.InnerData.LastModifiedBy);
            }
		}

        /// <summary>
        /// Gets the security.
        /// </summary>
        /// <value>The security.</value>
        internal SecurableObject Secuity {
            get {
                State.Check(EntityState.NotLoaded | EntityState.Loaded);
                if (_secuity == null) {
                    if (!Connection.IsUserSession)
                        throw new WrongConnectionTypeException();

                    _secuity = new SecurableObject(Connection, this, 
                        new SecurityData.UserRef(Connection.CurrentUser.UserId),
                        GetEntitySubsystem());
                }
                return _secuity;
            }
        }

        /// <summary>
        /// Gets the identifier of the ACL of the project.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int AclId {
            get {
                return InnerData.Acl.Id;
            }
        }

        /// <summary>
        /// Gets the effective permissions of the project for the current user.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PermissionCollection EffectivePermissions{
            get {
                return Secuity.EffectivePermissions;
            }
        }

        /// <summary>
        /// Gets the effective permissions of the project for the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>Effective permissions of the project for the specified user.</returns>
        public Permission[] GetEffectivePermissionsForUser(User user) {
            return Secuity.GetEffectivePermissionsForUser(user);
        }

        /// <summary>
        /// Gets the first parent project that has a unique set of role definitions. 
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ISecurableObject FirstUniqueAncestor {
            get {
                return Secuity.FirstUniqueAncestor;
            }
        }

        /// <summary>
        /// Gets a value indicating whether a unique ACL is used for the project.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool HasUniqueRoleAssignments {
            get {
                return Secuity.HasUniqueRoleAssignments;
            }
        }

        /// <summary>
        /// Gets the list of role assignments applied to the permission level scope of the access control list (ACL).
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RoleAssignmentCollection RoleAssignments {
            get {
                return Secuity.RoleAssignments;
            }
        }

        /// <summary>
        /// Breaks the ACL inheritance from the parent item.
        /// </summary>
        public void BreakRoleInheritance() {
            Secuity.BreakRoleInheritance();
            if (_innerData != null)
                _innerData = LoadInnerData(Reference);
        }

        /// <summary>
        /// Resets active Role Inheritance by deleting all role assignments, then re-adding the assignments from the parent ACL.
        /// </summary>
        public void ResetRoleInheritance() {
            Secuity.ResetRoleInheritance();
            if (_innerData != null)
                _innerData = LoadInnerData(Reference);
        }

        /// <summary>
        /// Verifies the specified permissions and throws security exception if at least one of the permissions isn't granted.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        /// <exception cref="Agilent.CyvaVik.SecurityAccessDeniedException">
        /// At least one of the required permissions isn't granted.
        /// </exception>
        public void CheckPermissions(params Permission[] permissions) {
            Secuity.CheckPermissions(permissions);
        }

        /// <summary>
        /// Determines whether the current user is granted all specified permissions.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        /// <returns>
        ///   <c>true</c> if current user is granted all specified permissions; otherwise, <c>false</c>.
        /// </returns>
        public bool DoesUserHavePermissions(params Permission[] permissions) {
            return Secuity.DoesUserHavePermissions(permissions);
        }

        /// <summary>
        /// Determines whether specified user is granted all specified permissions.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="permissions">The permissions.</param>
        /// <returns>
        ///   <c>true</c> if user is granted all specified permissions; otherwise, <c>false</c>.
        /// </returns>
        public bool DoesUserHavePermissions(User user, params Permission[] permissions) {
            return Secuity.DoesUserHavePermissions(user, permissions);
        }


        /// <summary>
        /// Invalidates the security information
        /// </summary>
        public void InvalidateSecurityInfo()
        {
            if(_secuity != null)
                Secuity.InvalidateSecurityInfo();
        }

		/// <summary>
		/// Gets the manager.
		/// </summary>
		protected IEntityService Manager
		{
			get
			{
                return _connection.InnerConnection.EntityClient;
			}
		}

		/// <summary>
		/// Creates an entry in the ActivityLog.
		/// </summary>
		/// <param name="message">message to log</param>
		public void LogMessage(string message)
		{
			LogMessage(EventLevel.Normal, message, message);
		}

		/// <summary>
		/// Creates an entry in the ActivityLog.
		/// </summary>
		/// <param name="level">The log category</param>
		/// <param name="message">The log message</param>
		/// <param name="details">The log details</param>
		public void LogMessage(EventLevel level, string message, string details)
		{
            State.Check(EntityState.NotLoaded | EntityState.Loaded);
            _connection.InnerConnection.GetActivityLogManager().LogEvent(level, Id.ToString(), ActivityLogSubsystem, details, message);
        }

		/// <summary>
		/// Logs the change immediatelly. Use instead of LogChange when oldValue isn't available.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
		public void LogChangeImmediately(string parameterName, string oldValue, string newValue) {
            if (State.Current != EntityState.Loaded)
                return;

            string message = string.Format(parameterName, Name);
			string details = string.Format(
                ActivityLogMessages.OneChangeMessageFormat, 
                parameterName, 
                oldValue, 
                newValue);
			LogMessage(EventLevel.Normal, message, details);
        }

        /// <summary>
        /// Logs the change for the specified parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public void LogChange(string parameterName, string oldValue, string newValue) {
            if (State.Current != EntityState.Loaded)
                return;

            if (oldValue != newValue) {
                InnerData.ChangeLog.AddChange(parameterName, oldValue, newValue);
            }
        }

        /// <summary>
        /// Implements IEqualityComparer by comparing Id's of ISecureEntity
        /// </summary>
        protected class Comparer<T> : IEqualityComparer<T>
            where T : class, ISecureEntity
        {
            /// <summary>
            /// Determines whether the specified objects are equal.
            /// </summary>
            /// <param name="x">The first object of type T to compare.</param>
            /// <param name="y">The second object of type T to compare.</param>
            /// <returns>
            /// true if the specified objects are equal; otherwise, false.
            /// </returns>
            public bool Equals(T x, T y) {
                if(x == null || y == null 
                    || x.Id == DataObjectRef.Empty.Id || y.Id == DataObjectRef.Empty.Id) 
                    return object.ReferenceEquals(x, y);
                return x.Id == y.Id;
            }

            /// <summary>
            /// Returns a hash code for the specified object.
            /// </summary>
            /// <param name="obj">The object.</param>
            /// <returns>A hash code for the specified object.</returns>
            /// <exception cref="T:System.ArgumentNullException">
            /// The type of <paramref name="obj"/> is a reference type and <paramref name="obj"/> is null.
            /// </exception>
            public int GetHashCode(T obj) {
                return obj.Id.GetHashCode();
            }
        }
    }
}
