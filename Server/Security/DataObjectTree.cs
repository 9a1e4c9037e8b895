using System.Collections.Generic;
using System.Linq;
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.Security.Service
{
    /// <summary>
    /// What the security service needs from the record store: parents, names and the site with its
    /// roots. Called outside the security lock.
    /// </summary>
    internal static class DataObjectTree
    {
        private static DataObjectService Service
        {
            get { return new DataObjectService(UserRef.Empty); }
        }

        /// <summary>The object, its parent, the parent's parent and so on up to the top.</summary>
        public static List<DataObjectRef> Chain(DataObjectRef dataObjectRef)
        {
            var service = Service;
            var chain = new List<DataObjectRef>();
            for (var current = dataObjectRef; !DataObjectRef.IsNullOrEmpty(current) && !chain.Contains(current);
                 current = service.GetDataObjectInfoByRef(current).ParentRef)
            {
                chain.Add(current);
            }
            return chain;
        }

        /// <summary>The chain, or null when the object is gone.</summary>
        public static List<DataObjectRef> TryChain(DataObjectRef dataObjectRef)
        {
            try
            {
                return Chain(dataObjectRef);
            }
            catch (DataObjectNotFoundException)
            {
                return null;
            }
        }

        public static string GetName(DataObjectRef dataObjectRef)
        {
            return Service.GetDataObjectInfoByRef(dataObjectRef).Name;
        }

        /// <summary>The site, the root location and the root project group.</summary>
        public static IEnumerable<DataObjectRef> FindSiteAndRoots()
        {
            var service = Service;
            var types = service.GetAllDataObjectTypes()
                .Where(t => t.AlternateId == "Type_System" || t.AlternateId == "Type_RootLocation" || t.AlternateId == "Type_RootProjectGroup");
            return types.SelectMany(t => service.SearchDataObjectsByType(t.Reference)).ToList();
        }
    }
}
