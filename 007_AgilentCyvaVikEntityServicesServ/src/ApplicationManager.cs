/*
 * Provides create, read, update, delete and lookup operations for application records by handing
 * each request to the generic helpers inherited from BaseEntityManager. Every single-record
 * operation passes those helpers the RethrowApplicationExceptions wrapper, which turns data-object
 * failures into application-specific exceptions. Lookup by unique key builds on
 * ReadAllApplications: it reads the applications root, loads all of that root's children and
 * filters them in memory. The class holds no state of its own. Everything goes through the
 * services, converter and permissions given to the base constructor.
 */
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.Data;
using System;
using System.Linq;

namespace Agilent.CyvaVik.EntityServices.Service
{
    /// <summary>Provides management operations for application entities.</summary>
    /// <remarks>Thread-safe.</remarks>
    public class ApplicationManager : BaseEntityManager, IApplicationManager
    {
        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="services">Underlying services.</param>
        /// <param name="doConverter">DataObject converter.</param>
        /// <param name="permissions">Well known permission.</param>
        public ApplicationManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions)
        {
        }

        /// <summary>Looks-up an application entity by its <see cref="Application.UniqueKey">unique key</see>.</summary>
        /// <param name="uniqueKey">Unique key.</param>
        /// <returns>Application entity matching the unique key.</returns>
        /// <exception cref="ArgumentException"><em>uniqueKey</em> is empty.</exception>
        /// <exception cref="ArgumentNullException"><em>uniqueKey</em> is null.</exception>
        /// <exception cref="ApplicationNotFoundException">Application does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to read the application.</exception>
        public Application FindApplication(string uniqueKey)
        {
            // Keys are compared with ordinal string equality, so a key that differs only in case
            // does not match. If two stored applications share the key, SingleOrDefault throws
            // InvalidOperationException instead of returning one of them. With no match the result
            // is null, which falls through to the not-found exception below. Exceptions raised
            // inside ReadAllApplications are not passed through the rethrow wrapper.
            var app = ReadAllApplications().SingleOrDefault(a => a.UniqueKey == uniqueKey);
            if (app == null)
                throw new ApplicationNotFoundException();
            return app;
        }

        /// <summary>
        /// Read all applications as one array
        /// </summary>
        /// <returns></returns>
        public Application[] ReadAllApplications()
        {
            // The root record is read first because LoadChildren takes it as the parent whose
            // children are loaded, so the result holds every application under that root.
            return LoadChildren<ApplicationsRoot, Application>(ReadRoot<ApplicationsRoot>());
        }

        /// <summary>Creates a new application.</summary>
        /// <param name="prototype">Application prototype..</param>
        /// <returns>Application reference.</returns>
        /// <exception cref="ArgumentException"><em>prototype</em> has an already initialized <see cref="Entity.Ref">reference</see>
        /// or the <see cref="Application.UniqueKey">unique key</see> is empty.</exception>
        /// <exception cref="ArgumentNullException"><em>prototype</em> is null.</exception>
        /// <exception cref="ApplicationAlreadyExistsException">An application with this <see cref="Application.UniqueKey">unique key</see> already exists.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to create the application.</exception>
        public DataObjectRef CreateApplication(Application prototype)
        {
            // The type arguments name ApplicationsRoot, the same root that ReadAllApplications and
            // FindApplication load children from. Duplicate and null-field failures from the data
            // layer come back through the wrapper as application exceptions.
            return GenericCreateUnderRoot<Application, ApplicationsRoot>(prototype, RethrowApplicationExceptions);
        }

        /// <summary>Reads an application by reference.</summary>
        /// <param name="appRef">Application reference.</param>
        /// <returns>Application.</returns>
        /// <exception cref="ArgumentException">Reference is empty.</exception>
        /// <exception cref="ArgumentNullException">Reference is null.</exception>
        /// <exception cref="ApplicationNotFoundException">Application does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to read the application.</exception>
        public Application ReadApplication(DataObjectRef appRef)
        {
            // Read, update and delete all pass the same wrapper, so a missing record reaches the
            // caller as ApplicationNotFoundException rather than DataObjectNotFoundException.
            return GenericRead<Application>(appRef, RethrowApplicationExceptions);
        }

        /// <summary>Updates an existing application.</summary>
        /// <param name="application">Application.</param>
        /// <exception cref="ArgumentException"><em>application</em> has an un-initialized <see cref="Entity.Ref">reference</see>.</exception>
        /// <exception cref="ArgumentNullException"><em>application</em> is null.</exception>
        /// <exception cref="ApplicationNotFoundException">Application does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to update the application.</exception>
        public void UpdateApplication(Application application)
        {
            GenericUpdate(application, RethrowApplicationExceptions);
        }

        /// <summary>Deletes an application by reference.</summary>
        /// <param name="appRef">Application reference.</param>
        /// <exception cref="ArgumentException">Reference is empty.</exception>
        /// <exception cref="ArgumentNullException">Reference is null.</exception>
        /// <exception cref="ApplicationNotFoundException">Application does not exist.</exception>
        /// <exception cref="EntityServicesException">Generic exception.</exception>
        /// <exception cref="AccessDeniedException">Current user has no permissions to delete the application.</exception>
        public void DeleteApplication(DataObjectRef appRef)
        {
            GenericDelete<Application>(appRef, RethrowApplicationExceptions);
        }

        /// <summary>
        /// Runs the given action and turns three data-layer exceptions into their application
        /// counterparts, wrapping the original exception in each. Any other exception passes
        /// through unchanged. Example: deleting an application that is already gone raises
        /// DataObjectNotFoundException inside the action, and that exception leaves here as
        /// ApplicationNotFoundException.
        /// </summary>
        private static void RethrowApplicationExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new ApplicationNotFoundException(ex);
            }
            catch (DataObjectAlreadyExistsException ex)
            {
                throw new ApplicationAlreadyExistsException(ex);
            }
            catch (NullNotAllowedException ex)
            {
                throw new ApplicationNullNotAllowedException(ex);
            }
        }
    }
}
