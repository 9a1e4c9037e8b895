/*
 * Turns failures from entity-service calls into the matching exception types of
 * Agilent.CyvaVik.SharedServices. The proxy addresses "Entity" resolved against the connection URI
 * and lets ChannelProxyWithLogging make and log each call. InvokeMethod then maps each caught
 * service exception to its counterpart: applications, controllers, drivers, instruments and
 * locations, printers, projects, attachments and user settings, plus connection, authorization,
 * maintenance and licensing cases. Every translation keeps the original exception as the inner
 * one, and an exception that matches no clause propagates unchanged.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Attachments;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.EntityServices.Printers;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.UserSettings;
using Agilent.CyvaVik.Security;
using Agilent.CyvaVik.Security.Data;

namespace Agilent.CyvaVik.SharedServices
{
    internal class EntityServiceExceptionHandlingProxy : ChannelProxyWithLogging<IEntityService>
    {
        private const bool isEncrypted = false;
        private const string ServiceName = "Entity";

        public EntityServiceExceptionHandlingProxy(Uri connectionUri)
            : base(new Uri(connectionUri, ServiceName), isEncrypted)            
        {
        }

        /// <summary>
        /// Passes the ticket to the base proxy; the overload above builds the channel without one.
        /// </summary>
        public EntityServiceExceptionHandlingProxy(Uri connectionUri, Ticket ticket)
            : base(new Uri(connectionUri, ServiceName), isEncrypted, ticket)
        {
        }
        protected override IMethodReturnMessage InvokeMethod(IMethodCallMessage callMsg)
        {
            try
            {       
                // Any exception leaving this call has already gone to Log.ReportServerException in
                // the base class, so the log records the service's exception type while the caller
                // sees the translated one.
                return base.InvokeMethod(callMsg);
            }
            catch(EntityServices.Applications.ApplicationAlreadyExistsException e)
            {
                // Conflict and null-not-allowed cases pass only the original exception, while most
                // not-found cases below also supply a message from Properties.Errors.
                throw new SharedServices.ApplicationAlreadyExistsException(e);
            }
            catch (EntityServices.Applications.ApplicationNotFoundException e)
            {
                // With a key, the message is ApplicationWithNameNotFound with the key filling its
                // first placeholder (key "Calc" puts "Calc" there), and the key is also passed on
                // as its own argument; a null or empty key falls back to the generic
                // ApplicationNotFound text with no key.
                if (!string.IsNullOrEmpty(e.ApplicationKey))
                {
                    throw new SharedServices.ApplicationNotFoundException(
                      string.Format(Properties.Errors.ApplicationWithNameNotFound, e.ApplicationKey), e.ApplicationKey, e);
                }
                throw new SharedServices.ApplicationNotFoundException(Properties.Errors.ApplicationNotFound, e);
            }
            catch(EntityServices.Applications.ApplicationNullNotAllowedException e)
            {
                throw new SharedServices.ApplicationNullNotAllowedException(e);
            }
            catch(EntityServices.Controllers.InstrumentControllerAlreadyExistsException e)
            {
                throw new SharedServices.InstrumentControllerAlreadyExistsException(e);
            }
            catch(EntityServices.Controllers.InstrumentControllerNotFoundException e)
            {
                // Not-found mappings replace the service's message with a local resource string;
                // the service's own message stays reachable through the inner exception.
                throw new SharedServices.InstrumentControllerNotFoundException(Properties.Errors.InstrumentControllerNotFound, e);
            }
            catch(EntityServices.Controllers.InstrumentControllerNullNotAllowedException e)
            {
                throw new SharedServices.InstrumentControllerNullNotAllowedException(e);
            }
            catch(EntityServices.Controllers.InstrumentControllerCannotBeDeleted e)
            {
                // InstrumentControllerCannotBeDeleted has no Exception suffix in either namespace,
                // so both names must be used as they stand.
                throw new SharedServices.InstrumentControllerCannotBeDeleted(e);
            }
            catch(EntityServices.Drivers.InstrumentDriverNullNotAllowedException e)
            {
                throw new SharedServices.InstrumentDriverNullNotAllowedException(e);
            }
            catch (EntityServices.Drivers.InstrumentDriverNotFoundException e)
            {
                throw new SharedServices.InstrumentDriverNotFoundException(Properties.Errors.InstrumentDriverNotFound, e);
            }
            catch(EntityServices.Drivers.InstrumentDriverAlreadyExistsException e)
            {
                throw new SharedServices.InstrumentDriverAlreadyExistsException(e);
            }
            catch(EntityServices.WrongMetadataFormatException e)
            {
                // C# takes the first catch clause whose type matches and rejects a clause placed
                // after one for its base type, so the order here matters only between related
                // exception types.
                throw new SharedServices.WrongMetadataFormatException(e);
            }
            catch(EntityServices.WrongDataObjectTypeException e)
            {
                throw new SharedServices.WrongDataObjectTypeException(e);
            }
            catch (EntityServices.DataFormatException e)
            {
                throw new SharedServices.DataFormatException(e);
            }
            catch (EntityServices.Instruments.InstrumentNullNotAllowedException e)
            {
                throw new SharedServices.InstrumentNullNotAllowedException(e);
            }
            catch (EntityServices.Instruments.InstrumentNotFoundException e)
            {
                throw new SharedServices.InstrumentNotFoundException(Properties.Errors.InstrumentNotFound, e);
            }
            catch (EntityServices.Instruments.InstrumentAlreadyExistsException e)
            {
                throw new SharedServices.InstrumentAlreadyExistsException(e);
            }
            catch (EntityServices.Instruments.InvalidLocationMovementException e)
            {
                throw new SharedServices.InvalidLocationMovementException(e);
            }
            catch (EntityServices.Instruments.LocationNullNotAllowedException e)
            {
                // Location failures come from the service's Instruments namespace; among them only
                // LocationNotFoundException gets a resource message.
                throw new SharedServices.LocationNullNotAllowedException(e);
            }
            catch (EntityServices.Instruments.LocationNotFoundException e)
            {
                throw new SharedServices.LocationNotFoundException(Properties.Errors.LocationNotFound, e);
            }
            catch (EntityServices.Instruments.LocationHasChildrenException e)
            {
                throw new SharedServices.LocationHasChildrenException(e);
            }
            catch (EntityServices.Instruments.LocationAlreadyExistsException e)
            {
                throw new SharedServices.LocationAlreadyExistsException(e);
            }
            catch (EntityServices.Printers.PrinterNullNotAllowedException e)
            {
                // Printer and print-server cases follow the same split: only the two not-found
                // mappings add a resource message.
                throw new SharedServices.PrinterNullNotAllowedException(e);
            }
            catch (EntityServices.Printers.PrinterNotFoundException e)
            {
                throw new SharedServices.PrinterNotFoundException(Properties.Errors.PrinterNotFound, e);
            }
            catch (EntityServices.Printers.PrinterAlreadyExistsException e)
            {
                throw new SharedServices.PrinterAlreadyExistsException(e);
            }
            catch (EntityServices.Printers.PrintServerNullNotAllowedException e)
            {
                throw new SharedServices.PrintServerNullNotAllowedException(e);
            }
            catch (EntityServices.Printers.PrintServerNotFoundException e)
            {
                throw new SharedServices.PrintServerNotFoundException(Properties.Errors.PrintServerNotFound, e);
            }
            catch (EntityServices.Printers.PrintServerAlreadyExistsException e)
            {
                throw new SharedServices.PrintServerAlreadyExistsException(e);
            }
            catch (EntityServices.Projects.InvalidProjectGroupMovementException e)
            {
                // Project-group and project cases follow the same split: only
                // ProjectGroupNotFoundException and ProjectNotFoundException add a resource
                // message.
                throw new SharedServices.InvalidProjectGroupMovementException(e);
            }
            catch (EntityServices.Projects.ProjectGroupAlreadyExistsException e)
            {
                throw new SharedServices.ProjectGroupAlreadyExistsException(e);
            }
            catch (EntityServices.Projects.ProjectGroupNullNotAllowedException e)
            {
                throw new SharedServices.ProjectGroupNullNotAllowedException(e);
            }
            catch (EntityServices.Projects.ProjectGroupNotFoundException e)
            {
                throw new SharedServices.ProjectGroupNotFoundException(Properties.Errors.ProjectGroupNotFound, e);
            }
            catch (EntityServices.Projects.ProjectGroupHasChildrenException e)
            {
                throw new SharedServices.ProjectGroupHasChildrenException(e);
            }
            catch (EntityServices.Projects.ProjectAlreadyExistsException e)
            {
                throw new SharedServices.ProjectAlreadyExistsException(e);
            }
            catch (EntityServices.Projects.ProjectNotFoundException e)
            {
                throw new SharedServices.ProjectNotFoundException(Properties.Errors.ProjectNotFound, e);
            }
            catch (EntityServices.Projects.ProjectNullNotAllowedException e)
            {
                throw new SharedServices.ProjectNullNotAllowedException(e);
            }
            catch (EntityServices.Projects.InvalidProjectPathException e)
            {
                throw new SharedServices.InvalidProjectPathException(e);
            }
            catch (CommunicationException e)
            {
                // CommunicationException covers WCF transport failures and, since FaultException
                // derives from it, any fault that no clause above matched; clauses after this one
                // cannot name CommunicationException subtypes, because C# rejects a derived catch
                // placed below its base.
                throw new ConnectionFailureException(e);
            }
            catch (Agilent.CyvaVik.Security.AuthorizationException e)
            {
                // Authorization failures from the security layer become UserPermissionsException,
                // with no resource message.
                throw new UserPermissionsException(e);
            }
            catch (EntityServices.Attachments.AttachmentNotFoundException e)
            {
                // Attachment and user-setting not-found cases, unlike the other not-found
                // mappings, pass only the original exception.
                throw new SharedServices.AttachmentNotFoundException(e);
            }
            catch (EntityServices.UserSettings.UserSettingNotFoundException e)
            {
                throw new SharedServices.UserSettingNotFoundException(e);
            }
            catch (Agilent.CyvaVik.EntityServices.EntityIsOutOfDateException e)
            {
                // The unqualified name is looked up in Agilent.CyvaVik.SharedServices before the
                // imported EntityServices namespace, while the catch spells out the full name to
                // refer to the service's type.
                throw new EntityIsOutOfDateException(e);
            }
            catch (Exceptions.ServerIsUnderMaintenanceException e)
            {
                // Maintenance and licensing errors come from the Exceptions namespace and are
                // wrapped the same way as in the activity-log and notification proxies.
                throw new ServerIsUnderMaintenanceException(e);
            }
            catch (Exceptions.NotEnoughLicensesException e)
            {
                throw new NotEnoughLicensesException(e);
            }
            catch (Agilent.CyvaVik.EntityServices.EntityNotFoundException e)
            {
                // The general not-found case sits last; since the first matching clause wins, it
                // handles only entity-not-found exceptions that no earlier clause took.
                throw new SharedServices.EntityNotFoundException(Properties.Errors.EntityNotFound, e);
            }
    }
    }
}
