/*
 * Defines one routed UI command for checking catalog updates, bound to Ctrl+K. The static
 * constructor builds it once, taking its display text from
 * HelperUtils.GetUpdateCheckCommandName(), and a read-only static property exposes it.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class Commands
    {
        private static RoutedUICommand checkForCatalogUpdateCmd;

        static Commands()
        {
            InputGestureCollection collection = new InputGestureCollection();
            KeyGesture gesture = new KeyGesture(Key.K, ModifierKeys.Control, "Ctrl+K");
            collection.Add(gesture);
            // The display text comes from the helper, while the fixed "checkForCatalogUpdate"
            // string is the command's name and Commands is its owner type.
            checkForCatalogUpdateCmd = new RoutedUICommand(HelperUtils.GetUpdateCheckCommandName(),
                                                            "checkForCatalogUpdate",
                                                            typeof(Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Commands),
                                                            collection);

        }

        public static RoutedUICommand CheckForCatalogUpdateCmd
        {
            get { return checkForCatalogUpdateCmd; }
        }
    }
}
