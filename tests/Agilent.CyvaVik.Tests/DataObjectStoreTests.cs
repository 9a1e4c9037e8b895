using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.DataObjects;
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

        private DataObjectTypeRef Type(string alternateId)
        {
            return _service.GetAllDataObjectTypes().Single(t => t.AlternateId == alternateId).Reference;
        }

        private DataObjectRef RootGroup
        {
            get { return _service.SearchDataObjectsByType(Type("Type_RootProjectGroup")).Single(); }
        }

        private DataObjectRef CreateGroup(DataObjectRef parent, string name)
        {
            return _service.CreateDataObject(new DataObject { TypeRef = Type("Type_ProjectGroup"), ParentRef = parent, Name = name });
        }

        [Fact]
        public void FirstStartCreatesTheSiteWithTheRootsUnderIt()
        {
            var site = _service.SearchDataObjectsByType(Type("Type_System")).Single();
            foreach (var root in new[] { "Type_RootLocation", "Type_RootProjectGroup", "Type_RootInstrumentController", "Type_RootInstrumentDriver", "Type_RootApplication", "Type_RootPrinter" })
                Assert.Equal(site, _service.GetDataObjectInfoByRef(_service.SearchDataObjectsByType(Type(root)).Single()).ParentRef);
        }

        [Fact]
        public void UpdateOfAStaleCopyIsRefused()
        {
            var group = CreateGroup(RootGroup, "A");
            var first = _service.GetDataObjectByRef(group);
            var second = _service.GetDataObjectByRef(group);

            first.Name = "B";
            _service.UpdataDataObject(first);
            second.Name = "C";

            Assert.Throws<OptimisticLockException>(() => _service.UpdataDataObject(second));
            Assert.Equal("B", _service.GetDataObjectByRef(group).Name);
            Assert.Throws<DataObjectAlreadyExistsException>(() => CreateGroup(RootGroup, "B"));
        }

        [Fact]
        public void DeleteIsRefusedWhileChildrenRemain()
        {
            var parent = CreateGroup(RootGroup, "Parent");
            var child = CreateGroup(parent, "Child");

            Assert.Throws<DataObjectHasChildrenException>(() => _service.DeleteDataObject(parent));

            _service.DeleteDataObject(child);
            _service.DeleteDataObject(parent);
            Assert.Throws<DataObjectNotFoundException>(() => _service.GetDataObjectInfoByRef(parent));
            Assert.Throws<DataObjectNotFoundException>(() => _service.DeleteDataObject(parent));
        }

        [Fact]
        public void MissingAttachmentIsNotFound()
        {
            Assert.Throws<AttachmentNotFoundException>(() => _service.ReadAttachment(RootGroup, "none"));
            Assert.Throws<DataObjectNotFoundException>(() => _service.ReadAttachment(new DataObjectRef(9999), "none"));
        }

        [Fact]
        public void MoveChangesTheParentButNotUnderItself()
        {
            var a = CreateGroup(RootGroup, "A");
            var b = CreateGroup(RootGroup, "B");

            _service.MoveDataObject(b, a);

            Assert.Equal(new[] { b }, _service.GetDataObjectChildrenRefs(a, Type("Type_ProjectGroup")));
            Assert.Throws<InvalidDataObjectMovementException>(() => _service.MoveDataObject(a, b));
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
            _service.WriteAttachment(new Attachment { ObjectReference = group, Name = "mine", TextData = "<b/>", Owner = new UserRef(7) });

            DataFolder.Path = Path.Combine(_folder, "other");
            _service.GetAllDataObjectTypes();
            DataFolder.Path = _folder;

            var service = new DataObjectService(new UserRef(7));
            Assert.Equal("Kept", service.GetDataObjectByRef(group).Name);
            Assert.Equal(new[] { group }, service.SearchDataObjectByMetadataValue(new Metadata { Name = "Code", Text = "K1" }, Type("Type_ProjectGroup")));
            Assert.Equal("<a/>", service.ReadAttachment(group, "shared").TextData);
            Assert.Equal(new[] { "shared" }, service.GetAttachments(group));
            Assert.Equal("<b/>", service.ReadUserAttachment(group, "mine", new UserRef(7)).TextData);
            Assert.Empty(service.GetUserAttachments(group, new UserRef(8)));
        }
    }
}
