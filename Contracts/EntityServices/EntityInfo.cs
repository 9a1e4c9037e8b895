using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.SharedServices.Helpers;

namespace Agilent.CyvaVik.EntityServices
{
    /// <summary>
    /// What every entity has: its reference, parent, access control list, name and history.
    /// </summary>
    [DataContract]
    public class EntityInfo
    {
        [DataMember] public DataObjectRef Reference { get; set; }
        [DataMember] public DataObjectRef ParentRef { get; set; }
        [DataMember] public AclRef Acl { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string CreatedBy { get; set; }
        [DataMember] public DateTime CreatedDate { get; set; }
        [DataMember] public string LastModifiedBy { get; set; }
        [DataMember] public DateTime ModifiedDate { get; set; }
    }

    /// <summary>
    /// An entity with its user-defined attributes and the changes made to it since it was read,
    /// which travel with it to the service.
    /// </summary>
    [DataContract]
    public class BaseObject : EntityInfo
    {
        [DataMember] private LazySerializableDictionary _attributes;
        [DataMember] private ChangeLog _changeLog;

        public IMixedDictionary Attributes
        {
            get { return _attributes ?? (_attributes = new LazySerializableDictionary()); }
        }

        public ChangeLog ChangeLog
        {
            get { return _changeLog ?? (_changeLog = new ChangeLog()); }
        }
    }

    /// <summary>
    /// The parameters changed on an entity, each with its first and its last value.
    /// </summary>
    [DataContract]
    public class ChangeLog
    {
        [DataContract]
        internal class Change
        {
            [DataMember] public string Parameter;
            [DataMember] public string Initial;
            [DataMember] public string New;
        }

        [DataMember] private List<Change> _changes;

        private List<Change> Changes
        {
            get { return _changes ?? (_changes = new List<Change>()); }
        }

        public void AddChange(string parameterName, string oldValue, string newValue)
        {
            if (oldValue == newValue)
                return;

            var change = Changes.FirstOrDefault(c => c.Parameter == parameterName);
            if (change == null)
                Changes.Add(new Change { Parameter = parameterName, Initial = oldValue, New = newValue });
            else
                change.New = newValue;
        }

        /// <summary>
        /// One line per changed parameter, made by <paramref name="changeFormat"/> from the
        /// parameter name ({0}), the first value ({1}) and the last value ({2}).
        /// </summary>
        public string GetSummary(string changeFormat)
        {
            return string.Join(Environment.NewLine,
                Changes.Select(c => string.Format(changeFormat, c.Parameter, c.Initial, c.New)).ToArray());
        }
    }
}
