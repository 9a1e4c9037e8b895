/*
 * Maps each entity class the service handles to its data-object type, activity log messages and
 * edit, view and access-control permissions. The mapping is one hard-coded table of
 * EntityDefinition entries. The constructor resolves each entry's type id against the data-object
 * types it is given, and its permission keys against WellKnownPermissions. It then indexes the
 * entries by class (and by Info class where one is set) and by type id. The static methods rebuild
 * the table and read only the class and type id, so they work without resolved types or
 * permissions.
 */
using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Sites;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.EntityServices.Service
{
    public class EntityTypesLookup
    {
        /// <summary>
        /// Holds both Class and InfoClass keys, which can point at one definition:
        /// GetDOType(typeof(ProjectInfo)) gives the same DataObjectType as
        /// GetDOType(typeof(Project)).
        /// </summary>
        private readonly Dictionary<System.Type, EntityDefinition> _class2Def;
        /// <summary>
        /// A lookup rather than a dictionary, so duplicate type ids would not fail here; the
        /// string-keyed getters take the first definition for an id.
        /// </summary>
        private readonly ILookup<string, EntityDefinition> _typeId2Def;

        public EntityTypesLookup(IEnumerable<DataObjectType> allAvailableTypes, WellKnownPermissions permissions)
        {
            // GetEntityDefinitions builds new instances on every call, so all three passes below
            // must share this one array. A second call would return copies that were never
            // populated.
            var definitions = GetEntityDefinitions();
            foreach (var def in definitions)
            {
                // Construction fails unless every type id in the table appears exactly once among
                // the given types.
                def.PopulateSystemFields(allAvailableTypes, permissions);
            }

            // ToDictionary throws ArgumentException when two entries share a Class. The Add below
            // does the same if an InfoClass repeats a key already present.
            _class2Def = definitions.ToDictionary(d => d.Class);
            foreach (var def in definitions)
            {
                if (def.InfoClass != null)
                    _class2Def.Add(def.InfoClass, def);
            }
            // An id not in the table gives an empty group, so the string-keyed getters throw
            // InvalidOperationException from First.
            _typeId2Def = definitions.ToLookup(d => d.DOTypeId);
        }

        private EntityDefinition GetEntityDefinition(System.Type type)
        {
            // An unregistered type throws KeyNotFoundException. Base classes are not searched, so
            // a subclass of a listed class is found only if it is listed itself.
            return _class2Def[type];
        }

        private EntityDefinition GetEntityDefinition<T>()
        {
            return GetEntityDefinition(typeof (T));
        }

        public DataObjectType GetDOType(System.Type type)
        {
            return GetEntityDefinition(type).DOType;
        }

        /// <summary>
        /// The EntityInfo constraint admits the Info classes, which resolve through the definition
        /// that names them.
        /// </summary>
        public DataObjectType GetDOType<T>() where T : EntityInfo
        {
            return GetEntityDefinition<T>().DOType;
        }

        public IEntityLogMessages GetActivityLogMessages<T>() where T : BaseObject
        {
            return GetEntityDefinition<T>().LogMessages;
        }

        public IEntityLogMessages GetActivityLogMessages(string typeId)
        {
            return _typeId2Def[typeId].First().LogMessages;
        }

        /// <summary>
        /// The generic permission getters are unconstrained, so any type compiles, but only a
        /// listed Class or InfoClass resolves at run time.
        /// </summary>
        public Permission GetEditPermission<T>()
        {
            return GetEntityDefinition<T>().EditPermission;
        }

        public Permission GetViewPermission<T>()
        {
            return GetEntityDefinition<T>().ViewPermission;
        }

        public Permission GetAccessControlPermission<T>()
        {
            return GetEntityDefinition<T>().AccessControlPermission;
        }

        /// <summary>
        /// For example, "Type_Location" gives the Permission resolved from the key
        /// "Instrument_Edit".
        /// </summary>
        public Permission GetEditPermission(string typeId)
        {
            return _typeId2Def[typeId].First().EditPermission;
        }

        public Permission GetViewPermission(string typeId)
        {
            return _typeId2Def[typeId].First().ViewPermission;
        }

        public Permission GetAccessControlPermission(string typeId)
        {
            return _typeId2Def[typeId].First().AccessControlPermission;
        }

        /// <summary>
        /// Rebuilds the table without resolving types or permissions, so it needs no constructor
        /// arguments. Distinct keeps repeats out should two entries ever share an id.
        /// </summary>
        public static string[] GetAllDataObjectTypes()
        {
            return GetEntityDefinitions().Select(d => d.DOTypeId).Distinct().ToArray();
        }

        public static string GetDataObjectTypeId(System.Type type)
        {
            // Matches only Class, not InfoClass, so unlike GetDOType an Info class throws here.
            // Single throws InvalidOperationException when no entry has the class, or more than
            // one does.
            return GetEntityDefinitions().Single(d => d.Class.Equals(type)).DOTypeId;
        }

        public static string GetDataObjectTypeId<T>() where T : BaseObject
        {
            return GetDataObjectTypeId(typeof (T));
        }

        /// <summary>
        /// One row of the table. The key properties are set in GetEntityDefinitions; the
        /// private-set members stay unset until PopulateSystemFields runs.
        /// </summary>
        private class EntityDefinition
        {
            /// <summary>
            /// Required: it is the dictionary key in the constructor and the match in
            /// GetDataObjectTypeId.
            /// </summary>
            public System.Type Class { get; set; }

            /// <summary>
            /// An optional second class that resolves to this same definition; it is null on
            /// entries that set none.
            /// </summary>
            public System.Type InfoClass { get; set; }

            /// <summary>
            /// Matched against DataObjectType.AlternateId, not against its Reference.
            /// </summary>
            public string DOTypeId { get; set; }

            public IEntityLogMessages LogMessages { get; set; }

            /// <summary>
            /// Passed to WellKnownPermissions.GetByKey as they stand. Several entries set
            /// ViewPermissionKey to null, and Printer also sets AccessControlPermissionKey to null.
            /// </summary>
            public string EditPermissionKey { get; set; }
            public string ViewPermissionKey { get; set; }
            public string AccessControlPermissionKey { get; set; }

            public Permission EditPermission { get; private set; }
            public Permission ViewPermission { get; private set; }
            public Permission AccessControlPermission { get; private set; }
            public DataObjectType DOType { get; private set; }

            /// <summary>
            /// Must run before DOType or the permissions are read; the constructor calls it on
            /// every entry before indexing.
            /// </summary>
            public void PopulateSystemFields(IEnumerable<DataObjectType> types, WellKnownPermissions permission)
            {
                // Single rather than First: an id that is missing from the types, or present
                // twice, throws InvalidOperationException.
                DOType = types.Single(t => t.AlternateId == DOTypeId);
                EditPermission = permission.GetByKey(EditPermissionKey);
                ViewPermission = permission.GetByKey(ViewPermissionKey);
                AccessControlPermission = permission.GetByKey(AccessControlPermissionKey);
            }
        }

        /// <summary>
        /// Returns a new array of new instances, including new log-message objects, on every call,
        /// so the constructor and the static methods never share entries.
        /// </summary>
        private static IEnumerable<EntityDefinition> GetEntityDefinitions()
        {
            // Several entries reuse another entry's log-message class and permission keys. For
            // example, RootProjectGroup and ProjectGroup differ only in Class, InfoClass and
            // DOTypeId, so both resolve to the same permissions.
            var result = new[]
                {
                    new EntityDefinition
                        {
                            // Type ids need not follow the class name: Site maps to "Type_System",
                            // and ControllersRoot to "Type_RootInstrumentController". Site's
                            // access-control key also differs from its edit key.
                            Class = typeof(Site),
                            DOTypeId = "Type_System",
                            LogMessages = new ActivityLogMessages.Site(),
                            EditPermissionKey = "Components_Manage",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Security_Manage",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(RootProjectGroup),
                            DOTypeId = "Type_RootProjectGroup",
                            LogMessages = new ActivityLogMessages.ProjectGroup(),
                            EditPermissionKey = "Project_Edit",
                            ViewPermissionKey = "Project_View",
                            AccessControlPermissionKey = "Project_Access_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(ProjectGroup),
                            InfoClass = typeof(ProjectGroupInfo),
                            DOTypeId = "Type_ProjectGroup",
                            LogMessages = new ActivityLogMessages.ProjectGroup(),
                            EditPermissionKey = "Project_Edit",
                            ViewPermissionKey = "Project_View",
                            AccessControlPermissionKey = "Project_Access_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(Project),
                            InfoClass = typeof(ProjectInfo),
                            DOTypeId = "Type_Project",
                            LogMessages = new ActivityLogMessages.Project(),
                            EditPermissionKey = "Project_Edit",
                            ViewPermissionKey = "Project_View",
                            AccessControlPermissionKey = "Project_Access_Edit",
                        },


                    new EntityDefinition
                        {
                            Class = typeof(RootLocation),
                            DOTypeId = "Type_RootLocation",
                            LogMessages = new ActivityLogMessages.Location(),
                            EditPermissionKey = "Instrument_Edit",
                            ViewPermissionKey = "Instrument_View",
                            AccessControlPermissionKey = "Instrument_Access_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(Location),
                            InfoClass = typeof(LocationInfo),
                            DOTypeId = "Type_Location",
                            LogMessages = new ActivityLogMessages.Location(),
                            EditPermissionKey = "Instrument_Edit",
                            ViewPermissionKey = "Instrument_View",
                            AccessControlPermissionKey = "Instrument_Access_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(Instrument),
                            InfoClass = typeof(InstrumentInfo),
                            DOTypeId = "Type_Instrument",
                            LogMessages = new ActivityLogMessages.Instrument(),
                            EditPermissionKey = "Instrument_Edit",
                            ViewPermissionKey = "Instrument_View",
                            AccessControlPermissionKey = "Instrument_Access_Edit",
                        },


                    new EntityDefinition
                        {
                            Class = typeof(InstrumentController),
                            DOTypeId = "Type_InstrumentController",
                            LogMessages = new ActivityLogMessages.Controller(),
                            EditPermissionKey = "Controller_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Controller_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(ControllersRoot),
                            DOTypeId = "Type_RootInstrumentController",
                            LogMessages = new ActivityLogMessages.Controller(),
                            EditPermissionKey = "Controller_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Controller_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(InstrumentDriver),
                            DOTypeId = "Type_InstrumentDriver",
                            LogMessages = new ActivityLogMessages.Driver(),
                            EditPermissionKey = "Controller_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Controller_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(DriversRoot),
                            DOTypeId = "Type_RootInstrumentDriver",
                            LogMessages = new ActivityLogMessages.Driver(),
                            EditPermissionKey = "Controller_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Controller_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(Application),
                            DOTypeId = "Type_Application",
                            LogMessages = new ActivityLogMessages.Application(),
                            EditPermissionKey = "Components_Manage",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Components_Manage",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(ApplicationsRoot),
                            DOTypeId = "Type_RootApplication",
                            LogMessages = new ActivityLogMessages.Application(),
                            EditPermissionKey = "Components_Manage",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Components_Manage",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(PrintersRoot),
                            DOTypeId = "Type_RootPrinter",
                            LogMessages = new ActivityLogMessages.Printer(),
                            EditPermissionKey = "Printer_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Printer_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(PrintServer),
                            DOTypeId = "Type_PrintServer",
                            LogMessages = new ActivityLogMessages.PrintServer(),
                            EditPermissionKey = "Printer_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = "Printer_Edit",
                        },

                    new EntityDefinition
                        {
                            Class = typeof(Printer),
                            DOTypeId = "Type_Printer",
                            LogMessages = new ActivityLogMessages.Printer(),
                            EditPermissionKey = "Printer_Edit",
                            ViewPermissionKey = null,
                            AccessControlPermissionKey = null,
                        },
                };

            // Sixteen entries with distinct Class values; the constructor's dictionary requires
            // that, counting the InfoClass values as well.
            return result;
        }
    }
}
