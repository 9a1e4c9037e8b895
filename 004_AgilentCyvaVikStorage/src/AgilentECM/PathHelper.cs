using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Agilent.CyvaVik.Storage.AgilentECM
{
    /// <summary>
    /// Helper methods for handling path names for ECM-backed repositories.
    /// </summary>
    internal class PathHelper
    {
        private static readonly Regex PathValidator = new Regex ( @"^((\\)([^\\/:*?<>""|])+){1,5}$", RegexOptions.Compiled );

        /// <summary>
        /// Gets the parent folder path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static UnifiedPath GetParentFolderPath ( UnifiedPath path )
        {
            string[] components = Split ( path );
            if ( components.Length == 0 )
            {
                throw new InvalidPathException ( "Root folder does not have parent folder" );
            }

            return Combine ( components.Take ( components.Length - 1 ) );
        }

        /// <summary>
        /// Validate whether or not a pathis correctly formatted.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPathValid ( UnifiedPath path )
        {
            AssertPathType ( path );

            if ( string.IsNullOrEmpty ( path.AbsolutePath ) )
            {
                return true;
            }
            
            return PathValidator.IsMatch(path.AbsolutePath);
        }

        /// <summary>
        /// Gets the name of the file from a given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetFileName ( UnifiedPath path )
        {
            var components = Split ( path );

            if ( components.Length != 5 )
                throw new InvalidPathException ( "This is not the path to valid ECM file" );

            return components[ components.Length - 1 ];
        }

        /// <summary>
        /// Gets the name of the parent folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string GetParentFolderName ( UnifiedPath path )
        {
            UnifiedPath parentPath = GetParentFolderPath ( path );
            return Split ( parentPath ).LastOrDefault () ?? string.Empty;
        }

        /// <summary>
        /// Splits a given path into components.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static string[] Split ( UnifiedPath path )
        {
            AssertPathType ( path );

            if ( string.IsNullOrEmpty ( path.AbsolutePath ) )
            {
                return new string[ 0 ];
            }

            return path.AbsolutePath.Split ( new[] { '/', '\\' }, System.StringSplitOptions.RemoveEmptyEntries );
        }

        /// <summary>
        /// Combines from collection of elements.
        /// </summary>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        public static UnifiedPath Combine ( IEnumerable<string> elements )
        {
            return new UnifiedPath ( EcmRepository.StorageType, string.Concat ( elements.Select ( e => "\\" + e ).ToArray () ) );
        }

        /// <summary>
        /// Appends a list of folders to an existing path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="elements">The elements.</param>
        /// <returns></returns>
        public static UnifiedPath Append ( UnifiedPath path, params string[] elements )
        {
            AssertPathType ( path );

            string joined = string.Join ( "\\", elements );
            return new UnifiedPath ( EcmRepository.StorageType, path.AbsolutePath + "\\" + joined );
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

            for ( var i = 0; i < components.Length; i++ )
            {
                if ( !AreNamesEqual ( components[ i ], otherComponents[ i ] ) )
                {
                    return false;
                }
            }

            return true;
        }

        #region Helpers

        /// <summary>
        /// Checks that the path type is valid and throws an exception if it isn't.
        /// </summary>
        /// <param name="path">The path.</param>
        internal static void AssertPathType ( UnifiedPath path )
        {
            if ( path.StorageType != EcmRepository.StorageType )
            {
                throw new InvalidPathException ( "Invalid path type. Desired path type is " + EcmRepository.StorageType );
            }
        }

        /// <summary>
        /// Checks if two file names are equal using case insensitive comparison.
        /// </summary>
        internal static bool AreNamesEqual ( string name1, string name2 )
        {
            return string.Compare ( name1, name2, true ) == 0;
        }

        #endregion
    }
}
