/*
 * Keeps every record, the record types and an index of attachments in one shared in-memory object,
 * loaded from the data folder at first use and loaded again whenever DataFolder.Path changes. When
 * nothing is stored yet, it builds the initial types and root records and saves them at once. Read
 * and Change run a caller's function on that object under one lock, and Change saves the whole
 * object once the function returns. Find, Create, CheckName, CheckUniqueKey and RemoveAttachments
 * take the store as a parameter and are meant to run inside such a function. Each attachment's
 * value lives in its own file, named by a prefix and a counter, and the index maps record id, name
 * and owner id to that file's number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Filters;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.Data;
using Attachment = Agilent.CyvaVik.EntityServices.Data.Attachment;

namespace Agilent.CyvaVik.DataObjects.Service
{
    /// <summary>
    /// All records as the data folder keeps them (store "dataobjects"): the types, the records and
    /// the index of attachments, whose values stand each in a file "attachment-N" of their own.
    /// </summary>
    [DataContract(Name = "DataObjects")]
    internal class DataObjectStoreData
    {
        /// <summary>
        /// The highest record id handed out so far; Create increments it before using it, so ids
        /// start at 1 and each new record takes the next one.
        /// </summary>
        [DataMember] public int LastObjectId;
        /// <summary>
        /// The number of the last attachment file created; WriteAttachment moves it forward only
        /// for a new entry, so a rewritten attachment keeps its file.
        /// </summary>
        [DataMember] public int LastAttachmentFile;
        [DataMember] public List<DataObjectType> Types = new List<DataObjectType>();
        [DataMember] public List<DataObject> Objects = new List<DataObject>();
        [DataMember] public List<AttachmentEntry> Attachments = new List<AttachmentEntry>();
    }

    /// <summary>An attachment of a record; <see cref="OwnerId"/> is 0 for the record's own ones.</summary>
    [DataContract]
    internal class AttachmentEntry
    {
        [DataMember] public int ObjectId;
        [DataMember] public string Name;
        [DataMember] public int OwnerId;
        /// <summary>
        /// The number that, after the "attachment-" prefix, names the file holding the value.
        /// </summary>
        [DataMember] public int File;
    }

    /// <summary>
    /// The one shared copy of the records: read from the data folder at first use, changed under one
    /// lock and written through after each change. Callers get copies, never the stored objects.
    /// </summary>
    internal static class DataObjectStore
    {
        private const string StoreName = "dataobjects";
        private const string AttachmentFilePrefix = "attachment-";
        /// <summary>
        /// Guards _data, _loadedFrom and every read or change of the store, including the
        /// attachment files written and deleted inside Change.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// The cached store; it is rebuilt from the data folder when it is null or when _loadedFrom
        /// no longer equals DataFolder.Path.
        /// </summary>
        private static DataObjectStoreData _data;
        private static string _loadedFrom;

        /// <summary>
        /// The record types of the entity service, by the alternate ids its EntityTypesLookup reads,
        /// and the single records it looks up by type: the site and, under it, the roots.
        /// </summary>
        private static readonly string[][] InitialTypes =
        {
            new[] { "Type_System", "Site", "Site" },
            new[] { "Type_RootProjectGroup", "RootProjectGroup", "Projects" },
            new[] { "Type_ProjectGroup", "ProjectGroup", null },
            new[] { "Type_Project", "Project", null },
            new[] { "Type_RootLocation", "RootLocation", "Locations" },
            new[] { "Type_Location", "Location", null },
            new[] { "Type_Instrument", "Instrument", null },
            new[] { "Type_InstrumentController", "InstrumentController", null },
            new[] { "Type_RootInstrumentController", "ControllersRoot", "Controllers" },
            new[] { "Type_InstrumentDriver", "InstrumentDriver", null },
            new[] { "Type_RootInstrumentDriver", "DriversRoot", "Drivers" },
            new[] { "Type_Application", "Application", null },
            new[] { "Type_RootApplication", "ApplicationsRoot", "Applications" },
            new[] { "Type_RootPrinter", "PrintersRoot", "Printers" },
            new[] { "Type_PrintServer", "PrintServer", null },
            new[] { "Type_Printer", "Printer", null },
        };

        /// <summary>The metadata that make the unique key of a record, by type: an application's key, a driver's key with its application.</summary>
        private static readonly Dictionary<string, string[]> UniqueKeys = new Dictionary<string, string[]>
        {
            { "Type_Application", new[] { "UniqueKey" } },
            { "Type_InstrumentDriver", new[] { "driver", "application" } },
        };

        /// <summary>
        /// Must be read under Lock; every public entry point takes the lock before using it.
        /// </summary>
        private static DataObjectStoreData Data
        {
            get
            {
                if (_data == null || _loadedFrom != DataFolder.Path)
                {
                    _loadedFrom = DataFolder.Path;
                    _data = DataFolder.Load<DataObjectStoreData>(StoreName);
                    // Nothing stored yet: build the types and root records and save them, so the
                    // next load finds the same ids.
                    if (_data == null)
                    {
                        _data = CreateInitialData();
                        DataFolder.Save(StoreName, _data);
                    }
                }
                return _data;
            }
        }

        /// <summary>
        /// The function receives the live store, so whatever it returns should be values or copies
        /// rather than stored objects.
        /// </summary>
        public static T Read<T>(Func<DataObjectStoreData, T> read)
        {
            lock (Lock)
                return read(Data);
        }

        /// <summary>Runs <paramref name="change"/>, which checks before it changes anything, and saves.</summary>
        public static T Change<T>(Func<DataObjectStoreData, T> change)
        {
            lock (Lock)
            {
                // If change throws, the save below is skipped; the change functions run their
                // checks first, so a failure leaves nothing altered.
                var result = change(Data);
                DataFolder.Save(StoreName, _data);
                return result;
            }
        }

        public static void Change(Action<DataObjectStoreData> change)
        {
            // Wraps the action as a function that returns a dummy value, so both overloads share
            // one save path.
            Change(d => { change(d); return 0; });
        }

        /// <summary>
        /// Builds the types from InitialTypes and one record for each row with a third value.
        /// Tracing it, Type_System gets type ref 1 and its record "Site" gets id 1 with no parent.
        /// Projects, Locations, Controllers, Drivers, Applications and Printers then get ids 2 to 7
        /// under the site.
        /// </summary>
        private static DataObjectStoreData CreateInitialData()
        {
            var data = new DataObjectStoreData();
            DataObjectRef siteRef = null;
            foreach (var t in InitialTypes)
            {
                // Type refs are numbered from 1 in table order, so a row's position in
                // InitialTypes fixes its type id in a new store.
                var type = new DataObjectType { Reference = new DataObjectTypeRef(data.Types.Count + 1), AlternateId = t[0], Name = t[1] };
                data.Types.Add(type);
                if (t[2] != null)
                {
                    var created = Create(data, new DataObject { TypeRef = type.Reference, ParentRef = siteRef, Name = t[2] }, "System");
                    // Only the first record created, the site, becomes the parent of the later
                    // roots.
                    siteRef = siteRef ?? created;
                }
            }
            return data;
        }

        #region Records

        /// <summary>
        /// Matches on Id alone and returns the stored object itself. A null ref or an unknown id
        /// throws DataObjectNotFoundException, which is why callers also use it just to check that
        /// a record exists.
        /// </summary>
        public static DataObject Find(DataObjectStoreData data, DataObjectRef objRef)
        {
            var found = objRef == null ? null : data.Objects.FirstOrDefault(o => o.Reference.Id == objRef.Id);
            if (found == null)
                throw new DataObjectNotFoundException(string.Format("The data object {0} does not exist.", objRef));
            return found;
        }

        /// <summary>
        /// parentRef must not be null, since the filter reads parentRef.Id. The result is a lazy
        /// query over the live list, so it must be used before the store changes.
        /// </summary>
        public static IEnumerable<DataObject> Children(DataObjectStoreData data, DataObjectRef parentRef)
        {
            return data.Objects.Where(o => o.ParentRef != null && o.ParentRef.Id == parentRef.Id);
        }

        /// <summary>
        /// Every check (known type, existing parent, free name, free unique key) runs before
        /// LastObjectId is incremented, so a rejected prototype uses up no id and adds nothing.
        /// </summary>
        public static DataObjectRef Create(DataObjectStoreData data, DataObject prototype, string user)
        {
            var type = data.Types.FirstOrDefault(t => t.Reference.Equals(prototype.TypeRef));
            if (type == null)
                throw new ArgumentException("Unknown data object type.", "prototype");
            if (!DataObjectRef.IsNullOrEmpty(prototype.ParentRef))
                Find(data, prototype.ParentRef);
            CheckName(data, prototype.Name, prototype.ParentRef, type.Reference, null);
            CheckUniqueKey(data, prototype.Metadata, type.Reference, null);

            var id = ++data.LastObjectId;
            var now = DateTime.UtcNow;
            // The stored record is a copy, so the caller's prototype and the store never share the
            // metadata array.
            var record = Copy(prototype);
            record.Reference = new DataObjectRef(id);
            // An empty parent ref is stored as null, which is what CheckName's top-level filter
            // (ParentRef == null) looks for.
            record.ParentRef = DataObjectRef.IsNullOrEmpty(prototype.ParentRef) ? null : prototype.ParentRef;
            record.TypeRef = type.Reference;
            record.TypeAlternateId = type.AlternateId;
            // The ACL reference takes the same id as the record.
            record.Acl = new AclRef(id);
            record.CreatedBy = record.LastModifiedBy = user;
            record.CreatedTime = record.LastModifiedTime = now;
            data.Objects.Add(record);
            return record.Reference;
        }

        /// <summary>Names are required and unique among the records of one type under one parent.</summary>
        public static void CheckName(DataObjectStoreData data, string name, DataObjectRef parentRef, DataObjectTypeRef typeRef, DataObjectRef self)
        {
            // self is the record being renamed, excluded so it does not clash with itself; it is
            // null for a new record. Only records of the same type count, so a Project and a
            // Location may both be named "A" under one parent.
            if (name == null)
                throw new NullNotAllowedException("The data object has no name.");
            // With no parent, the siblings are all top-level records.
            var siblings = DataObjectRef.IsNullOrEmpty(parentRef)
                ? data.Objects.Where(o => o.ParentRef == null)
                : Children(data, parentRef);
            if (siblings.Any(o => o.TypeRef.Equals(typeRef) && o.Name == name && !o.Reference.Equals(self)))
                throw new DataObjectAlreadyExistsException(string.Format("A data object named '{0}' already exists there.", name));
        }

        /// <summary>Unique keys are unique among the records of one type.</summary>
        public static void CheckUniqueKey(DataObjectStoreData data, Metadata[] metadata, DataObjectTypeRef typeRef, DataObjectRef self)
        {
            string[] names;
            // typeRef must name a known type, or First throws; types without an entry in
            // UniqueKeys skip the check.
            if (!UniqueKeys.TryGetValue(data.Types.First(t => t.Reference.Equals(typeRef)).AlternateId, out names))
                return;
            // Finds the first item with that name, treating a null metadata array as empty.
            Func<Metadata[], string, Metadata> item = (items, name) => (items ?? new Metadata[0]).FirstOrDefault(m => m.Name == name);
            // A clash needs every key name to agree. If the new record has the item, the other
            // record must hold an equal item, compared by name, ObjectRef, Text and Integer in
            // MetadataFilter; if it lacks the item, the other must lack it too. For example, a
            // driver with driver "X" and no application clashes only with drivers that have driver
            // "X" and no application.
            if (data.Objects.Any(o => o.TypeRef.Equals(typeRef) && !o.Reference.Equals(self) && names.All(n =>
                    item(metadata, n) == null ? item(o.Metadata, n) == null : new MetadataFilter(item(metadata, n)).Matches(o))))
                throw new DataObjectAlreadyExistsException("A data object with this unique key already exists.");
        }

        public static DataObject Copy(DataObject source)
        {
            // The metadata array and its items are new, so changing the copy's metadata leaves the
            // source untouched; only Name, ObjectRef, Text and Integer are carried over.
            var copy = new DataObject
            {
                Metadata = source.Metadata == null ? null : source.Metadata.Select(m => new Metadata
                {
                    Name = m.Name, ObjectRef = m.ObjectRef, Text = m.Text, Integer = m.Integer
                }).ToArray()
            };
            CopyInfo(source, copy);
            return copy;
        }

        /// <summary>
        /// Returns target, so a call can fill a new object and use it in one expression.
        /// </summary>
        public static DataObjectInfo CopyInfo(DataObjectInfo source, DataObjectInfo target)
        {
            target.Reference = source.Reference;
            target.ParentRef = source.ParentRef;
            target.TypeRef = source.TypeRef;
            target.TypeAlternateId = source.TypeAlternateId;
            target.Acl = source.Acl;
            target.Name = source.Name;
            target.Description = source.Description;
            target.CreatedBy = source.CreatedBy;
            target.CreatedTime = source.CreatedTime;
            target.LastModifiedBy = source.LastModifiedBy;
            target.LastModifiedTime = source.LastModifiedTime;
            return target;
        }

        #endregion

        #region Attachments

        /// <summary>The value of the attachment, or null when there is none.</summary>
        public static Attachment ReadAttachment(DataObjectRef objRef, string name, int ownerId)
        {
            lock (Lock)
            {
                var data = Data;
                // Throws when the record is missing; a missing attachment only yields null.
                Find(data, objRef);
                var entry = FindAttachment(data, objRef.Id, name, ownerId);
                return entry == null ? null : DataFolder.Load<Attachment>(AttachmentFilePrefix + entry.File);
            }
        }

        public static void WriteAttachment(Attachment attachment, int ownerId)
        {
            Change(data =>
            {
                Find(data, attachment.ObjectReference);
                var entry = FindAttachment(data, attachment.ObjectReference.Id, attachment.Name, ownerId);
                // An existing entry keeps its file; for a new one, with LastAttachmentFile at 4,
                // the value goes to "attachment-5" and the counter becomes 5.
                var file = entry == null ? data.LastAttachmentFile + 1 : entry.File;
                // The value is written before the index changes; Owner is kept only for a user's
                // attachment (ownerId not 0).
                DataFolder.Save(AttachmentFilePrefix + file, new Attachment
                {
                    ObjectReference = attachment.ObjectReference,
                    Name = attachment.Name,
                    Owner = ownerId == 0 ? null : attachment.Owner,
                    Type = attachment.Type,
                    TextData = attachment.TextData
                });
                // The new index entry and counter are saved by Change once this function returns.
                if (entry == null)
                {
                    data.LastAttachmentFile = file;
                    data.Attachments.Add(new AttachmentEntry { ObjectId = attachment.ObjectReference.Id, Name = attachment.Name, OwnerId = ownerId, File = file });
                }
            });
        }

        /// <summary>Deletes the attachment if there is one.</summary>
        public static void DeleteAttachment(DataObjectRef objRef, string name, int ownerId)
        {
            Change(data =>
            {
                Find(data, objRef);
                var entry = FindAttachment(data, objRef.Id, name, ownerId);
                if (entry != null)
                    RemoveAttachments(data, new[] { entry });
            });
        }

        public static string[] GetAttachmentNames(DataObjectRef objRef, int ownerId)
        {
            return Read(data =>
            {
                Find(data, objRef);
                // An ownerId of 0 lists the record's own attachments; any other id lists that
                // owner's.
                return data.Attachments.Where(a => a.ObjectId == objRef.Id && a.OwnerId == ownerId).Select(a => a.Name).ToArray();
            });
        }

        /// <summary>
        /// The caller must hold the lock and save afterwards, as Change does. entries must not be
        /// data.Attachments itself, because items are removed from it during the loop.
        /// </summary>
        public static void RemoveAttachments(DataObjectStoreData data, ICollection<AttachmentEntry> entries)
        {
            foreach (var entry in entries)
            {
                data.Attachments.Remove(entry);
                // Deletes the value's file; the name here is the Save/Load name with ".xml" added.
                File.Delete(DataFolder.GetFilePath(AttachmentFilePrefix + entry.File + ".xml"));
            }
        }

        private static AttachmentEntry FindAttachment(DataObjectStoreData data, int objectId, string name, int ownerId)
        {
            // The key is the record id, the exact name (compared case-sensitively) and the owner
            // id.
            return data.Attachments.FirstOrDefault(a => a.ObjectId == objectId && a.Name == name && a.OwnerId == ownerId);
        }

        #endregion
    }
}
