using System;
using Ag = Agilent.CyvaVik.Storage;

namespace Agilent.CyvaVik.Storage
{
	/// <summary>
	/// This class gives access to a storage and its repository.
	/// </summary>
	/// <remarks>
	/// Thread safety: This class is NOT thread safe.
	/// </remarks>
	public sealed class Storage : IDisposable
	{
		/// <summary>
		/// This is the path of the root folder of the storage.
		/// </summary>
		private readonly Ag.UnifiedPath _storageRootPath;

		/// <summary>
		/// This is the storageParams used by the storage.
		/// </summary>
		private readonly Ag.StorageParams _storageParams;

		/// <summary>
		/// This struct is for keep track of who is using the files in the storage.
		/// </summary>
		private readonly Ag.AuthParams _authParams;

		private Ag.IRepository _repository;

		internal Storage(Ag.StorageParams storageParams, Ag.UnifiedPath rootPath, Ag.AuthParams authParams)
		{
			_storageRootPath = rootPath;
			_storageParams = storageParams;
			_authParams = authParams;
		}

		/// <summary>
		/// Gets the absolute path of the storage.
		/// </summary>
		public Ag.UnifiedPath RootPath
		{
			get { return _storageRootPath; }
		}

		/// <summary>
		/// Gets a copy of the storage parameters.
		/// </summary>
		public Ag.StorageParams Params
		{
			get { return new Ag.StorageParams(_storageParams.ToString()); }
		}

		/// <summary>
		/// Gets the repository. It is created lazily.
		/// </summary>
		public Ag.IRepository Repository
		{
			get { return _repository ?? (_repository = CreateRepository()); }
		}

		private Ag.IRepository CreateRepository()
		{
			return string.IsNullOrEmpty(_storageParams.StorageTypeId) 
				? null 
				: Ag.RepositoryFactory.GetRepository(_storageParams, _authParams);
		}

		/// <summary>
		/// Release the repository associated with the storage.
		/// </summary>
		public void Dispose()
		{
			(_repository as IDisposable)?.Dispose();
		}
	}
}
