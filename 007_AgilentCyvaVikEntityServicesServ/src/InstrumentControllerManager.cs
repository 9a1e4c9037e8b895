/*
 * Stores instrument controllers under one ControllersRoot and supports creating, reading, updating
 * and deleting them. It also finds the instruments that point at a controller through their
 * "InstrumentController" metadata, and keeps a BootP configuration array as an XML text attachment
 * on the controller. Plain entity operations go to generic base-class helpers together with
 * RethrowControllerExceptions, which turns data-object errors into controller-specific ones.
 * Methods that act on the controller record directly first resolve the ref, turn a missing object
 * into InstrumentControllerNotFoundException, assert the type and check Controller_Edit.
 */
using Agilent.CyvaVik.DataObjects;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service.Database;
using Agilent.CyvaVik.EntityServices.Applications;
using Agilent.CyvaVik.EntityServices.Controllers;
using Agilent.CyvaVik.EntityServices.Drivers;
using Agilent.CyvaVik.EntityServices.Instruments;
using Agilent.CyvaVik.Exceptions;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.SharedServices;
using System;
using System.Linq;

namespace Agilent.CyvaVik.EntityServices.Service
{
    // Manages CRUD operations on instrument controller.

    public class InstrumentControllerManager : BaseEntityManager, IInstrumentControllerManager
    {
        /// <summary>
        /// UpdateBootPConfiguration and ReadBootPConfiguration must use this same name, or the
        /// stored configuration is never found again.
        /// </summary>
        private const string _bootpAttachmentName = "__bootp__";
        /// <summary>
        /// Each manager instance builds its own database-backed attachment manager rather than
        /// receiving one through the constructor.
        /// </summary>
        private IAttachmentManager _attachmentsManager = new DbAttachmentManager();

        public InstrumentControllerManager(UnderlyingServices services, DataObjectConverter doConverter, WellKnownPermissions permissions)
            : base(services, doConverter, permissions)
        {

        }

        public InstrumentController[] GetAllInstrumentControllers()
        {
            // No exception-mapping delegate is passed here, so a failure reading the root or its
            // children comes through unmapped.
            return LoadChildren<ControllersRoot, InstrumentController>(ReadRoot<ControllersRoot>());
        }

        public DataObjectRef CreateInstrumentController(InstrumentController prototype)
        {
            // New controllers always go under the single ControllersRoot.
            return GenericCreateUnderRoot<InstrumentController, ControllersRoot>(prototype, RethrowControllerExceptions);
        }

        public InstrumentController ReadInstrumentController(DataObjectRef controllerRef)
        {
            return GenericRead<InstrumentController>(controllerRef, RethrowControllerExceptions);
        }

        public void UpdateInstrumentController(InstrumentController controller)
        {
            GenericUpdate(controller, RethrowControllerExceptions);
        }


        public void DeleteInstrumentController(DataObjectRef controllerRef)
        {
            // A controller counts as in use when any instrument's "InstrumentController" metadata
            // equals this ref. For example, two such instruments put 2 into the message and
            // nothing is deleted.
            var instrumentControllerInUse = SearchEntityByMetadata<Instruments.Instrument>("InstrumentController", controllerRef);
            if (instrumentControllerInUse.Length != 0)
            {
                string message = string.Format(Errors.ControllerWithInstrumentCannotBeDeleted, instrumentControllerInUse.Length);
                throw new InstrumentControllerCannotBeDeleted(message);
            }
            GenericDelete<InstrumentController>(controllerRef, RethrowControllerExceptions);
        }

        public DataObjectTicket GetTechnicalTicket(DataObjectRef controllerRef)
        {
            DataObjectInfo target;
            try
            {
                target = Services.DataObjectService.GetDataObjectInfoByRef(controllerRef);
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new InstrumentControllerNotFoundException(ex);
            }

            // The type assertion stops a ticket being issued for a ref that is not a controller,
            // and both checks run before the ticket is obtained.
            DoConverter.AssertDOType<InstrumentController>(target);
            AuthManager.CheckPermissions(target, Permissions.Controller_Edit);
            return Services.SecurityService.ObtainTechnicalTicket(controllerRef);
        }

        public Instruments.Instrument[] FindInstrumentsByController(DataObjectRef controllerRef)
        {
            // Existence is checked first, so an unknown ref throws not-found instead of returning
            // an empty array.
            if (!DoesSuchEntityExist<InstrumentController>(controllerRef))
                throw new InstrumentControllerNotFoundException();

            var pairs = SearchEntityByMetadata<Instruments.Instrument>("InstrumentController", controllerRef);
            // Instruments the caller cannot view are dropped without error, so the result can be
            // shorter than the number of metadata matches.
            var accessibleObjects = FilterAccessibleObjects(pairs, Permissions.Instrument_View).ToArray();
            var dataObjects = Services.DataObjectService.GetDataObjectByRefBatch(accessibleObjects);
            return dataObjects.Select(o => DoConverter.ConvertFromDataObject<Instruments.Instrument>(o)).ToArray();
        }

        public InstrumentInfo[] FindInstrumentInfosByController(DataObjectRef controllerRef)
        {
            if (!DoesSuchEntityExist<InstrumentController>(controllerRef))
                throw new InstrumentControllerNotFoundException();

            var pairs = SearchEntityByMetadata<Instruments.Instrument>("InstrumentController", controllerRef);
            var accessibleObjects = FilterAccessibleObjects(pairs, Permissions.Instrument_View).ToArray();
            var dataObjectInfos = Services.DataObjectService.GetDataObjectByRefBatch(accessibleObjects);
            // Same lookup as FindInstrumentsByController, but each object becomes a lightweight
            // InstrumentInfo through the static converter.
            return dataObjectInfos.Select(o => DataObjectConverter.ConvertToEntityInfo<InstrumentInfo>(o)).ToArray();
        }

        public void UpdateBootPConfiguration(DataObjectRef controllerRef, BootPConfiguration[] bootp)
        {
            DataObjectInfo target;
            try
            {
                target = Services.DataObjectService.GetDataObjectInfoByRef(controllerRef);
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new InstrumentControllerNotFoundException(ex);
            }

            DoConverter.AssertDOType<InstrumentController>(target);
            AuthManager.CheckPermissions(target, Permissions.Controller_Edit);

            // Null removes the stored attachment; an empty array is still serialized and written.
            if (bootp == null)
            {
                _attachmentsManager.DeleteAttachment(controllerRef, _bootpAttachmentName);
            }
            else
            {
                _attachmentsManager.WriteAttachment(new Attachment()
                {
                    Name = _bootpAttachmentName,
                    Type = typeof(string).FullName,
                    ObjectReference = controllerRef,
                    TextData = Agilent.CyvaVik.SharedServices.SimpleXmlSerializer.XmlSerializeObject(bootp)
                });
            }
        }

        public BootPConfiguration[] ReadBootPConfiguration(DataObjectRef controllerRef)
        {
            // Checking the attachment list first makes a controller with no BootP data return an
            // empty array. Unlike the update, this read does no permission check.
            if (_attachmentsManager.GetAttachments(controllerRef).Contains(_bootpAttachmentName))
            {
                var attachment = _attachmentsManager.ReadAttachment(controllerRef, _bootpAttachmentName);
                if (!string.IsNullOrEmpty(attachment.TextData))
                {
                    return Agilent.CyvaVik.SharedServices.SimpleXmlSerializer.XmlDeserializeObject<BootPConfiguration[]>(attachment.TextData);
                }
            }

            return new BootPConfiguration[0];
        }

        #region Private methods

        /// <summary>
        /// Three data-object exceptions are rethrown as controller exceptions that wrap the
        /// original; any other exception passes through unchanged.
        /// </summary>
        private static void RethrowControllerExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (DataObjectNotFoundException ex)
            {
                throw new InstrumentControllerNotFoundException(ex);
            }
            catch (DataObjectAlreadyExistsException ex)
            {
                throw new InstrumentControllerAlreadyExistsException(ex);
            }
            catch (NullNotAllowedException ex)
            {
                throw new InstrumentControllerNullNotAllowedException(ex);
            }
        }

        #endregion
    }
}
