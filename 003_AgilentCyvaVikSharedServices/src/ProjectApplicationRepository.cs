using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Agilent.CyvaVik.SharedServices
{
	/// <summary>
	/// Represent the repository of applications in project.
	/// </summary>
	public class ProjectApplicationRepository
	{
		private readonly Project _project;

		/// <summary>
		/// Create new ProjectApplicationRepository instance.
		/// </summary>
		public ProjectApplicationRepository(Project project)
		{
			_project = project;
		}

		/// <summary>
		/// Get the collection of application keys in this repository.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IEnumerable<string> Keys
		{
			get { return _project.InnerData.ApplicationProperties.ApplicationKeys; }
		}

		/// <summary>
		/// Add the section for application to repository.
		/// Use this method if you need to save application data in repository.
		/// </summary>
		/// <param name="application">Application that should be saved.</param>
		public void Add(Application application)
		{
			_project.InnerData.ApplicationProperties.Add(application.UniqueKey);
		}
		
		/// <summary>
		/// Add the section for application to repository.
		/// Use this method if you need to save application data in repository.
		/// </summary>
		/// <param name="applicationKey">Unique identification key for application that should be saved.</param>
		public void Add(string applicationKey)
		{
			_project.InnerData.ApplicationProperties.Add(applicationKey);
		}

		/// <summary>
		/// Check if this repository already contains a section for passed application.
		/// </summary>
		public bool Contains(Application application)
		{
			// ApplicationProperties.Contains(app.UniqueKey) is not effective.
			// It opens the xml file and and try to read node for app.
			// Check keys manually instead.
			return Keys.Any(key => key == application.UniqueKey);
		}

		/// <summary>
		/// Check if this repository already contains a section for application with specified key.
		/// </summary>
		public bool Contains(string applicationKey)
		{
			// ApplicationProperties.Contains(app.UniqueKey) is not effective.
			// It opens the xml file and and try to read node for app.
			// Check keys manually instead.
			return Keys.Any(key => key == applicationKey);
		}

		/// <summary>
		/// Return the properties container for specified application.
		/// </summary>
		/// <param name="application">Application for which we need data.</param>
		/// <remarks>
		/// This method is an alias for <see cref="GetApplicationData(Application)"/>.
		/// </remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectPart this[Application application]
		{
			get { return GetApplicationData(application); }
		}

		/// <summary>
		/// Return the properties container for application with specified key.
		/// </summary>
		/// <param name="applicationKey">Unique identification key for application that for which we need data.</param>
		/// <remarks>
		/// This method is an alias for <see cref="GetApplicationData(String)"/>.
		/// </remarks>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProjectPart this[string applicationKey]
		{
			get { return GetApplicationData(applicationKey); }
		}

		/// <summary>
		/// Return the properties container for specified application.
		/// </summary>
		/// <param name="application">Application for which we need data.</param>
		public ProjectPart GetApplicationData(Application application)
		{
			if (application == null)
			{
				throw new ArgumentNullException("application");
			}
			var data = _project.InnerData.ApplicationProperties.Get(application.UniqueKey);
			return new ProjectPart(data);
		}

		/// <summary>
		/// Return the properties container for application with specified key.
		/// </summary>
		/// <param name="applicationKey">Unique identification key for application that for which we need data.</param>
		public ProjectPart GetApplicationData(string applicationKey)
		{
			var data = _project.InnerData.ApplicationProperties.Get(applicationKey);
			return new ProjectPart(data);
		}
	}
}
