/*
 * Declares the path rules one storage type applies to UnifiedPath values: validation, splitting,
 * joining, appending and parent lookup, plus the comparer that paths of that type should use in
 * sets and dictionaries.
 */
using System.Collections.Generic;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Path rules of one storage type.
    /// </summary>
    public interface IPathHelper
    {
        UnifiedPath GetParentFolderPath(UnifiedPath path);

        bool IsPathValid(UnifiedPath path);

        string GetFileName(UnifiedPath path);

        string GetParentFolderName(UnifiedPath path);

        string[] Split(UnifiedPath path);

        UnifiedPath Combine(IEnumerable<string> elements);

        UnifiedPath Append(UnifiedPath path, params string[] elements);

        bool IsSubpathOf(UnifiedPath path, UnifiedPath subpath);

        IEqualityComparer<UnifiedPath> GetPathComparer();
    }
}
