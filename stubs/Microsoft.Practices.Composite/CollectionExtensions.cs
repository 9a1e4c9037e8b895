/*
 * Stand-in for the collection helper of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite: AddRange on any collection, as the shell's
 * DirectoryModuleCatalog calls it on the catalog's Items and on ModuleInfo.DependsOn.
 */
using System.Collections.Generic;

namespace Microsoft.Practices.Composite
{
    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
            return collection;
        }
    }
}
