// Stands in for the browser's HTML document COM interop (mshtml): the members 044's LoginDialog calls.
namespace mshtml
{
  public interface IHTMLElement
  {
    void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    void click();
  }

  public interface IHTMLElementCollection
  {
    object item(object name = null, object index = null);
  }

  public interface HTMLDocument
  {
    IHTMLElement getElementById(string v);
    IHTMLElementCollection getElementsByTagName(string v);
  }
}
