using System.Net.Http;
using System.Web;
using Autodesk.WebServicesMgd;
using System.IO;

namespace Autodesk.ProcessPower.CloudService.Web
{
    // GetProjectRequest returns a project in a ZIP file. This allows
    // the project format to change.
    // NOTE: the response is written to a temp file. It is assumed that the client
    // of this request will open the file and delete it before disposing of the response.
    public class GetProjectResponse : P360Response
    {
        /// <summary>
        /// Path of the downloaded archive; may be null, in which case Dispose does nothing and Open
        /// throws.
        /// </summary>
        private string m_fname;

        internal GetProjectResponse(string fname)
        {
            m_fname = fname;
        }

        // Delete the temp file when response is disposed
        public override void Dispose()
        {
            try
            {
                // Checking existence first lets Dispose run twice, or after the caller already
                // deleted the file, without error.
                if (m_fname != null && File.Exists(m_fname))
                {
                    File.Delete(m_fname);
                }
            }
            catch
            {
                // If the file delete fails, there's no need to abort the operation. Just keep going.
            }
        }

        // Return the project zip file
        public Stream Open()
        {
            // Each call opens a new read-only stream; the caller must close it before disposal or
            // the delete fails silently.
            return new FileStream(m_fname, FileMode.Open, FileAccess.Read);
        }
    }
}
