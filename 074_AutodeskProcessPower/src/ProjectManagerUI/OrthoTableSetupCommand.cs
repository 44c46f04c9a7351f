using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.ProjectBuilder;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho;
using System;
using System.Linq;
using Autodesk.ProcessPower.Drawings2d;
using System.Resources;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  class OrthoTableSetupCommand
  {
    public static void RunDwgTableSetup()
    {
      // Saves to the drawing only and leaves the project config and template mode untouched.
      RunTableSetup(true, false, false);
    }

    public static void RunTemplateTableSetup()
    {
      // The drawing variant runs without this check; only the template variant is gated.
      if (!IsoOrthoUtils.CommandCanBeExecuted("Ortho"))
        return;

      // Saves to the project and runs the template update in template mode; the drawing still gets
      // the config if it already holds one.
      RunTableSetup(false, true, true);
    }

    private static void RunTableSetup(bool bSaveDwg, bool bSaveProject, bool bTemplate)
    {
        RunOrthoTableSetupCore(bTemplate,
            (opp, doc) => // On load
            { 
                // See if the current drawing has config, otherwise use the project settings
                var config = PlantOrthoBOM.ReadConfigFromDwg(doc.Database);
                if(config == null)
                    config = PlantOrthoBOM.GetProjectConfig();

                // Both the drawing and the project lack a config, so the command stops here and
                // the message names the drawing and the project config file.
                if(config == default(PlantOrthoBOMConfig))
                    throw new MessageException(
                        string.Format(GetString("IDS_ORTHOTABLESETUP_NO_DWG_FILE_CONFIG"), doc.Name, 
                                                                                           PlantOrthoBOM.GetProjectConfigFile()));

                return config;
            }, 
            (opp, doc, newConfig) => // On save
            {
                // If the command wants to save to the dwg, or the dwg has config already, save it
                if(bSaveDwg ||
                   PlantOrthoBOM.HasConfigInDwg(doc.Database))
                {
                    PlantOrthoBOM.WriteConfigToDwg(newConfig, doc.Database);
                }

                // If the command wants to save to project it
                if(bSaveProject)
                    PlantOrthoBOM.SaveConfigInProject(newConfig);
            });
    }

      #region Utils

      // This class will encapsulate any messages that need to be shown from this class
      private class MessageException : Exception
      {
          public MessageException(string message)
              : base(message)
          {

          }
      }
      /// <summary>
      /// Strings resolve against resources named after this class; GetString returns null for an
      /// unknown id.
      /// </summary>
      static ResourceManager m_rm = new ResourceManager(typeof(OrthoTableSetupCommand));
      static string GetString(string id)
      {
          return m_rm.GetString(id);
      }

      // The actual function running all the logic, throwing errors properly
      private static void OrthoTableSetupCore(bool bTemplate,
         Func<OrthoProject, Document,  PlantOrthoBOMConfig> loadFunc,
         Action<OrthoProject, Document, PlantOrthoBOMConfig> saveAction)
      {
          // Get the ortho part
          var opp = PlantApplication.ProjectPart("Ortho") as OrthoProject;

          if(opp == null)
              throw new MessageException(GetString("IDS_ORTHOTABLESETUP_NO_ORTHO_PART"));

          // Get the current document
          var doc = Application.DocumentManager.MdiActiveDocument;

          if(doc == default(Document))
              throw new MessageException(GetString("IDS_ORTHOTABLESETUP_NO_CURRENT_DOCUMENT"));

          // Get the config  
          var config = loadFunc(opp, doc);
          // Returns without a message or save when the loader yields no config; the shown loader
          // throws instead, so this path only matters for other loaders.
          if(config == default(PlantOrthoBOMConfig))
              return;

          // Show the UI configuration editor
          if(Application.ShowModalWindow(Application.MainWindow.Handle, new BOMSetupDlg(config)) != true)
              return; // user cancelled the dialog

          // Save it back
          saveAction(opp, doc, config);

          // Set template multiline settings as well, and recreate any multiline already there
          PlantOrthoBOMTemplateCommand.RunUpdateTemplateCore(doc.Database, config, bTemplate);
      }

      // Wrapper for the core function that handles MessageException and other common error
      // handling for this command
      private static void RunOrthoTableSetupCore(bool bTemplate,
         Func<OrthoProject, Document, PlantOrthoBOMConfig> loadFunc,
         Action<OrthoProject, Document, PlantOrthoBOMConfig> saveAction)
      {
          try
          {
              // Only MessageException is caught; any other exception passes to the caller
              // unreported.
              OrthoTableSetupCore(bTemplate, loadFunc, saveAction);
          }
          catch(MessageException ex)
          {
              // Get the current document
              var doc = Application.DocumentManager.MdiActiveDocument;

              // With no active document there is no command line to write to, so the message is
              // dropped.
              if(doc != default(Document))
                  doc.Editor.WriteMessage(string.Format("\n{0}", ex.Message));
          }
      }
      #endregion
  }
}
