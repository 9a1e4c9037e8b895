using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Marks a repository class and names the storage type id it serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluggableStorageAttribute : Attribute
    {
        public PluggableStorageAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
