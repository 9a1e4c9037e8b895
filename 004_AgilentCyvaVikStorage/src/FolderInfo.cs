using System;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Contains technical information about a folder in the storage -
    /// attributes and children information for optimized storage browsing UI.
    /// </summary>
    public abstract class FolderInfo
    {
        /// <summary>
        /// Gets or sets the storage type.
        /// </summary>
        /// <value>
        /// The type of the storage.
        /// </value>
        public StorageType StorageType { get; protected set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public UnifiedPath Path { get; protected set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public FolderAttributes Attributes { get; protected set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>
        /// The creation time.
        /// </value>
        public DateTime? CreationTime { get; protected set; }

        /// <summary>
        /// Determines whether the specified attribute is set.
        /// </summary>
        /// <param name="attr">The attr.</param>
        /// <returns>
        ///   <c>true</c> if the specified attribute is set; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAttributeSet(FolderAttributes attr)
        {
            return (Attributes & attr) != 0;
        }
    }

}
