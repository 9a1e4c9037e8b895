using System;
using System.IO;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Contains technical information about a file in the storage -
    /// attributes, creation time, size.
    /// </summary>
    public abstract class FileInfo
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
        public FileAttributes Attributes { get; protected set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public ulong Length { get; protected set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        /// <value>
        /// The creation time.
        /// </value>
        public DateTime? CreationTime { get; protected set; }

        /// <summary>
        /// Gets or sets the last write time.
        /// </summary>
        /// <value>
        /// The last write time.
        /// </value>
        public DateTime? LastWriteTime { get; protected set; }

        /// <summary>
        /// Determines whether the specified attribute is set.
        /// </summary>
        /// <param name="attr">The attr.</param>
        /// <returns>
        ///   <c>true</c> if the specified attribute is set; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAttributeSet(FileAttributes attr)
        {
            return (Attributes & attr) != 0;
        }
    }
}
