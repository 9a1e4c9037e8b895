using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Agilent.CyvaVik.Storage.AFS
{
    /// <summary>
    /// Helper methods for handling path names for AFS-backed repositories.
    /// </summary>
    internal class PathHelper
    {
        /// <summary>
        /// Gets the parent folder path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static UnifiedPath GetParentFolderPath(UnifiedPath path)
        {
            var components = Split(path);
            if (components.Length == 0)
            {
                throw new InvalidPathException("Root folder does not have parent folder");
            }

            string root = path.AbsolutePath.Substring(0, path.AbsolutePath.Length - path.AbsolutePath.TrimStart('\\').Length);
            return new UnifiedPath(AfsRepository.StorageType, root + Combine(components.Take(components.Length - 1)).AbsolutePath);
        }

        /// <summary>
        /// Validate whether or not a pathis correctly formatted.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPathValid(UnifiedPath path)
        {
            AssertPathType(path);


            if (string.IsNullOrEmpty(path.AbsolutePath))
            {
                return true;
            }

            var pattern = new Regex(
                @"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$");

            return pattern.IsMatch(path.AbsolutePath);
        }

        /// <summary>
        /// Gets the name of the file from a given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetFileName(UnifiedPath path)
        {
            if (!File.Exists(path.AbsolutePath))
            {
                throw new FileNotFoundException(string.Format ( "The file does not exist: {0}", path.AbsolutePath ) );
            }

            var components = Split(path);
            return components[components.Length - 1];
        }

        /// <summary>
        /// Gets the name of the parent folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetParentFolderName(UnifiedPath path)
        {
            var components = Split(path);

            if (components.Length == 0)
            {
                throw new InvalidPathException("Root folder does not have parent folder");
            }

            if (components.Length == 1)
            {
                return string.Empty;
            }

            return components[components.Length - 2];
        }

        /// <summary>
        /// Splits a given path into components.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string[] Split(UnifiedPath path)
        {
            AssertPathType(path);

            if (string.IsNullOrEmpty(path.AbsolutePath))
            {
                return new string[0];
            }

            return path.AbsolutePath.Split(new[] { '/', '\\' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Combines from collection of elements.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        public static UnifiedPath Combine(IEnumerable<string> elements)
        {
            return new UnifiedPath(AfsRepository.StorageType, string.Join("\\", elements.ToArray()));
        }

        /// <summary>
        /// Appends a list of folders to an existing path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        public static UnifiedPath Append(UnifiedPath path, params string[] elements)
        {
            AssertPathType(path);

            string joined = string.Join("\\", elements);
            return new UnifiedPath(AfsRepository.StorageType, path.AbsolutePath + "\\" + joined);
        }

        /// <summary>
        /// Determines whether or not a path is a subpath of another path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="subpath">The subpath.</param>
        /// <returns></returns>
        public static bool IsSubpathOf ( UnifiedPath path, UnifiedPath subpath )
        {
            var components = Split ( path );
            var otherComponents = Split ( subpath );

            if ( otherComponents.Length <= components.Length )
            {
                return false;
            }

            for ( int i = 0; i < components.Length; i++ )
            {
                if ( !AreNamesEqual ( components[i], otherComponents[i] ) )
                {
                    return false;
                }
            }

            for ( int i = components.Length; i < otherComponents.Length; i++ )
            {
                if ( IsRelativeComponent ( otherComponents[i] ) )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks whether a path component refers to the current or a parent directory.
        /// </summary>
        private static bool IsRelativeComponent ( string component )
        {
            return component.TrimEnd ( '.', ' ' ).Length == 0;
        }

        #region Helpers

        /// <summary>
        /// Checks that the path type is valid and throws an exception if it isn't.
        /// </summary>
        /// <param name="path">The path.</param>
        internal static void AssertPathType(UnifiedPath path)
        {
            if (path.StorageType != AfsRepository.StorageType)
            {
                throw new InvalidPathException("Invalid path type. Desired path type is " + AfsRepository.StorageType);
            }
        }

        /// <summary>
        /// Checks if two file names are equal using case insensitive comparison.
        /// </summary>
        internal static bool AreNamesEqual(string name1, string name2)
        {
            return string.Compare(name1, name2, true) == 0;
        }

        #endregion
    }
}
