// Stands in for the ADO COM interop assembly (ADODB): the connection object that Windows' data link
// dialog hands back. Only the member callers use; the real object is made by COM from its class id,
// which only Windows has.
namespace ADODB
{
    public interface Connection
    {
        string ConnectionString { get; set; }
    }
}
