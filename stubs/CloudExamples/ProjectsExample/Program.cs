// The README's example for 068: a hub project's top folder is found, a plant project made in it, a 12 MiB drawing
// uploaded in parts straight to storage and registered, locked, checked in as a new version, renamed, moved, copied,
// downloaded and compared, then everything deleted, all through the registered IPlantProjectsClient against the cloud
// stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autodesk.Forge.Dm.Client;
using Autodesk.Http;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client;
using Autodesk.Storage.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace ProjectsExample
{
    public static class Program
    {
        public static int Main(string[] args) => Run(args.Length > 0 ? int.Parse(args[0]) : 5052).GetAwaiter().GetResult();

        private static async Task<int> Run(int port)
        {
            using (var server = new CloudServer.CloudServer(port).Start())
            using (var http = new HttpClient { DefaultRequestHeaders = { Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "jane") } })
            {
                Console.WriteLine("cloud stand-in on " + server.BaseAddress);
                var hubId = "b." + Guid.NewGuid();
                var hostProject = "b." + Guid.NewGuid();
                server.DataManagement.AddProject(hubId, hostProject, "Refinery", "BIM360", "global");
                server.DataManagement.AddProject(hubId, "b." + Guid.NewGuid(), "Terminal", "ACC", "global");
                var projectFiles = "urn:adsk.wipprod:fs.folder:co.project-files-" + Guid.NewGuid().ToString("N");
                server.DataManagement.AddTopFolder(hostProject, projectFiles, "Project Files", false, false, "items:autodesk.bim360:File", "folders:autodesk.bim360:Folder");
                server.DataManagement.AddTopFolder(hostProject, "urn:adsk.wipprod:fs.folder:co.plans", "Plans", false, false, "items:autodesk.bim360:Document");

                Func<System.Threading.CancellationToken, Task<string>> token = ct => Task.FromResult("jane");
                var services = new ServiceCollection();
                services.Configure<StorageThreeLeggedOptions>(o => { o.RestClientOptions = new RestClientOptions { BaseAddress = server.BaseAddress }; o.DesktopTokenProvider = token; o.DesktopTokenInvalidate = () => { }; });
                services.Configure<ForgeDmThreeLeggedOptions>(o => { o.RestClientOptions = new RestClientOptions { BaseAddress = server.BaseAddress }; o.DesktopTokenProvider = token; o.DesktopTokenInvalidate = () => { }; });
                services.Configure<PlantProjectsThreeLeggedOptions>(o =>
                {
                    o.RestClientOptions = new RestClientOptions { BaseAddress = new Uri(server.BaseAddress, "plant-projects/v1/") };
                    o.DesktopTokenProvider = token;
                    o.DesktopTokenInvalidate = () => { };
                    o.EnableFolderCache = false;
                });
                services.AddPlantProjectsClientThreeLegged();
                using (var provider = services.BuildServiceProvider())
                {
                    var client = provider.GetRequiredService<IPlantProjectsClient>();
                    var page = await client.GetHubProjects(hubId, "user-1", 0, 1);
                    Console.WriteLine($"hub projects, page 0 of 1: {string.Join(", ", page.Item2.Select(p => $"{p.Name} ({p.BimProjectType})"))}, more: {page.Item1}");
                    var root = await client.GetRootFolderUrn(hubId, hostProject, "user-1");
                    Console.WriteLine($"root folder of Refinery: {(root == projectFiles ? "Project Files" : root)}");

                    var created = JObject.Parse(await client.CreateProject(new CreateProjectRequest { HostProjectId = hostProject, ProjectName = "Unit 100", ProjectRootFolderUrn = root }));
                    var plantId = (string)created["PlantProjectId"];
                    Console.WriteLine($"created plant project Unit 100: {plantId.Substring(0, 14)}...");
                    var folders = await client.AddNewFolders(new AddNewFoldersRequest
                    {
                        PlantProjectId = plantId, HostProjectId = hostProject,
                        Folders = { new ProjectFolder { FolderName = "PID DWG", ParentFolderUrn = (string)created["project-folder-urn"] }, new ProjectFolder { FolderName = "Archive", ParentFolderUrn = (string)created["project-folder-urn"] } },
                    });
                    var drawings = folders.Folders[0].FolderUrn;
                    var archive = folders.Folders[1].FolderUrn;
                    Console.WriteLine($"added folders: {string.Join(", ", folders.Folders.Select(f => f.FolderName))}");

                    var file = Path.Combine(Path.GetTempPath(), "PID-001.dwg");
                    var bytes = new byte[12 * 1024 * 1024];
                    new Random(1).NextBytes(bytes);
                    File.WriteAllBytes(file, bytes);
                    var bucket = "plant-example-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    var uploaded = await client.UploadFile(new PlantUploadFileRequest { BucketKey = bucket, ObjectKey = "pid-001", FileName = file, Scopes = "data:write" },
                        name => Console.WriteLine($"upload progress: {name} complete"));
                    Console.WriteLine($"uploaded {bytes.Length} bytes in parts: {uploaded}, stored: {server.Storage[bucket, "pid-001"].SequenceEqual(bytes)}");

                    var jobId = await client.AddNewFiles(new AddNewFilesRequest
                    {
                        PlantProjectId = plantId, HostProjectId = hostProject,
                        Files = { new ProjectFile { FileName = "PID-001.dwg", FileSize = bytes.Length, ParentFolderUrn = drawings, FileStorageObject = $"urn:adsk.objects:os.object:{bucket}/pid-001" } },
                    });
                    var job = JObject.Parse(await http.GetStringAsync(new Uri(server.BaseAddress, "plant-notification/v1/job/" + jobId)));
                    var finished = job["notification-jobs"][0];
                    var fileUrn = (string)JObject.Parse((string)finished["notification-data"])["files"][0]["file-urn"];
                    Console.WriteLine($"registered PID-001.dwg: job {finished["notification-status"]}, file {fileUrn.Substring(0, 28)}...");

                    var locked = await client.LockFile(plantId, hostProject, fileUrn);
                    Console.WriteLine($"locked by {locked.File.CheckOutUser}");
                    await client.CheckInProjectItems(new CheckInProjectItemsRequest
                    {
                        PlantProjectId = plantId, HostProjectId = hostProject, HonorCheckedOutStatus = true,
                        Files = { new ProjectFile { FileUrn = fileUrn, FileSize = bytes.Length, BumpVersion = true, VersionComment = "issued for review" } },
                    });
                    var checkedIn = await client.GetFile(plantId, hostProject, fileUrn);
                    Console.WriteLine($"checked in: version {checkedIn.VersionUrn.Split('=').Last()}, \"{checkedIn.VersionComment}\", locked by {checkedIn.CheckOutUser ?? "nobody"}");
                    await client.RenameFile(new RenameFileRequest { PlantProjectId = plantId, HostProjectId = hostProject, FileUrn = fileUrn, NewName = "PID-001-A.dwg", NewTitle = "PID-001-A" });
                    var moved = await client.MoveFile(new MoveFileRequest { PlantProjectId = plantId, HostProjectId = hostProject, FileUrn = fileUrn, TargetFolderUrn = archive });
                    Console.WriteLine($"renamed and moved: {moved.File.FileName} in {(moved.File.ParentFolderUrn == archive ? "Archive" : moved.File.ParentFolderUrn)}");

                    await client.CopyFile(new CopyFileRequest { BucketKey = bucket, SourceObjectKey = "pid-001", TargetObjectKey = "pid-001-copy" });
                    var copy = Path.Combine(Path.GetTempPath(), "PID-001-copy.dwg");
                    await client.DownloadFile(new DownloadFileRequest { BucketKey = bucket, ObjectKey = $"urn:adsk.objects:os.object:{bucket}/pid-001-copy", FileName = copy });
                    Console.WriteLine($"copied and downloaded: {new FileInfo(copy).Length} bytes, same as the file: {File.ReadAllBytes(copy).SequenceEqual(bytes)}");

                    var tree = await client.GetFolderContent(plantId, hostProject, (string)created["project-folder-urn"]);
                    Console.WriteLine("project tree: " + string.Join("; ", tree.Folders.Select(f => f.Folder.FolderName + ": [" + string.Join(", ", f.Files.Select(x => x.FileName)) + "]")));
                    var removed = await client.DeleteFileReferences(new DeleteFileReferencesRequest { PlantProjectId = plantId, HostProjectId = hostProject, FileUrns = { fileUrn } });
                    await client.DeleteFolders(new DeleteFoldersRequest { PlantProjectId = plantId, HostProjectId = hostProject, FolderUrns = { drawings, archive } });
                    var deleted = await client.DeleteProject(new DeleteProjectRequest { PlantProjectId = plantId, HostProjectId = hostProject, ProjectRootFolderUrn = root });
                    Console.WriteLine($"deleted {removed.Files.Count} file reference(s), the folders and project {deleted.PlantProjectId.Substring(0, 14)}...");
                    File.Delete(file);
                    File.Delete(copy);
                }
            }

            return 0;
        }
    }
}
