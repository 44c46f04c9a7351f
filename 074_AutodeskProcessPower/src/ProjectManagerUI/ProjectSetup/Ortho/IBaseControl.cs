using Autodesk.ProcessPower.PnPProjectManager.Model;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
    /// <summary>
    /// Save fills the model from the UI tokens. OnOK is declared separately, so implementers decide
    /// whether OnOK calls Save.
    /// </summary>
    public interface IBaseControl
    {
        /// <summary>
        /// Populates a model from their respective UI Tokens.
        /// </summary>
        void Save();
        void OnOK();
    }

}
