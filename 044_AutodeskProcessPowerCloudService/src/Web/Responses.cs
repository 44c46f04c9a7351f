/*
 * Response types for dependency and check-in operations on the P360 service, each derived from
 * P360Response without overriding Dispose. The two dependency responses hold no data. The two
 * check-in responses each carry an identifier, a list of project item info and a list of sync
 * conflicts. Their constructors and setters are internal, so only this assembly can create and
 * fill them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Autodesk.ProcessPower.CloudService.Web
{
   // Response from a DELETE of a project item dependency.
   public class DeleteProjectItemDependencyResponse : P360Response
   {
      public DeleteProjectItemDependencyResponse()
      {
      }
   }

   // Response from ADD of a project item dependency.
   public class AddProjectItemDependencyResponse : P360Response
   {
      public AddProjectItemDependencyResponse()
      {
      }
   }

   public class CheckInProjectV2Response : P360Response
   {
      internal CheckInProjectV2Response()
      {
      }


      public string Id { get; internal set; }
        public List<Autodesk.ProcessPower.P360.Data.ProjectItemInfo> ProjectItemsInfo { get; internal set; }
        public List<Autodesk.ProcessPower.P360.Data.SyncConflictInfo> ConflictsInfo { get; internal set; }
    }
   /// <summary>
   /// Has the same three members as CheckInProjectV2Response but shares no base with it beyond
   /// P360Response.
   /// </summary>
   public class CheckInProjectItemsV2Response : P360Response
   {
      internal CheckInProjectItemsV2Response()
      {
      }

      public string Id { get; internal set; }
        public List<Autodesk.ProcessPower.P360.Data.ProjectItemInfo> ProjectItemsInfo { get; internal set; }
        public List<Autodesk.ProcessPower.P360.Data.SyncConflictInfo> ConflictsInfo { get; internal set; }
   }
}
