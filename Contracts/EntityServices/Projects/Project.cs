using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.SharedServices.Helpers;

namespace Agilent.CyvaVik.EntityServices.Projects
{
    /// <summary>
    /// A group in the tree of project groups.
    /// </summary>
    [DataContract]
    [KnownType(typeof(RootProjectGroup))]
    public class ProjectGroup : BaseObject
    {
        public virtual bool IsRoot
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The root of the project group tree.
    /// </summary>
    [DataContract]
    public class RootProjectGroup : ProjectGroup
    {
        public override bool IsRoot
        {
            get { return true; }
        }
    }

    [DataContract]
    public class ProjectGroupInfo : EntityInfo
    {
    }

    /// <summary>
    /// A project: a folder in the storage and the data that applications keep with it.
    /// </summary>
    [DataContract]
    public class Project : BaseObject
    {
        [DataMember] public UnifiedPath ProjectPath { get; set; }
        [DataMember] private ApplicationProperties _applicationProperties;

        public ApplicationProperties ApplicationProperties
        {
            get { return _applicationProperties ?? (_applicationProperties = new ApplicationProperties()); }
        }
    }

    [DataContract]
    public class ProjectInfo : EntityInfo
    {
    }

    /// <summary>
    /// The applications that use a project, each with the named values it keeps in the project.
    /// </summary>
    [DataContract]
    public class ApplicationProperties
    {
        [DataMember] private Dictionary<string, LazySerializableDictionary> _applications;

        private Dictionary<string, LazySerializableDictionary> Applications
        {
            get { return _applications ?? (_applications = new Dictionary<string, LazySerializableDictionary>()); }
        }

        public IEnumerable<string> ApplicationKeys
        {
            get { return Applications.Keys.ToArray(); }
        }

        /// <summary>Adds the application, if it is not there yet.</summary>
        public void Add(string applicationKey)
        {
            if (!Applications.ContainsKey(applicationKey))
                Applications.Add(applicationKey, new LazySerializableDictionary());
        }

        /// <summary>The values of the application; throws if the project has not that application.</summary>
        public IMixedDictionary Get(string applicationKey)
        {
            LazySerializableDictionary values;
            if (!Applications.TryGetValue(applicationKey, out values))
                throw new KeyNotFoundException(applicationKey);
            return values;
        }
    }

    /// <summary>
    /// The electronic signatures of a project: the signature level of each principal (by principal
    /// id), the levels and the reasons to choose from.
    /// </summary>
    [DataContract]
    public class SignatureAssignment
    {
        public SignatureAssignment()
        {
            AssignedLevels = new LazySerializableDictionary();
            Reasons = new List<string>();
            Levels = new List<SignatureLevel>();
        }

        [DataMember] public int MaxLevel { get; set; }
        [DataMember] public LazySerializableDictionary AssignedLevels { get; set; }
        [DataMember] public List<string> Reasons { get; set; }
        [DataMember] public List<SignatureLevel> Levels { get; set; }
    }

    [DataContract]
    public class SignatureLevel
    {
        [DataMember] public int Level { get; set; }
        [DataMember] public string Description { get; set; }
    }
}
