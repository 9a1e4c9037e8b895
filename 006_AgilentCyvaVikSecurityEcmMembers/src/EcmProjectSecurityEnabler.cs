/*
 * Makes sure five named privileges exist in ECM, then writes application settings that point at
 * some of them. Existing privileges are found by name, and the missing ones are created and
 * registered together as one privilege group. The View and Add privilege IDs are then written into
 * custom setting entries tagged with the application ID. After that, two custom methods are called
 * with a fixed GUID. ECMException is translated through the operation.
 */
using Agilent.ECMAPI;

namespace Agilent.CyvaVik.Security.EcmMembershipManager
{
    internal class EcmProjectSecurityEnabler
    {
        /// <summary>
        /// Names are matched exactly, with a case-sensitive comparison, against the existing
        /// privileges.
        /// </summary>
        private const string ViewPrivilegeName = "CDSPRIV (View)";
        private const string EditPrivilegeName = "CDSPRIV (Edit)";
        private const string DeletePrivilegeName = "CDSPRIV (Del)";
        private const string AddPrivilegeName = "CDSPRIV (Add)";
        private const string RunPrivilegeName = "CDSPRIV (Run)";
        private const string LevelGuid = "74B36BF9-863E-4631-962D-21FED9C00B7E";

        /// <summary>
        /// Privileges already present are found by name and reused, so only missing ones are
        /// created.
        /// </summary>
        internal static void SetupPrivilegesForApplicationId(EcmOperation ecmOperation)
        {
            var ecm = ecmOperation.ECM;
            try
            {
                var privileges = new Privileges(ecm);

                Privilege viewPrivilege = null;
                Privilege editPrivilege = null;
                Privilege deletePrivilege = null;
                Privilege addPrivilege = null;
                Privilege runPrivilege = null;

                // If two existing privileges share a name, the later one in the list is kept.
                var existingPrivileges = new Privileges(ecm);
                existingPrivileges.LoadFromECM(null);
                foreach (Privilege p in existingPrivileges)
                {
                    if (p.Name == ViewPrivilegeName)
                        viewPrivilege = p;
                    else if (p.Name == EditPrivilegeName)
                        editPrivilege = p;
                    else if (p.Name == DeletePrivilegeName)
                        deletePrivilege = p;
                    else if (p.Name == AddPrivilegeName)
                        addPrivilege = p;
                    else if (p.Name == RunPrivilegeName)
                        runPrivilege = p;

                }

                if (viewPrivilege == null)
                
                {
                    // A newly created View or Add privilege starts enabled; Edit, Delete and Run
                    // start disabled.
                    viewPrivilege = new Privilege(ecm)
                                 {
                                     Name = ViewPrivilegeName,
                                     AlternateID = "CDSPRIV_VIEW",
                                     ActionType = enumPrivilegeActionType.ePrivAView,
                                     IsEnabled = true
                                 };
                    privileges.Add(viewPrivilege);
                }

                if (editPrivilege == null)
                {
                    editPrivilege = new Privilege(ecm)
                                      {Name = EditPrivilegeName, AlternateID = "CDSPRIV_EDIT", ActionType = enumPrivilegeActionType.ePrivAEdit, IsEnabled = false};
                    privileges.Add(editPrivilege);
                }
                    

                if (deletePrivilege == null)
                {
                    deletePrivilege = new Privilege(ecm)
                        {
                            Name = DeletePrivilegeName,
                            AlternateID = "CDSPRIV_DEL",
                            ActionType = enumPrivilegeActionType.ePrivADelete,
                            IsEnabled = false
                        };
                    privileges.Add(deletePrivilege);
                }

                if (addPrivilege == null)
                {
                    addPrivilege = new Privilege(ecm)
                        {
                            Name = AddPrivilegeName,
                            AlternateID = "CDSPRIV_ADD",
                            ActionType = enumPrivilegeActionType.ePrivAAdd,
                            IsEnabled = true
                        };
                    privileges.Add(addPrivilege);
                }

                if (runPrivilege == null)
                {
                    runPrivilege = new Privilege(ecm)
                        {
                            Name = RunPrivilegeName,
                            AlternateID = "CDSPRIV_RUN",
                            ActionType = enumPrivilegeActionType.ePrivARun,
                            IsEnabled = false
                        };
                    privileges.Add(runPrivilege);
                }

                // Only missing privileges were added to this collection, so nothing is registered
                // when all five already exist.
                if (privileges.Count > 0)
                {
                    ecm.AddPrivilegeGroup(0, privileges);
                }

                // The IDs are read only after the privilege group has been registered, so new
                // privileges reach ECM before their IDs are used. Codes 1012, 1016, 1152 and 1176
                // get the View ID, 1015 and 1019 get the Add ID, and 1278 gets no value.
                var customsettings = new CustomClassInfo1s(ecm);
                AddCustomSetting(customsettings, 1278, null);
                AddCustomSetting(customsettings, 1012, viewPrivilege.ID.StringValue);
                AddCustomSetting(customsettings, 1016, viewPrivilege.ID.StringValue);
                AddCustomSetting(customsettings, 1019, addPrivilege.ID.StringValue);
                AddCustomSetting(customsettings, 1152, viewPrivilege.ID.StringValue);
                AddCustomSetting(customsettings, 1015, addPrivilege.ID.StringValue);
                AddCustomSetting(customsettings, 1176, viewPrivilege.ID.StringValue);
                // Both calls use the same fixed GUID and run only after every setting has been
                // added to the collection.
                customsettings.CustomMethod4(LevelGuid);
                customsettings.CustomMethod3(LevelGuid);
            }
            catch (ECMException ex)
            {
                throw ecmOperation.TranslateEcmException(ex);      
            }

        }

        /// <summary>
        /// Each entry pairs the application ID with the code as decimal text (1012 becomes "1012")
        /// and the value, which may be null.
        /// </summary>
        private static void AddCustomSetting(CustomClassInfo1s settings, int code, string value)
        {
            settings.Add(new CustomClassInfo1
                {
                    CustomProperty1 = EcmOperation.ApplicationId,
                    CustomProperty2 = code.ToString().Trim(),
                    CustomProperty3 = value
                });
        }
    }
}
