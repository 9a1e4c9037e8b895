/*
 * Stand-in for the ECM server's client API (Agilent.ECMAPI): privileges and per-application settings, see EcmServer.cs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Agilent.ECMAPI
{
    public enum enumPrivilegeActionType
    {
        ePrivAView,
        ePrivAEdit,
        ePrivADelete,
        ePrivAAdd,
        ePrivARun
    }

    public class Privilege
    {
        public Privilege(ECM ecm)
        {
        }

        /// <summary>Given by the server when the privilege is stored (ECM.AddPrivilegeGroup).</summary>
        public ECMObjectID ID { get; internal set; }
        public string Name { get; set; }
        public string AlternateID { get; set; }
        public enumPrivilegeActionType ActionType { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class Privileges : List<Privilege>
    {
        private readonly ECM _ecm;

        public Privileges(ECM ecm)
        {
            _ecm = ecm;
        }

        /// <summary>Loads the privileges of a privilege group, or all of them when the group is null.</summary>
        public void LoadFromECM(string privilegeGroupId)
        {
            _ecm.EnsureConnected();
            Clear();
            AddRange(EcmServer.Read(data => data.Privileges
                .Where(p => privilegeGroupId == null || p.GroupId.ToString() == privilegeGroupId)
                .Select(p => new Privilege(_ecm)
                {
                    ID = new ECMObjectID(p.Id),
                    Name = p.Name,
                    AlternateID = p.AlternateID,
                    ActionType = p.ActionType,
                    IsEnabled = p.IsEnabled
                }).ToList()));
        }
    }

    /// <summary>A setting: application (CustomProperty1), code (CustomProperty2) and value (CustomProperty3).</summary>
    public class CustomClassInfo1
    {
        public string CustomProperty1 { get; set; }
        public string CustomProperty2 { get; set; }
        public string CustomProperty3 { get; set; }
    }

    /// <summary>
    /// Settings sent to the server for a level. The stand-in reads its one caller's sequence
    /// (CustomMethod4, then CustomMethod3, with the same items) as: clear these settings of the level, then store them.
    /// </summary>
    public class CustomClassInfo1s : List<CustomClassInfo1>
    {
        private readonly ECM _ecm;

        public CustomClassInfo1s(ECM ecm)
        {
            _ecm = ecm;
        }

        /// <summary>Removes the level's stored settings that have the application and code of an item here.</summary>
        public void CustomMethod4(string level)
        {
            _ecm.EnsureConnected();
            EcmServer.Change(data => data.Settings.RemoveAll(s => s.Level == level
                && this.Any(i => i.CustomProperty1 == s.Application && i.CustomProperty2 == s.Code)));
        }

        /// <summary>Stores the items here as settings of the level.</summary>
        public void CustomMethod3(string level)
        {
            _ecm.EnsureConnected();
            EcmServer.Change(data =>
            {
                data.Settings.AddRange(this.Select(i => new EcmSetting
                {
                    Level = level,
                    Application = i.CustomProperty1,
                    Code = i.CustomProperty2,
                    Value = i.CustomProperty3
                }));
                return Count;
            });
        }
    }
}
