using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Attachments;

namespace Agilent.CyvaVik.SharedServices {
    internal sealed class AttachmentsContainer : IMixedDictionary {
        private readonly Connection _connection;
        private readonly DataObjectRef _obj;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentsContainer"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="obj">The project.</param>
        internal AttachmentsContainer(Connection connection, DataObjectRef obj) {
            _obj = obj;
            _connection = connection;
        }

        private IEntityService EntityService{
            get{
                return _connection.InnerConnection.EntityClient;
            }
        }

        /// <summary>
        /// Gets a target of a property. If no property with specified <paramref name="name"/> exists then <see cref="PropertyNotFoundException"/> is thrown.
        /// </summary>
        /// <typeparam name="T">The type of property target</typeparam>
        /// <param name="name">The name.</param>
        public T Get<T>(string name) {
            Attachment attachment = EntityService.ReadAttachment(_obj, name, true);
            return attachment.Read<T>();
        }

        /// <summary>
        /// Gets a target of a property. If no property with specified <paramref name="name"/> exists then <c>false</c> is returned.
        /// </summary>
        /// <typeparam name="T">The type of property target</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public bool TryGet<T>(string name, out T value) {
            Attachment attachment = EntityService.ReadAttachment(_obj, name, false);
            if (attachment == null) {
                value = default(T);
                return false;
            }
            return attachment.TryRead(out value);
        }

        /// <summary>
        /// Creates or updates a property
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void Set<T>(string name, T value) {
            var attachment = new Attachment(_obj, name, value);
            EntityService.WriteAttachment(_obj, name, attachment);
        }

        /// <summary>
        /// Removes a property. If no property with specified <paramref name="name"/> exists then operation has no effect.
        /// </summary>
        /// <param name="name">The name.</param>
        public void Remove(string name) {
            EntityService.DeleteAttachment(_obj, name);
        }

        /// <summary>
        /// Names of all properties.
        /// </summary>
        public string[] Keys {
            get {
                return EntityService.GetAttachmentNames(_obj);
            }
        }

        /// <summary>
        /// Count of all properties.
        /// </summary>
        public int Count {
            get {
                return Keys.Length;
            }
        }

        /// <summary>
        /// Determines whether a property exists.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool Contains(string key) {
            return EntityService.DoesAttachmentExist(_obj, key);
        }

        /// <summary>
        /// Removes all properties.
        /// </summary>
        public void Clear() {
            foreach (var name in Keys)
                Remove(name);
        }
    }
}
