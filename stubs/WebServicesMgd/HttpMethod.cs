// Stands in for the host's web services manager's request methods (Autodesk.WebServicesMgd.HttpMethod), with which
// a request is signed.
namespace Autodesk.WebServicesMgd
{
  public enum HttpMethod
  {
    Get,
    Post,
    Put,
    Delete
  }
}
