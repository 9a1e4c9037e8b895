using System;
using Agilent.CyvaVik.DataObjects.Data;

namespace Agilent.CyvaVik.SharedServices
{
    /// <summary>
    /// Represents a project content, which is part of a project that is not stored within a project's file
    /// folder, but instead inside it. Project parts allow for emebeding project-specific data in the project,
    /// without having to use its file folder to store it. This is useful when project data need to be stored 
    /// in a non-proprietary form (in files or outside of CyvaVik as a Data Object) and be externally accessible,
    /// but it still needs to be registered and managed by CyvaVik.
    /// </summary>
    public sealed class ProjectPart
    {
        private readonly IMixedDictionary _attributes;

        internal ProjectPart(IMixedDictionary attributes)
        {
            _attributes = attributes;
        }

        /// <summary>
        /// Gets the collection of attributes associated with the project part.
        /// </summary>
        public IMixedDictionary Attributes
        {
            get { return _attributes; }
        }
    }
}
