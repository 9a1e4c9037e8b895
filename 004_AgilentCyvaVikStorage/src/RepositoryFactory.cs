using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Agilent.CyvaVik.Storage
{
    /// <summary>
    /// Creates the repositories of this assembly, each found by the storage type id of its
    /// <see cref="PluggableStorageAttribute"/>.
    /// </summary>
    public static class RepositoryFactory
    {
        private static readonly Dictionary<string, Type> RepositoryTypes = typeof(RepositoryFactory).Assembly.GetTypes()
            .Where(type => typeof(IRepository).IsAssignableFrom(type) && type.IsDefined(typeof(PluggableStorageAttribute), false))
            .ToDictionary(type => ((PluggableStorageAttribute)type.GetCustomAttributes(typeof(PluggableStorageAttribute), false)[0]).Id);

        /// <summary>
        /// Opens the repository of the storage that the parameters name, connected with the authentication parameters.
        /// </summary>
        public static IRepository GetRepository(StorageParams storageParams, AuthParams authParams)
        {
            return Create(GetRepositoryType(storageParams.StorageTypeId), storageParams, authParams);
        }

        /// <summary>
        /// Gets the path rules of a storage type; they need no connection.
        /// </summary>
        public static IPathHelper GetPathHelper(StorageType storageType)
        {
            return Create(GetRepositoryType(storageType == null ? null : storageType.Id));
        }

        /// <summary>
        /// Describes every storage type there is a repository for.
        /// </summary>
        public static StorageDescription[] GetAllAvailableStorages()
        {
            return RepositoryTypes.Values.Select(type => Create(type).GetDescription()).ToArray();
        }

        private static Type GetRepositoryType(string storageTypeId)
        {
            Type type;
            if (storageTypeId == null || !RepositoryTypes.TryGetValue(storageTypeId, out type))
            {
                throw new WrongStorageTypeException(string.Format("The storage type is not supported: {0}", storageTypeId));
            }
            return type;
        }

        private static IRepository Create(Type type, params object[] args)
        {
            try
            {
                return (IRepository)Activator.CreateInstance(type, args);
            }
            catch (TargetInvocationException ex)
            {
                // the repository's own error (e.g. a refused sign-in) reaches the caller as it is
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
