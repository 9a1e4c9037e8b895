/*
 * Each test instance points DataFolder.Path at a new temporary folder and works on it with a
 * DataObjectService acting as user 7. One test checks the records made on first start: the site
 * and the root objects under it. The other writes a record with metadata and two attachments,
 * moves the data folder away and back, and reads everything with a new service.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects.Data;
using Agilent.CyvaVik.DataObjects.Service;
using Agilent.CyvaVik.Security.Data;
using Xunit;
using Attachment = Agilent.CyvaVik.EntityServices.Data.Attachment;

namespace Agilent.CyvaVik.Tests
{
    [Collection("DataFolder")]
    public class DataObjectStoreTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dataobjects-" + Guid.NewGuid().ToString("N"));
        private readonly DataObjectService _service = new DataObjectService(new UserRef(7));

        public DataObjectStoreTests()
        {
            DataFolder.Path = _folder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Type finds a data object type by AlternateId; Single throws unless exactly one type
        /// matches.
        /// </summary>
        private DataObjectTypeRef Type(string alternateId)
        {
            return _service.GetAllDataObjectTypes().Single(t => t.AlternateId == alternateId).Reference;
        }

        private DataObjectRef RootGroup
        {
            get { return _service.SearchDataObjectsByType(Type("Type_RootProjectGroup")).Single(); }
        }

        [Fact]
        public void FirstStartCreatesTheSiteWithTheRootsUnderIt()
        {
            var site = _service.SearchDataObjectsByType(Type("Type_System")).Single();
            foreach (var root in new[] { "Type_RootLocation", "Type_RootProjectGroup", "Type_RootInstrumentController", "Type_RootInstrumentDriver", "Type_RootApplication", "Type_RootPrinter" })
                Assert.Equal(site, _service.GetDataObjectInfoByRef(_service.SearchDataObjectsByType(Type(root)).Single()).ParentRef);
        }

        [Fact]
        public void RecordsAndAttachmentsSurviveARestart()
        {
            var group = _service.CreateDataObject(new DataObject
            {
                TypeRef = Type("Type_ProjectGroup"), ParentRef = RootGroup, Name = "Kept",
                Metadata = new[] { new Metadata { Name = "Code", Text = "K1" } }
            });
            _service.WriteAttachment(new Attachment { ObjectReference = group, Name = "shared", TextData = "<a/>" });
            // Without Owner the attachment is shared; with Owner it belongs to user 7 and is
            // listed separately.
            _service.WriteAttachment(new Attachment { ObjectReference = group, Name = "mine", TextData = "<b/>", Owner = new UserRef(7) });

            // One call runs while the folder points elsewhere, then the folder is set back, so the
            // new service below must find the records again in the first folder.
            DataFolder.Path = Path.Combine(_folder, "other");
            _service.GetAllDataObjectTypes();
            DataFolder.Path = _folder;

            var service = new DataObjectService(new UserRef(7));
            Assert.Equal("Kept", service.GetDataObjectByRef(group).Name);
            Assert.Equal(new[] { group }, service.SearchDataObjectByMetadataValue(new Metadata { Name = "Code", Text = "K1" }, Type("Type_ProjectGroup")));
            Assert.Equal("<a/>", service.ReadAttachment(group, "shared").TextData);
            // GetAttachments lists only the shared attachment, and user 8 sees none of user 7's.
            Assert.Equal(new[] { "shared" }, service.GetAttachments(group));
            Assert.Equal("<b/>", service.ReadUserAttachment(group, "mine", new UserRef(7)).TextData);
            Assert.Empty(service.GetUserAttachments(group, new UserRef(8)));
        }
    }
}
