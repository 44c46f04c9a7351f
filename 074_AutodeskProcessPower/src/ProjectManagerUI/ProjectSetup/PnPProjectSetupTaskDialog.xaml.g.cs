#pragma warning disable CS1591, CS1573, CS0419, CS0169, CS0649, CS8669
#pragma warning disable SYSLIB0011, SYSLIB0037, SYSLIB0044

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup {


    /// <summary>
    /// PnPProjectSetupTaskDialog
    /// </summary>
    public partial class PnPProjectSetupTaskDialog : global::System.Windows.ResourceDictionary, global::System.Windows.Markup.IComponentConnector {
        private bool _contentLoaded;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/PnP3dProjectManagerUI;component/projectsetup/pnpprojectsetuptaskdialog.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\PnPProjectSetupTaskDialog.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591, CS1573, CS0419, CS0169, CS0649, CS8669
#pragma warning restore SYSLIB0011, SYSLIB0037, SYSLIB0044
