/*
 * Exercises the vault document server on a project built by VaultSetup: signing in, sharing the
 * project under $/Projects, adding drawings, and checking them out and in. Drawings are then read
 * back through a second server that downloads its own copy into the Copy folder. Most tests follow
 * the same order: make the plant, sign in, enable the project, set the server as the plant's
 * document service, then add drawings with AddProjectItem. The second server signs in with the
 * shared project's folder in its url, which is how it reaches the same shared project.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace VaultService.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own VaultSetup with a fresh
    /// temporary folder and sign-in variable, and Dispose removes them afterwards.
    /// </summary>
    public class VaultJobTests : IDisposable
    {
        private readonly VaultSetup m_setup = new VaultSetup();

        public void Dispose()
        {
            m_setup.Dispose();
        }

        // The vault's sign-in dialog with a wrong password kept, or none: no connection, and the server refuses the sign-in.
        [Theory]
        [InlineData("Server=localhost;Vault=Vault;UserId=designer;Password=wrong")]
        [InlineData(null)]
        public void SignInWithAWrongPasswordOrNoneIsRefused(string kept)
        {
            // Overwrites the sign-in the setup stored, and null removes the variable; the next
            // test's setup writes the good value again.
            Environment.SetEnvironmentVariable("PLANT_VAULT_SIGNIN", kept);

            DocumentServiceException refused = Assert.Throws<DocumentServiceException>(() => m_setup.SignIn());

            Assert.Equal(ErrorCode.eInvalidUser, refused.Error);
        }

        [Fact]
        public void ProjectIsSharedToTheVault()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            // The returned folder holds the shared project's items, which are listed below by
            // name.
            DocFolder folder = server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);

            Assert.NotNull(folder);
            string[] names = server.GetDocItems(folder).Select(i => i.Name).OrderBy(n => n).ToArray();
            Assert.Contains(PlantProject.ProjectFileName, names);
            // The description is the one MakePlant gives the project.
            Assert.Equal("vault plant", server.GetDocProject(plant).Description);
            // The vault keeps no project-wide tags: a part of the shared project finds every tag free there.
            plant.DocumentService = server;
            Assert.True(plant.ProjectPart("Piping").DataLinksManager.IsServerTagUnique("L-1"));
        }

        [Fact]
        public void DrawingIsCheckedOutChangedCheckedInAndReadBackFromAnotherCopy()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing dwg = m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            PnPSyncConflicts conflicts;
            // Adds the drawing to the vault; conflicts is an out value these tests do not inspect.
            server.AddProjectItem(dwg, "added", false, null, null, out conflicts);

            server.CheckOut(dwg, "edit", true, null, out conflicts);
            Assert.True(server.CheckedOutByMe(dwg));
            // The edit is made only after the check-out, and the appended line with handle 2C is
            // the marker read back from the copy.
            File.AppendAllText(dwg.AbsoluteFileName, "Line handle=2C start=0,0,0 end=5,0,0\n");
            server.CheckIn(dwg, "line added", false, null, null, out conflicts);

            Assert.False(server.CheckedOutByMe(dwg));
            // A second server whose url points at the shared project folder acts as another user's
            // copy.
            var other = m_setup.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            PlantProject copy = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_setup.Folder, "Copy"));
            Project copyPart = copy.ProjectPart("Piping");
            // Fetches the head revision of the Piping part's drawings into the copy, including the
            // checked-in edit.
            other.DownloadHeadRevision(copyPart, false, true, null, out conflicts);
            PnPProjectDrawing copyDwg = copyPart.GetPnPDrawingFiles().Single();
            // Proves that the drawing read is the copy's file under Copy, not the original one.
            Assert.StartsWith(Path.Combine(m_setup.Folder, "Copy"), copyDwg.AbsoluteFileName);
            Assert.Contains("handle=2C", File.ReadAllText(copyDwg.AbsoluteFileName));
        }

        [Fact]
        public void DrawingAddedFromOneCopyComesToTheOtherThroughTheConflictResolver()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPSyncConflicts conflicts;
            server.AddProjectItem(m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1"), "added", false, null, null, out conflicts);
            var other = m_setup.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            // The copy is made while the vault holds only Pipe1.dwg.
            PlantProject copy = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_setup.Folder, "Copy"));

            // Pipe2.dwg and its pipe row L-2 reach the vault only after the copy exists, so the
            // copy can get them only from the head revision.
            server.AddProjectItem(m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe2.dwg"), "L-2"), "second", false, null, null, out conflicts);
            Project copyPart = copy.ProjectPart("Piping");
            other.DownloadHeadRevision(copyPart, false, true, null, out conflicts);

            PnPProjectDrawing pipe2 = copyPart.GetPnPDrawingFiles().Single(d => d.Name == "Pipe2.dwg");
            Assert.True(File.Exists(pipe2.AbsoluteFileName));
            // Besides the file, the copy's cache database must now hold both pipe rows; the tags
            // are sorted so that row order does not matter.
            Assert.Equal(new[] { "L-1", "L-2" }, copyPart.CacheDatabase.Tables["Pipe"].Select().Select(r => (string)r["Tag"]).OrderBy(t => t).ToArray());
        }

        // A shared project opened again (a later session) gets its vault server back from its Project.xml, not signed
        // in; signed in through the vault's own sign-in, its drawing is under document control there.
        [Fact]
        public void ASharedProjectOpenedAgainGetsItsVaultBack()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPSyncConflicts conflicts;
            server.AddProjectItem(m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1"), "added", false, null, null, out conflicts);
            // Closing ends this session, and LoadProject below reads the project back from its
            // Project.xml as a later session would.
            plant.Close();

            PlantProject reopened = PlantProject.LoadProject(m_setup.ProjectXml, true);

            DocumentServer restored = Assert.IsType<Autodesk.ProcessPower.VaultService.VaultDocumentServer>(reopened.DocumentService);
            // The restored server comes back signed out, so it has to sign in before the vault is
            // asked anything.
            Assert.False(restored.SignedIn);
            // Signs in through the server's own LogIn, the same sign-in dialog that the setup's
            // SignIn uses.
            restored.SignIn(restored.LogIn(), "MasterDbConnect=false");
            Assert.True(restored.IsUnderDocumentControl(reopened.ProjectPart("Piping").GetPnPDrawingFiles().Single()));
        }

        [Fact]
        public void CheckingInADrawingNotCheckedOutIsRefusedAndLeavesTheVaultAsItWas()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing dwg = m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            PnPSyncConflicts conflicts;
            server.AddProjectItem(dwg, "added", false, null, null, out conflicts);
            // The number of versions before the refused check-in, compared after it.
            int versions = server.SelectDocumentVersions(dwg).Length;

            DocumentServiceException refused = Assert.Throws<DocumentServiceException>(() => server.CheckIn(dwg, "not checked out", false, null, null, out conflicts));

            Assert.Equal(ErrorCode.ObjectNotCheckedIn, refused.Error);
            // A refused check-in must add no version.
            Assert.Equal(versions, server.SelectDocumentVersions(dwg).Length);
        }

        [Fact]
        public void ADrawingCheckedOutInOneCopyIsNotCheckedOutToTheOther()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing dwg = m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            PnPSyncConflicts conflicts;
            server.AddProjectItem(dwg, "added", false, null, null, out conflicts);
            var other = m_setup.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            // The copy is downloaded before the first server checks the drawing out.
            PlantProject copy = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_setup.Folder, "Copy"));
            server.CheckOut(dwg, "edit", true, null, out conflicts);

            PnPProjectDrawing copyDwg = copy.ProjectPart("Piping").GetPnPDrawingFiles().Single();
            // Both servers address the same vault drawing, so the second check-out is refused
            // while the first holds it.
            DocumentServiceException refused = Assert.Throws<DocumentServiceException>(() => other.CheckOut(copyDwg, "edit too", true, null, out conflicts));
            Assert.Equal(ErrorCode.ObjectCheckedOut, refused.Error);

            Assert.True(server.CheckedOutByMe(dwg));
            // The refusal changes nothing: the first server keeps the check-out and the second has
            // none.
            Assert.False(other.CheckedOutByMe(copyDwg));
        }

        [Fact]
        public void CheckInTakesTheDrawingsRowsAsTheyNowStandToTheMaster()
        {
            PlantProject plant = m_setup.MakePlant();
            var server = m_setup.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing dwg = m_setup.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            PnPSyncConflicts conflicts;
            server.AddProjectItem(dwg, "added", false, null, null, out conflicts);
            server.CheckOut(dwg, "edit", true, null, out conflicts);
            PnPDatabase local = dwg.OwnerProject.CacheDatabase;
            // AddDrawing made exactly one link, from handle 2B to the L-1 row, so Single finds it.
            PnPRow link = local.Tables["PnPDataLinks"].Select().Single();
            local.GetRow((int)link["RowId"]).Delete();   // the pipe L-1 was erased in the drawing and L-9 drawn
            PnPRow pipe = local.Tables["Pipe"].NewRow();
            pipe["Tag"] = "L-9";
            local.Tables["Pipe"].Rows.Add(pipe);
            // Repointing the existing link keeps handle 2B tied to the new row.
            link["RowId"] = pipe.RowId;
            // Commits the deleted row and the new row before the check-in.
            local.AcceptChanges();

            server.CheckIn(dwg, "pipe replaced", false, null, null, out conflicts);

            // Reads the master database directly from the Server folder, where MoveToServer put
            // the Piping part's database; only L-9 may be left.
            using (PnPDatabase master = PnPDatabase.Open(Path.Combine(m_setup.Folder, "Server", "Piping.dcf")))
                Assert.Equal(new[] { "L-9" }, master.Tables["Pipe"].Select().Select(r => (string)r["Tag"]).ToArray());
            // The check-in merged the rows into the drawing, and the vault gets that drawing.
            var other = m_setup.SignIn("ProjectFolder=$/Projects/Plant1;MasterDbConnect=false");
            Project copyPart = other.DownloadProject(other.GetDocProject(plant), Path.Combine(m_setup.Folder, "Copy")).ProjectPart("Piping");
            other.DownloadHeadRevision(copyPart, false, true, null, out conflicts);
            // The two files are compared as whole text, so any difference between the checked-in
            // drawing and the downloaded one fails the test.
            Assert.Equal(File.ReadAllText(dwg.AbsoluteFileName), File.ReadAllText(copyPart.GetPnPDrawingFiles().Single().AbsoluteFileName));
        }
    }
}
