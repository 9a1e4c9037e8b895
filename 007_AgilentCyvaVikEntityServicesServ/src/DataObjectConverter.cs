/*
 * Converts entities to and from the flat DataObject record: header fields are copied one to one,
 * and the entity's DataMember-marked fields and properties travel as named metadata items through
 * a MetadataSerializer. The EntityTypesLookup given at construction supplies the DataObjectType
 * for an entity's class. That type's Reference and AlternateId are written into the record and
 * checked by the AssertDOType methods. Writing and reading walk the same member list and derive
 * names the same way, so a name written by ConvertToDataObject is the one ConvertFromDataObject
 * searches for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.Domain.Adaptation;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class DataObjectConverter
    {
        private readonly EntityTypesLookup _typeLookup;

        public DataObjectConverter(EntityTypesLookup typeLookup)
        {
            _typeLookup = typeLookup;
        }

        public EntityTypesLookup TypeLookup
        {
            get { return _typeLookup; }
        }

        /// <summary>
        /// Compares by TypeRef only; the AlternateId values appear just in the exception message.
        /// If T has no registered definition, the lookup throws KeyNotFoundException before any
        /// comparison.
        /// </summary>
        public void AssertDOType<T>(DataObjectInfo dataObj) where T : BaseObject, new()
        {
            var expectedType = _typeLookup.GetDOType<T>();

            if (!dataObj.TypeRef.Equals(expectedType.Reference))
            {
                throw new WrongDataObjectTypeException(string.Format("Expected type is {0}, but was: {1}",
                    expectedType.AlternateId, dataObj.TypeAlternateId));
            }
        }

        /// <summary>
        /// Passes when TypeRef matches either type's Reference; this message names the expected
        /// types by Name rather than AlternateId.
        /// </summary>
        public void AssertDOType<T1, T2>(DataObjectInfo dataObj)
            where T1 : BaseObject, new()
            where T2 : BaseObject, new()
        {
            var expectedType1 = _typeLookup.GetDOType<T1>();
            var expectedType2 = _typeLookup.GetDOType<T2>();

            if (!dataObj.TypeRef.Equals(expectedType1.Reference) &&
                !dataObj.TypeRef.Equals(expectedType2.Reference))
            {
                throw new WrongDataObjectTypeException(string.Format(
                    "Expected types are either {0} or {1}, but was: {2}",
                    expectedType1.Name, expectedType2.Name, dataObj.TypeAlternateId));
            }
        }

        /// <summary>
        /// Metadata names that differ from the member names; the others are named after their member
        /// (without a leading underscore).
        /// </summary>
        private static readonly Dictionary<string, string> MetadataNames = new Dictionary<string, string>
        {
            { "InstrumentDriver.UniqueKey", "driver" },
            { "InstrumentDriver.Application", "application" },
        };

        private static readonly MetadataSerializer MdSerializer = new MetadataSerializer();

        /// <summary>
        /// The record of the entity: its type, reference, parent, name, description and stamps, and each
        /// data member of the entity's own classes (not its change log) as one metadata item.
        /// </summary>
        public DataObject ConvertToDataObject<T>(T entity) where T : BaseObject
        {
            // Uses the runtime type, not T, so a subclass passed as its base type is recorded
            // under the subclass's own definition.
            DataObjectType doType = _typeLookup.GetDOType(entity.GetType());
            var metadata = new List<Metadata>();
            foreach (var member in StoredMembers(entity.GetType()))
            {
                Metadata md = MdSerializer.Serialize(MetadataName(member), GetValue(member, entity), MemberType(member));
                // A null result drops the member from the record; when read back, that member
                // keeps the value new T gave it.
                if (md != null)
                    metadata.Add(md);
            }

            return new DataObject
            {
                Reference = entity.Reference,
                ParentRef = entity.ParentRef,
                TypeRef = doType.Reference,
                TypeAlternateId = doType.AlternateId,
                Acl = entity.Acl,
                Name = entity.Name,
                Description = entity.Description,
                CreatedBy = entity.CreatedBy,
                CreatedTime = entity.CreatedDate,
                LastModifiedBy = entity.LastModifiedBy,
                LastModifiedTime = entity.ModifiedDate,
                Metadata = metadata.ToArray()
            };
        }

        /// <summary>The entity that <see cref="ConvertToDataObject{T}"/> made the record of.</summary>
        public T ConvertFromDataObject<T>(DataObject dataObject) where T : BaseObject, new()
        {
            T entity = ConvertToEntityInfo<T>(dataObject);
            var metadata = dataObject.Metadata ?? new Metadata[0];
            // Members come from typeof(T). Items T has no member for are ignored, and members
            // without an item keep their defaults.
            foreach (var member in StoredMembers(typeof(T)))
            {
                // If two items share a name, the first one wins.
                Metadata md = metadata.FirstOrDefault(m => m.Name == MetadataName(member));
                if (md != null)
                    SetValue(member, entity, MdSerializer.Deserialize(md, MemberType(member)));
            }
            return entity;
        }

        /// <summary>
        /// Walks from the given class up through its bases and stops before EntityInfo, so the
        /// header members are never yielded; the type must derive from EntityInfo. DeclaredOnly
        /// makes each class report only its own members, so an inherited member is not yielded
        /// twice. The most derived class's members come first.
        /// </summary>
        private static IEnumerable<MemberInfo> StoredMembers(System.Type type)
        {
            for (var t = type; t != typeof(EntityInfo); t = t.BaseType)
            {
                foreach (var member in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The attribute is checked without inheritance, and ChangeLog members are
                    // skipped even when marked.
                    if ((member is FieldInfo || member is PropertyInfo) && member.IsDefined(typeof(DataMemberAttribute), false)
                        && MemberType(member) != typeof(ChangeLog))
                        yield return member;
                }
            }
        }

        private static string MetadataName(MemberInfo member)
        {
            string name;
            // For example, a field _serialNumber declared on Instrument becomes "serialNumber",
            // while UniqueKey declared on InstrumentDriver becomes "driver". TrimStart removes
            // every leading underscore, and the key uses the simple class name only.
            return MetadataNames.TryGetValue(member.DeclaringType.Name + "." + member.Name, out name) ? name : member.Name.TrimStart('_');
        }

        private static System.Type MemberType(MemberInfo member)
        {
            var field = member as FieldInfo;
            // The cast relies on StoredMembers yielding only fields and properties.
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetValue(MemberInfo member, object entity)
        {
            var field = member as FieldInfo;
            return field != null ? field.GetValue(entity) : ((PropertyInfo)member).GetValue(entity, null);
        }

        private static void SetValue(MemberInfo member, object entity, object value)
        {
            var field = member as FieldInfo;
            if (field != null)
                field.SetValue(entity, value);
            else
                ((PropertyInfo)member).SetValue(entity, value, null);
        }

        /// <summary>
        /// Copies only the header fields; the record's TypeRef is not checked and no metadata is
        /// read.
        /// </summary>
        public static T ConvertToEntityInfo<T>(DataObjectInfo objInfo)
            where T : EntityInfo, new()
        {
            var result = new T
            {
                Reference = objInfo.Reference,
                Acl = objInfo.Acl,
                Name = objInfo.Name,
                Description = objInfo.Description,
                ParentRef = objInfo.ParentRef,
                CreatedBy = objInfo.CreatedBy,
                CreatedDate = objInfo.CreatedTime,
                LastModifiedBy = objInfo.LastModifiedBy,
                ModifiedDate = objInfo.LastModifiedTime
            };

            return result;
        }
    }
}
