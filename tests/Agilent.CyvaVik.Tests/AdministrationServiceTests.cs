/*
 * The test calls the in-process AdministrationService and EntityService directly, with the session
 * set up by AdminSessionTest. It checks which storage and provider changes are allowed while a
 * project exists.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.Administration.Data;
using Agilent.CyvaVik.Administration.Service;
using Agilent.CyvaVik.Configuration;
using Agilent.CyvaVik.EntityServices;
using Agilent.CyvaVik.EntityServices.Projects;
using Agilent.CyvaVik.EntityServices.Service;
using Agilent.CyvaVik.Security.Data;
using Agilent.CyvaVik.Security.Service;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// Storage and provider changes of the administration service on a fresh data folder whose first
    /// start made "admin" the administrator of the internal provider.
    /// </summary>
    [Collection("DataFolder")]
    public class AdministrationServiceTests : AdminSessionTest
    {
        [Fact]
        public void StorageChangesKeepTheProjectsAndTheEcmStorageGoesWithTheEcmProviderOnly()
        {
            var admin = new AdministrationService();
            admin.ChangeStorage(@"StorageType=LocalFile;StoragePath=C:\data");
            var entities = new EntityService();
            // The project's own path lies outside the storage path, and that does not stop the
            // later change from one LocalFile path to another.
            entities.CreateProject(new Project
            {
                Name = "P1", ParentRef = entities.GetRootProjectGroupRef(),
                ProjectPath = new UnifiedPath { StorageType = new StorageType("LocalFile"), AbsolutePath = @"D:\elsewhere\p1" }
            });

            admin.ChangeStorage(@"StorageType=LocalFile;StoragePath=C:\other");
            Assert.Equal(@"C:\other", admin.GetStoragePath().AbsolutePath);
            // With a project present, a move from LocalFile to UNC storage is refused, while the
            // LocalFile change above was allowed.
            Assert.Contains("projects must be deleted", Assert.Throws<InvalidOperationException>(
                () => admin.ChangeStorage(@"StorageType=UNC;StoragePath=\\server\share")).Message);
            // ECM storage is refused under the current provider, and the ECM provider is refused
            // while the storage is not ECM, so neither can be switched on its own. The provider
            // stays Internal.
            Assert.Contains("does not support ECM", Assert.Throws<InvalidOperationException>(
                () => admin.ChangeStorage("StorageType=ECM;StoragePath=")).Message);
            Assert.Contains("supports only ECM", Assert.Throws<InvalidOperationException>(
                () => admin.ActivateEcmProvider(new EcmParams { EcmServerUrl = "ecm", Account = "lab" }, "analyst", null, true, null)).Message);
            Assert.Equal(AuthenticationProviderType.Internal, admin.GetCurrentAuthProviderType());

            new AdministrationService().ActivateNoSecurityProvider(true, null);
            Assert.Equal(AuthenticationProviderType.NoSecurity, admin.GetCurrentAuthProviderType());
            // Under the no-security provider, the default user ticket belongs to the
            // administrator, admin.
            Assert.Equal("admin", new SecurityService(null).ObtainDefaultUserTicket().UserDomainAndName);
        }
    }
}
