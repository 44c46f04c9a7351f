/*
 * Opens the help topic keyed "catalogbuilder" through HelpHookup.InvokeHelp.
 */
namespace CatalogBuilderUI
{
    public class HelpCmd : CatalogBuilderCommand
    {
        #region ICommand Members

        public override void Execute(object parameter)
        {
            HelpHookup.InvokeHelp("catalogbuilder");
        }

        #endregion
    }
}
