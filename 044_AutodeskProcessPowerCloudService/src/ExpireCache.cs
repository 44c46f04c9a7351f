/*
 * Wraps a CloudDocumentService so that disposing it, such as at the end of a using block, expires
 * the service's ItemsCache.
 */
using Autodesk.ProcessPower.CloudService;

internal class ExpireCache : System.IDisposable
{
	private Autodesk.ProcessPower.CloudService.CloudDocumentService m_srv;
	internal ExpireCache(Autodesk.ProcessPower.CloudService.CloudDocumentService srv)
	{
		m_srv = srv;
	}
	public void Dispose()
	{
		m_srv.ItemsCache.Expire();
	}
}
