// The README's example for 016: a project is uploaded, a drawing file stored and checked in, checked out, given a
// dependency, a tag and an auto-number, read back through the OData side, audited and deleted, all through the
// registered IPlantP360Client against the cloud stand-in on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.P360.Client;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace P360Example
{
    public static class Program
    {
        public static int Main(string[] args) => Run(args.Length > 0 ? int.Parse(args[0]) : 5051).GetAwaiter().GetResult();

        private static async Task<int> Run(int port)
        {
            using (var server = new CloudServer.CloudServer(port).Start())
            {
                Console.WriteLine("cloud stand-in on " + server.BaseAddress);
                var services = new ServiceCollection();
                services.Configure<PlantP360ThreeLeggedOptions>(options =>
                {
                    options.ProjectThreeLeggedOptions = new PlantP360ProjectThreeLeggedOptions
                    {
                        RestClientOptions = new RestClientOptions { BaseAddress = new Uri(server.BaseAddress, "p360/api/") },
                        DesktopTokenProvider = ct => Task.FromResult("jane"),
                        DesktopTokenInvalidate = () => { },
                    };
                    options.ODataThreeLeggedOptions = new PlantP360ODataThreeLeggedOptions
                    {
                        RestClientOptions = new RestClientOptions { BaseAddress = new Uri(server.BaseAddress, "p360data/") },
                        DesktopTokenProvider = ct => Task.FromResult("jane"),
                        DesktopTokenInvalidate = () => { },
                    };
                });
                services.AddPlantP360ClientThreeLegged();
                using (var provider = services.BuildServiceProvider())
                using (var http = new HttpClient { DefaultRequestHeaders = { Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "jane") } })
                {
                    var client = provider.GetRequiredService<IPlantP360Client>();
                    var hostProject = "b." + Guid.NewGuid();
                    var job = await client.UploadProject(new CreateProjectMetadataV2
                    {
                        ProjectInfo = new ProjectInfo
                        {
                            Name = "Refinery", ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.refinery",
                            A360_Link = new ProjectLink { Link = hostProject },
                        },
                        Items = { new ProjectItemDbEntry { PartName = "PnId", Name = "ProcessPower.dcf", PnPType = "DATABASE" } },
                    });
                    var projectId = (string)JObject.Parse(job.Data)["ProjectId"];
                    Console.WriteLine($"uploaded project Refinery: job {job.Status}, id {projectId}");
                    var found = (await client.GetProjects(true, $"?$filter=A360_Link/Link eq '{hostProject}'")).ToList();
                    Console.WriteLine($"projects linked to {hostProject.Substring(0, 10)}...: {string.Join(", ", found.Select(p => p.Name))}");

                    var file = Path.Combine(Path.GetTempPath(), "PID-001.dwg");
                    File.WriteAllText(file, "P&ID drawing PID-001: pump P-101 feeds tank T-200");
                    var upload = JObject.Parse(await client.CreateUploadUrl(1));
                    var put = await http.PutAsync((string)upload["urls"][0], new ByteArrayContent(File.ReadAllBytes(file)));
                    var eTag = put.Headers.ETag.Tag.Trim('"');
                    var objectUrl = new Uri(server.BaseAddress, $"oss/v2/buckets/{upload["bucketKey"]}/objects/{upload["objectKey"]}/signeds3upload");
                    var complete = JsonConvert.SerializeObject(new { uploadKey = upload["uploadKey"], size = new FileInfo(file).Length, eTags = new[] { eTag } });
                    (await http.PostAsync(objectUrl, new StringContent(complete, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
                    var storageUrn = $"urn:adsk.objects:os.object:{upload["bucketKey"]}/{upload["objectKey"]}";
                    Console.WriteLine($"stored {Path.GetFileName(file)} ({new FileInfo(file).Length} bytes) as {storageUrn.Substring(0, 40)}...");

                    var checkIn = await client.CheckInProject(new SyncMetadataV2
                    {
                        ProjectId = projectId, ClientId = "workstation-1",
                        Items = { new SyncItemInfoV2 { FullName = "PID-001.dwg", ItemType = "FILE", StorageUrn = storageUrn, ModifiedAt = DateTime.UtcNow, Comments = "first issue" } },
                    });
                    var item = checkIn.Result.ItemsInfo.Single();
                    Console.WriteLine($"checked in {item.Name}: cloud id {item.Id}, sequence {item.Sequence}, {item.Length} bytes, by {item.CheckedInBy}");
                    var checkOut = await client.CheckOutProjectItemsV2(projectId, new SyncMetadataV2
                    {
                        ProjectId = projectId, ProjectPartType = "PnId", ClientId = "workstation-1",
                        Items = { new SyncItemInfoV2 { CloudId = item.Id, FullName = "PID-001.dwg", KeepCheckedOut = true } },
                    });
                    Console.WriteLine($"checked out {checkOut.Items.Single().Name} by {checkOut.Items.Single().CheckedOutBy} on {checkOut.Items.Single().CheckedOutClient}");

                    var specId = Guid.NewGuid().ToString();
                    await client.AddItemDependency(item.Id, new List<ProjectItemDependencyInfo> { new ProjectItemDependencyInfo { DependsOn = specId, DependencyType = "XREF" } });
                    var dependencies = await client.SelectDependency(item.Id);
                    Console.WriteLine($"dependencies of {item.Name}: {string.Join(", ", dependencies.Select(d => d.DependencyType + " on " + d.DependsOn.Substring(0, 8)))}");
                    var reserved = await client.ReserveTag(projectId, "PnId", "P-101");
                    var again = await client.ReserveTag(projectId, "PnId", "P-101");
                    Console.WriteLine($"reserve P-101: {reserved.IsUnique}, again: {again.IsUnique}");
                    var next = await client.GetAutogenNextValue(projectId, "PnId", "LineNumber", Guid.NewGuid().ToString(), 100);
                    Console.WriteLine($"next line number after 100: {next.Value} (increment {next.Increment})");

                    var documents = (await client.GetDocuments(projectId, true)).ToList();
                    Console.WriteLine($"OData documents: {string.Join(", ", documents.Select(d => $"{d.Name} seq {d.Sequence}, revisions {d.Revisions.Count}, locked by {d.Lock?.User?.Name}"))}");
                    var dataSets = (await client.GetDataSets(projectId)).ToList();
                    Console.WriteLine($"OData data sets: {string.Join(", ", dataSets.Select(d => d.Id))}");
                    var downloadUrl = await client.RecreateDownloadStorageId((string)upload["bucketKey"], (string)upload["objectKey"]);
                    var downloaded = await http.GetByteArrayAsync(downloadUrl);
                    Console.WriteLine($"downloaded {downloaded.Length} bytes, same as the file: {downloaded.SequenceEqual(File.ReadAllBytes(file))}");
                    var audit = await client.AuditProject(projectId, false, false);
                    Console.WriteLine($"audit: job {audit.Status}, problems {audit.Data}");
                    var data = await client.GetProjectData(projectId);
                    Console.WriteLine($"project data: {data.Project.Name}, {data.DataSets.Count} data set(s), {data.Items.Count} item(s)");
                    var deleted = await client.DeleteProject(projectId);
                    Console.WriteLine($"deleted {deleted.Name}; projects left: {(await client.GetProjects(true)).Count()}");
                    File.Delete(file);
                }
            }

            return 0;
        }
    }
}
