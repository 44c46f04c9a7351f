/*
 * Delegate signature for handlers receiving a sender and PCFIN_EventArgs.
 */
namespace PCFIn
{
    public delegate void PCFIN_EventHandler(object sender, PCFIN_EventArgs e);
}
