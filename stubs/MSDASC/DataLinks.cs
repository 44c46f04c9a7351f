// Stands in for the OLE DB service components COM interop assembly (MSDASC): Windows' data link dialog,
// which prompts for a new connection or edits one. Only the members callers use; the real object is made
// by COM from its class id, which only Windows has.
namespace MSDASC
{
    public interface DataLinks
    {
        /// <summary>Prompts for a new connection; null when cancelled.</summary>
        object PromptNew();

        /// <summary>Edits the given connection's settings; false when cancelled.</summary>
        bool PromptEdit(ref object connection);

        /// <summary>The window the dialog is owned by.</summary>
        int hWnd { get; set; }
    }
}
