/*
 * Exercises the storage repository factory: it finds storage types by their attribute, looks up
 * path helpers, and opens ECM and AFS repositories. The ECM tests run inside InEcmStub, which
 * points the EcmStubDataFolder environment variable at a fresh temporary folder holding one user,
 * then restores the variable and deletes the folder. The AFS test sets the Win32 sign-in account
 * variables around a temporary folder and clears both in its finally block. The Collection
 * attribute keeps these tests from running in parallel with others in the EcmStub collection,
 * since they change process-wide environment variables.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.CyvaVik.SharedServices;
using Agilent.CyvaVik.Storage;
using Xunit;

namespace Agilent.CyvaVik.Tests
{
    /// <summary>
    /// The repository factory and the repositories it opens, as far as they run off Windows:
    /// ECM on the ECM stand-in, AFS on the Win32 sign-in stand-in.
    /// </summary>
    [Collection("EcmStub")]
    public class StorageRepositoryTests
    {
        /// <summary>
        /// Shared ECM storage type for building UnifiedPath values and checking paths; its id
        /// matches the factory's "ECM" storage.
        /// </summary>
        private static readonly StorageType Ecm = new StorageType("ECM");

        [Fact]
        public void FactoryFindsEachStorageByItsAttribute()
        {
            StorageDescription[] storages = RepositoryFactory.GetAllAvailableStorages();

            // The ids are sorted first, so the check does not depend on discovery order; exactly
            // these four storages must be found.
            Assert.Equal(new[] { "Afs", "ECM", "LocalFile", "UNC" }, storages.Select(s => s.Type.Id).OrderBy(id => id));
            foreach (StorageDescription storage in storages)
            {
                // The description's Type.Id must equal the Id on the repository type's
                // PluggableStorageAttribute, so the id comes from the attribute.
                var attribute = (PluggableStorageAttribute)Attribute.GetCustomAttribute(storage.RepositoryType, typeof(PluggableStorageAttribute));
                Assert.Equal(storage.Type.Id, attribute.Id);
                IPathHelper pathHelper = RepositoryFactory.GetPathHelper(storage.Type);
                // The path helper for a storage type is an instance of that storage's repository
                // class.
                Assert.IsType(storage.RepositoryType, pathHelper);
                // Each helper refuses a path tagged with a storage type other than its own.
                Assert.Throws<InvalidPathException>(() => pathHelper.Split(new UnifiedPath(new StorageType("other"), "x")));
            }
            Assert.Equal("Network share", storages.Single(s => s.Type.Id == "UNC").DisplayName);
            Assert.True(RepositoryFactory.GetPathHelper(Ecm).IsPathValid(new UnifiedPath(Ecm, @"\Site\Lab")));

            // GetRepository picks the implementation from StorageTypeId alone; LocalFile is opened
            // here without auth parameters.
            var local = new StorageParams { StorageTypeId = "LocalFile" };
            Assert.IsType<Storage.LocalFs.LocalFsRepository>(RepositoryFactory.GetRepository(local, null));
            // An unknown id and a StorageParams without any StorageTypeId both end in
            // WrongStorageTypeException.
            Assert.Throws<WrongStorageTypeException>(() => RepositoryFactory.GetPathHelper(new StorageType("Tape")));
            Assert.Throws<WrongStorageTypeException>(() => RepositoryFactory.GetRepository(new StorageParams(), null));
        }

        [Fact]
        public void EcmRepositoryBrowsesCreatesAndDeletesThroughTheFactory()
        {
            InEcmStub(storageParams =>
            {
                var auth = new AuthParams { Login = "analyst", Password = "pw" };
                // The repository is disposed when the block ends, after every check, including the
                // second repository's use of its tickets.
                using (var repository = RepositoryFactory.GetRepository(storageParams, auth) as IDisposable)
                {
                    var ecm = (IRepository)repository;
                    var site = new UnifiedPath(Ecm, @"\Site");

                    // Append joins the three segments under \Site, giving the path checked below.
                    FolderInfo run = ecm.CreateFolder(ecm.Append(site, "Lab", "Project", "Run"));
                    var file = ecm.CreateEmptyFile(run.Path, "result.txt");

                    Assert.Equal(@"\Site\Lab\Project\Run", run.Path.AbsolutePath);
                    Assert.Equal(new[] { "Site" }, ecm.GetFolders(ecm.GetRootFolder().Path).Select(f => f.Name));
                    Assert.Equal(new[] { "result.txt" }, ecm.GetFiles(run.Path).Select(f => f.Name));
                    Assert.Equal(file.Path.AbsolutePath, ecm.GetFileInfo(file.Path).Path.AbsolutePath);
                    Assert.True(ecm.IsFile(file.Path));
                    // Creating an existing file again throws, and so does creating a file directly
                    // under \Site.
                    Assert.Throws<ExternalStorageException>(() => ecm.CreateEmptyFile(run.Path, "result.txt"));
                    Assert.Throws<ExternalStorageException>(() => ecm.CreateEmptyFile(site, "misplaced.txt"));

                    // another process reaches the same storage with the repository's tickets
                    TicketContainer tickets = ((IStorageTicketFactory)ecm).GetTicketsForExternalUse();
                    // The tickets go through their string form, so a repository opened with only
                    // that string and no login must see the folder the first one made.
                    var other = RepositoryFactory.GetRepository(storageParams, new AuthParams { Tickets = new TicketContainer(tickets.ToString()) });
                    Assert.True(other.IsFolder(run.Path));

                    // A non-recursive delete of a folder that still has content throws instead of
                    // returning false; the deletes below return true when something was removed
                    // and false once the path is gone.
                    Assert.Throws<ExternalStorageException>(() => ecm.DeleteFolder(site, false));
                    Assert.True(ecm.DeleteFile(file.Path));
                    Assert.False(ecm.DeleteFile(file.Path));
                    Assert.True(ecm.DeleteFolder(site, true));
                    Assert.False(ecm.DoesPathExist(site));
                    Assert.False(ecm.DeleteFolder(site, true));
                }
            });
        }

        [Fact]
        public void FactoryPassesOnTheEcmRefusal()
        {
            // With a wrong password, the ECM refusal reaches the caller as an
            // AuthenticationException itself, not wrapped as in the AFS test.
            InEcmStub(storageParams =>
                Assert.Throws<AuthenticationException>(() =>
                    RepositoryFactory.GetRepository(storageParams, new AuthParams { Login = "analyst", Password = "wrong" })));
        }

        [Fact]
        public void AfsSignsInWithItsAccountListsFilesAndRefusesAnInvalidFolderName()
        {
            // A unique temporary folder acts as the AFS share, so runs cannot collide.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // A Windows network path, as AFS takes: Mono with MONO_IOMAP=all opens \\tmp\x as /tmp/x.
            var root = new UnifiedPath(new StorageType("Afs"), @"\" + folder.Replace('/', '\\'));
            System.IO.File.WriteAllText(Path.Combine(folder, "data.txt"), "1");
            // The sign-in account and password set here match the Domain, UserName and Password
            // given in the storage parameters below.
            Environment.SetEnvironmentVariable("Win32SignInAccount", @"LAB\afs");
            Environment.SetEnvironmentVariable("Win32SignInPassword", "secret");
            try
            {
                var storageParams = new StorageParams { StorageTypeId = "Afs", StoragePath = root.AbsolutePath };
                storageParams["Domain"] = "lab";
                storageParams["UserName"] = "afs";
                storageParams["Password"] = "secret";
                // AFS takes its credentials from storageParams, so no AuthParams are passed.
                IRepository afs = RepositoryFactory.GetRepository(storageParams, null);

                // The root path is reported in the native form of the folder, not the backslashed
                // form used to open it.
                Assert.Equal(folder, afs.GetRootFolder().Path.AbsolutePath);
                Assert.Equal(new[] { "data.txt" }, afs.GetFiles(root).Select(f => f.Name));
                afs.CreateFolder(root, "New1");
                // A name containing '|' is refused, and the folder listing afterwards holds only
                // New1.
                Assert.Throws<ExternalStorageException>(() => afs.CreateFolder(root, "Bad|Name"));
                Assert.Equal(new[] { "New1" }, afs.GetFolders(root).Select(f => f.Name));

                // The password no longer matches the one set for the sign-in account, so signing
                // in must fail.
                storageParams["Password"] = "guess";
                // The AFS refusal arrives wrapped in ExternalStorageException, with the
                // AuthenticationException as its inner exception and the error code 1326 in the
                // message.
                var refused = Assert.Throws<ExternalStorageException>(() => RepositoryFactory.GetRepository(storageParams, null).GetRootFolder());
                Assert.IsType<AuthenticationException>(refused.InnerException);
                Assert.Contains("1326", refused.Message);
            }
            finally
            {
                // Setting the variables to null removes them, so later tests do not sign in with
                // this account.
                Environment.SetEnvironmentVariable("Win32SignInAccount", null);
                Environment.SetEnvironmentVariable("Win32SignInPassword", null);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Runs with the ECM stand-in's data in a new folder that holds one user.</summary>
        private static void InEcmStub(Action<StorageParams> test)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The earlier value is kept so the finally block can restore it rather than just
            // clearing it.
            string previous = Environment.GetEnvironmentVariable("EcmStubDataFolder");
            Environment.SetEnvironmentVariable("EcmStubDataFolder", folder);
            try
            {
                // This writes the user into the folder named by EcmStubDataFolder, so the variable
                // must be set before the call.
                StandInData.WriteEcmUsers(("analyst", "pw", null));
                var storageParams = new StorageParams { StorageTypeId = "ECM" };
                storageParams["ServerName"] = "ecm-stand-in";
                storageParams["AccountName"] = "lab";
                test(storageParams);
            }
            finally
            {
                Environment.SetEnvironmentVariable("EcmStubDataFolder", previous);
                // The folder may not exist if nothing was ever written to it, hence the check
                // before deleting.
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
