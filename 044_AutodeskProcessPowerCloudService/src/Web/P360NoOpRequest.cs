/*
 * A request type that makes no network call of its own and exists so that URIs can be built from a
 * static context using the URI logic inherited from P360Request.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
   // Represents a NO-OP request to/from the P360. 
   public class P360NoOpRequest : P360Request
   {
      #region Construction / Destruction

      private P360NoOpRequest()
      {
         
      }

      #endregion // Construction / Destruction

      #region Public Methods

      public override async Task<P360Response> GetResponseAsync(string region, System.Threading.CancellationToken ct = default)
      {
         // Yielding first means the NotSupportedException reaches the caller through the returned
         // task rather than being thrown synchronously from the call.
         await Task.Yield();
         throw new NotSupportedException();
      }

      public static string MakeRequestUri2(
         string api,
         Dictionary<string, object> pars = null)
      {
         // A throwaway instance is needed only because MakeRequestUri is an instance method; it
         // reads the shared static root cache, so the result matches any other request's URIs.
         P360NoOpRequest r = new P360NoOpRequest();
         return r.MakeRequestUri(api, pars);
      }
      #endregion // Public Methods
   }
}
