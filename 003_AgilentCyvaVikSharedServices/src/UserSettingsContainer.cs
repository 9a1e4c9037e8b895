/*
 * Exposes one user's settings, stored against a single data object, as a dictionary. Each read,
 * write, delete and query is forwarded to the entity service reached through the connection.
 * Nothing is cached, so every member call goes to the service, and values travel wrapped in
 * Attachment objects keyed by name.
 */
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.UserSettings;
using System.Diagnostics;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    internal sealed class UserSettingsContainer : IMixedDictionary
    {
        private readonly Connection _connection;
        private readonly DataObjectRef _obj;
        private readonly UserRef _ownerRef;

        /// <summary>
        /// The owner id is wrapped once into a user reference, which every service call passes
        /// along with the data object.
        /// </summary>
        internal UserSettingsContainer(Connection connection, DataObjectRef obj, int ownerId)
        {
            _obj = obj;
            _connection = connection;
            _ownerRef = new UserRef(ownerId);
        }

        #region Members
        private IEntityService EntityService
        {
            get { return _connection.InnerConnection.EntityClient; }
        }
        #endregion

        #region IMixedDictionary
        public T Get<T>(string name)
        {
            // Unlike TryGet, no null check follows, so Get depends on the service returning an
            // attachment when passed true.
            Attachment attachment = EntityService.ReadUserSettings(_ownerRef, _obj, name, true);
            return attachment.Read<T>();
        }

        public bool TryGet<T>(string name, out T value)
        {
            Attachment attachment = EntityService.ReadUserSettings(_ownerRef, _obj, name, false);
            // A missing setting yields default(T) and false. An existing one still returns
            // whatever TryRead reports.
            if (attachment == null)
            {
                value = default(T);
                return false;
            }

            return attachment.TryRead<T>(out value);
        }

        public void Set<T>(string name, T value)
        {
            Attachment attachment = new Attachment(_obj, name, value);
            EntityService.WriteUserSettings(_ownerRef, _obj, name, attachment);
        }

        public void Remove(string name)
        {
            EntityService.DeleteUserSettings(_ownerRef, _obj, name);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string[] Keys
        {
            get { return EntityService.GetUserSettingsNames(_ownerRef, _obj); }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count
        {
            get
            {
                return Keys.Length;
            }
        }

        public bool Contains(string key)
        {
            return EntityService.DoesUserSettingsExist(_ownerRef, _obj, key);
        }

        public void Clear()
        {
            // Keys is read once into an array before the loop, so removals do not disturb the
            // iteration; each removal is a separate service call.
            foreach (string key in Keys)
            {
                Remove(key);
            }
        }
        #endregion
    }
}
