/*
 * Runs two interactive annotation commands on an ortho drawing of a plant project. One command
 * tags a single picked ortho entity with a chosen annotation style. The other tags the model
 * entities listed in the selected rows of a BOM table. The constructor checks the environment once
 * and records the outcome in m_bSuccess, which both public commands test before doing anything.
 * Both commands map the 2D entity back to its model object, collect candidate styles by walking
 * the class hierarchy held by the data links manager, and pass the chosen style to
 * PlaceAnnotation. PlaceAnnotation creates the annotation block references, drags them with jigs,
 * then stores their offsets and adds an optional leader.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
   public partial class PlantOrthoAnnotation
   {
   #region Member variables 
      /// <summary>
      /// Read by the field initializer, so the project is captured when the instance is built,
      /// before the constructor body runs the checks.
      /// </summary>
      PlantProject plantProject           =  PlantApplication.CurrentProject;      
      Project pipingProjectPart           = null;
      Project orthoProjectpart            = null;
      PnPDatabase projectDatabase         = null;

      /// <summary>
      /// Static, so the last chosen style is shared by every instance and carries over from one run
      /// of the command to the next.
      /// </summary>
      static string m_LastUsedFormat      = string.Empty;
      IDwgSheetDefs dwgSheetDefs          = null;     
      string strCurrentDwgName            = string.Empty;

      /// <summary>
      /// Starts true and is cleared by any failed check in InitializeProjectData;
      /// CreateOrthoAnnotation and CreateBOMAnnotation return at once while it is false.
      /// </summary>
      private bool m_bSuccess             = true;
      /// <summary>
      /// Editor of the document that was active at construction; every prompt and message in the
      /// instance methods goes through it.
      /// </summary>
      Editor m_orthoDocEditor             = null;
   #endregion

      public PlantOrthoAnnotation()
      {
         // The object is still created when validation fails; its public commands then do nothing.
         InitializeProjectData();
      }

   #region Member functions 
      /// <summary>
      /// Runs the checks in order and stops at the first failure, printing the generic warning and
      /// clearing m_bSuccess. Only a full pass leaves dwgSheetDefs and projectDatabase set.
      /// </summary>
      void InitializeProjectData()
      {
         m_orthoDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;
         
         // Without an editor the warning cannot be shown, so this failure is silent and only
         // clears the flag.
         if (null == m_orthoDocEditor)
         {
            m_bSuccess = false;
            return;
         }
         
         if (null == plantProject)
         {
            // there is no open project.
            DisplayAnnotateProjectWarningMsg();
            m_bSuccess = false;
            return;
         }
         
         // Both the Piping and the Ortho project parts are needed: the first supplies data links,
         // the second decides whether the drawing is an ortho drawing.
         pipingProjectPart = plantProject.ProjectParts["Piping"];
         orthoProjectpart = plantProject.ProjectParts["Ortho"];
         if (null == pipingProjectPart || null == orthoProjectpart)
         {
            // Piping and/or Ortho project part is not available in the open project.
            DisplayAnnotateProjectWarningMsg();
            m_bSuccess = false;
            return;
         }
         Document currentDoc = Application.DocumentManager.MdiActiveDocument;
         if (currentDoc == null)
         {
            // there is no MDI active document.
            DisplayAnnotateProjectWarningMsg();
            m_bSuccess = false;
            return;
         }
         // On success the check also fills strCurrentDwgName through the ref argument.
         if (! P3dProjectParts.OrthoDocUtils.IsValidOrthoDrawing(currentDoc.Name, orthoProjectpart, ref strCurrentDwgName))
         {
            // the currently opened drawing is not detected as an ortho drawing
            DisplayAnnotateProjectWarningMsg();
            m_bSuccess = false;
            return;
         }
        
         // This is the only success path and it returns early; falling through means no sheet
         // definitions, which counts as a failure.
         dwgSheetDefs = UIUtils.OrthoDwgSheetDefs;
         if (dwgSheetDefs != null)
         {
            projectDatabase = dwgSheetDefs.ProjectDatabase;
            return;
         }

         DisplayAnnotateProjectWarningMsg();
         m_bSuccess = false;
      }

      /// <summary>
      /// Prints the same message whichever check failed, and nothing at all when the editor is
      /// missing.
      /// </summary>
      void DisplayAnnotateProjectWarningMsg()
      {
          if (null != m_orthoDocEditor)
          {
              m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_CmdNotAvailableMsg);
          }
      }

      /// <summary>
      /// The selected entity can be a; 
      /// - pnppipe part or, 
      /// - pnpvalve or, 
      /// </summary>
      public void CreateOrthoAnnotation( ObjectId selectedId, string selectedAnnoFormat )
      {
         // The first pass uses selectedId, or else a single pre-selected object. Every later pass
         // prompts for an entity. The loop ends when the entity prompt is cancelled or errors,
         // when the style prompt is cancelled, or when PlaceAnnotation returns false.
         if ( ! m_bSuccess)
         {
            return;
         }
         // Style lookup depends on the data links manager, so the command stops when the Piping
         // part exists but has none.
         PipingProject pipingProject = (PipingProject)plantProject.ProjectParts["Piping"];
         if ((null != pipingProject) && ( null == pipingProject.DataLinksManager ) )
         {
            return;
         }

         ObjectId selectedObjectId = ObjectId.Null;

         PromptSelectionOptions opts = new PromptSelectionOptions();
         // SingleOnly ends the selection prompt after one pick, so the code after it only has to
         // handle a count of one.
         opts.SingleOnly = true;
         opts.MessageForAdding = "\n" + LocalResources.IDS_PlantOrthoAnnotate_EntitySelection + ":";

         // True means the next pass already has an entity and must not prompt for one; it is set
         // for an explicit id or a usable pre-selection.
         bool bHasExternalEntity = false;
         if ( !selectedId.IsNull )
         {
             selectedObjectId = selectedId;
             bHasExternalEntity = true;
         }
         else
         {
             // Use the pre-selection
             PromptSelectionResult promptImpliedSel = m_orthoDocEditor.SelectImplied();  
             SelectionSet imSel = promptImpliedSel.Value;
             // Only a pre-selection of exactly one object is used; with none or several, the user
             // is prompted instead.
             if( imSel != null && imSel.Count == 1 )
             {
                 selectedObjectId = promptImpliedSel.Value.GetObjectIds()[0];
                 if (selectedObjectId != ObjectId.Null)
                  {
                      bHasExternalEntity = true;
                  }
             }
         }

         // One cache view is held for the whole interactive loop and disposed when the loop ends.
         using (Dwg2dCacheView cacheView = new Dwg2dCacheView())
         {
           // Local copy of the remembered style, used as the prompt default and updated after each
           // successful choice.
           string lastUsedFormat = m_LastUsedFormat;
           // Lets selectedAnnoFormat be applied without a prompt at most once. It is cleared the
           // first time an entity offers that format, and every later entity goes through the
           // style prompt.
           bool bRepeatCommandWithSameEntity = true;
           while (true)
            {
                if (bHasExternalEntity)
                {
                    // The flag is consumed, so only the first pass skips the entity prompt.
                    bHasExternalEntity = false;
                }
                else
                {
                    // Make sure we are in the "Model Space"
                    if ( ! UIUtils.IsMSpaceActive() )
                    {
                        // The pick is taken in model space through the viewport. The switch back
                        // to paper space comes later, just before placement.
                        CommonUIUtils.acedMspace();
                    }

                    // Pick the objects..
                    PromptSelectionResult res = m_orthoDocEditor.GetSelection(opts);
                    // Check the status...
                    if (res.Status == PromptStatus.OK && res.Value.Count==1)
                    {
                        // SingleOnly and the count check together guarantee exactly one id here.
                        selectedObjectId = res.Value.GetObjectIds()[0] ;
                    }
                    else if (res.Status == PromptStatus.Cancel)
                    {
                        // Cancelling the entity prompt ends the command.
                        break;
                    }
                    else if (res.Status != PromptStatus.Error)
                    {
                        // Any status other than OK, Cancel or Error asks for the entity again.
                        continue;
                    }
                    else
                    {
                        // An Error status ends the command, the same as a cancel.
                        break;
                    }
                }

                try
                {
                    // The sheet is taken from the database of the picked object; null means it is
                    // not on an ortho sheet, and the user is asked for another entity.
                    IDwgSheet sheet = Dwg2dDbx.GetSheet(selectedObjectId.Database);
                    if (null == sheet)
                    {
                        m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                        continue;
                    }

                    // Maps the 2D entity to its model object. A null id means the pick has no
                    // model counterpart, so it cannot be annotated.
                    MdObjectId modelEntityId = sheet.GetModelObjectId(selectedObjectId);
                    if ( modelEntityId.IsNull )
                    {
                        m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_NotAnOrthoEntity);
                        continue;
                    }

                    string strAnnotationStyleName = string.Empty;
                    string defaultStyle;
                    // Gets the styles allowed for the entity's class and its ancestors, plus the
                    // class default style read from the project database.
                    StringCollection sColl = GetAnnotationStyles(modelEntityId, true, out defaultStyle);
                    if ((null == sColl) || (sColl.Count == 0))
                    {
                        m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationFormats);
                        continue;
                    }

                    // A preset format is honoured only while bRepeatCommandWithSameEntity is still
                    // true.
                    if (!String.IsNullOrEmpty(selectedAnnoFormat) && bRepeatCommandWithSameEntity)
                    {
                        if (sColl.Contains(selectedAnnoFormat))
                        {
                            if ( bRepeatCommandWithSameEntity )
                            {
                                strAnnotationStyleName = selectedAnnoFormat;
                                bRepeatCommandWithSameEntity = false;
                            }
                        }
                        else
                        {
                            // The preset is not offered for this entity. The message names the
                            // class that owns the format, localized when the string table has an
                            // entry for it and the raw class name otherwise. The flag stays set,
                            // so the preset is tried again on the next pick.
                            string className = StyleUtil.GetClassFromStyleType(selectedAnnoFormat, StyleType.Annotation, false, false);
                            string localizedClass = string.Empty;
                            if (!string.IsNullOrEmpty(className) && !pipingProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.Class, className, ref localizedClass))
                            {
                                localizedClass = className;
                            }
                            string info = String.Format("\n" + LocalResources.IDS_Warning_NoFormatForEntity, localizedClass);
                            m_orthoDocEditor.WriteMessage(info);
                            continue;
                        }
                    }

                    // No preset applied, so the user picks a style by typing its name.
                    if (string.IsNullOrEmpty(strAnnotationStyleName))
                    {
                        PromptStringOptions pso = new PromptStringOptions(LocalResources.IDS_PlantOrthoAnnotate_StyleSelection);
                        pso.AllowSpaces = true;
                        // The default is chosen in this order: the last used style if this entity
                        // still offers it, else the class default if offered, else the first style
                        // in the list. For example, if the last used style is missing but the
                        // class default is in the list, the class default is shown.
                        if (string.IsNullOrEmpty(lastUsedFormat) || !sColl.Contains(lastUsedFormat))
                        {
                            if (!string.IsNullOrEmpty(defaultStyle) && sColl.Contains(defaultStyle))
                            {
                                lastUsedFormat = defaultStyle;
                            }
                            else
                            {
                                lastUsedFormat = sColl[0];
                            }
                        }
                        pso.DefaultValue = lastUsedFormat;

                        PromptResult sPr = null;
                        bool bValidSelection = false;
                        do
                        {
                            sPr = m_orthoDocEditor.GetString(pso);
                            if (PromptStatus.OK == sPr.Status)
                            {
                                // Spaces are removed from both the answer and each candidate, so
                                // typing "Line Number" matches a style spelled "LineNumber".
                                string answer = sPr.StringResult.Replace(" ", "");

                                // "?" lists the styles and then asks again, because
                                // bValidSelection is still false.
                                if (answer == "?")
                                {
                                    ListAllTheStyles(sColl);
                                }
                                else
                                {
                                    // Also lets the user type a short key that appears in brackets
                                    // inside a style name.
                                    string match = "[" + answer + "]";

                                    foreach (string tmpString in sColl)
                                    {
                                        string tmpAnswer = tmpString.Replace(" ", "");

                                        // The first style in list order that passes any of three
                                        // tests wins: an exact match ignoring case, a
                                        // case-insensitive prefix, or the bracketed key. For
                                        // example, the answer "PT" is not exact and not a prefix
                                        // of "PipeTag[PT]", but it matches through "[PT]".
                                        if (string.Compare(answer, tmpAnswer, StringComparison.OrdinalIgnoreCase) == 0 ||
                                            tmpAnswer.StartsWith(answer, true, null) ||
                                            tmpAnswer.IndexOf(match, 0, StringComparison.CurrentCultureIgnoreCase) >= 0  )
                                        {
                                            strAnnotationStyleName = tmpString;
                                            bValidSelection = true;
                                            break;
                                        }
                                    }
                                    // Nothing matched, so the message is printed and the do loop
                                    // asks again.
                                    if (!bValidSelection)
                                    {
                                        m_orthoDocEditor.WriteMessage(LocalResources.IDS_ANNOTATE_INVSTYLESEL_PROMPT + "\n");
                                    }
                                }
                            }
                            else if (PromptStatus.Cancel == sPr.Status)
                            {
                                // A cancel ends the do loop with strAnnotationStyleName still
                                // empty, and the check below then ends the command.
                                bValidSelection = true;
                            }
                            else
                            {
                                // Any other status changes the prompt text and asks again.
                                pso.Message = "\nNo annotation style selected. Select the annotation style";
                            }
                        } while (!bValidSelection);
                        
                        // An empty style name here can only come from a cancelled style prompt.
                        if (string.IsNullOrEmpty(strAnnotationStyleName))
                        {
                            break;
                        }
                    }

                    // Stored both locally and in the static field, so the next pass and the next
                    // run of the command both default to it.
                    lastUsedFormat = strAnnotationStyleName;
                    m_LastUsedFormat = strAnnotationStyleName;

                    // Read while still in model space, when the active viewport is the one the
                    // entity was picked through; the switch to paper space comes after.
                    ObjectId viewPortId = m_orthoDocEditor.ActiveViewportId;

                    // Make sure we are in the "Paper Space"
                    CommonUIUtils.acedPspace();

                    bool bChangeView = false;
                    bool bSkipped = false;
                    // Passes bBOM false and table type -1 because this is a plain, non-BOM tag. A
                    // false result covers a cancel, a ChangeView keyword and an unknown style.
                    if ( ! PlaceAnnotation( sheet, selectedObjectId, modelEntityId, strAnnotationStyleName, viewPortId, false, -1, out bChangeView, out bSkipped) )
                    {
                        // The user has canceled the annotation command
                        break;
                    }
                }
                catch( System.Exception eX )
                {
                    // An exception ends only the current pass; it is written to debug output and
                    // the loop prompts again.
                    System.Diagnostics.Debug.WriteLine(eX.Message);
                }
            } // End of while(true) loop
         } //Dwg2dCacheView
         // Switch to the paper space before exiting...
         CommonUIUtils.acedPspace();
      }

      /// <summary>
      /// Lists the annotation styles on the command line.
      /// </summary>
      void ListAllTheStyles(StringCollection annoStyles)
      {
          // Asks for a filter with "*" as the default. Only an answer that starts with "*" or is
          // empty prints the list; any other filter prints nothing.
          PromptStringOptions pso = new PromptStringOptions(LocalResources.IDS_ANNOTATE_LISTALL_PROMPT);
          pso.DefaultValue = "*";

          PromptResult sPr = null;
          sPr = m_orthoDocEditor.GetString(pso);

          if (PromptStatus.OK == sPr.Status)
          {
              string subFilter = sPr.StringResult;
              if (subFilter.StartsWith("*", StringComparison.Ordinal) || string.IsNullOrEmpty(subFilter))
              {
                  string strHeader = LocalResources.IDS_ANNOT_STYLE_NAME + "\n=====================\n";
                  m_orthoDocEditor.WriteMessage(strHeader);

                  foreach (string annoStr in annoStyles)
                  {
                      // Match everything, so just append string.
                      m_orthoDocEditor.WriteMessage(annoStr + "\n");
                  }
              }
          }
      }

      /// <summary>
      /// Returns the default annotation style for class name
      /// </summary>
      private static string GetDefaultAnnoStyle(string className, DataLinksManager DLManager)
      {
          // Empty when the class has no table or when reading the attribute throws; callers treat
          // empty as having no default.
          String defaultName = String.Empty;
          try
          {
              PnPDatabase pnpDb = DLManager.GetPnPDatabase();
              if (pnpDb.Tables.Contains(className))
              {
                  // The default style name is stored as a table-level attribute of the class
                  // table.
                  defaultName = pnpDb.Tables[className].GetTableAttributeValue("AnnotationStyleName");
              }
          }
          catch
          {
          }

          return defaultName;
      }

      /// <summary>
      /// The modelEntityId can be of a valid entity or a table row in dt. 
      /// </summary>
      public static StringCollection GetAnnotationStyles( MdObjectId modelEntityId , bool bShowMessage, out string defaultStyle )
      {
         // Resolves the model object's class name, then returns the styles for that class and its
         // ancestors along with the class default. The PipeBendGroup class also takes in Pipe and
         // PipeBend styles. On failure it prints a message and returns null.
         defaultStyle = String.Empty;
         P3dProjectParts.PipingProject pipingProject = (P3dProjectParts.PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];
         DataLinks.DataLinksManager DLManager = null;
         if (null != pipingProject)
         {
            DLManager = pipingProject.DataLinksManager;
            if (null == DLManager)
            {
               return null;
            }
         }
         // Get the model object classname..
         try
         {
            // Class name of the project object behind the model id; an empty name means there is
            // nothing to look up.
            string strClassName = DLManager.GetObjectClassname( modelEntityId.PrjObjectId );
            if (string.IsNullOrEmpty(strClassName))
            {
                return null;
            }
            defaultStyle = GetDefaultAnnoStyle(strClassName, DLManager);

            // Always check for the annotation styles for the derived classes only...
            StringCollection annotStyles = GetAnnotationStyles(strClassName, bShowMessage, true, false);

            // The class name is compared ignoring case.
            if (String.Compare(strClassName, "PipeBendGroup", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Add annotation styles for Pipe and PipeBend
                string[] classNames = new string[] {"Pipe", "PipeBend"};
                foreach (string name in classNames)
                {
                    // Messages are turned off for these extra lookups, so a class with no styles
                    // adds nothing and prints nothing.
                    StringCollection foundStyles = GetAnnotationStyles(name, false, true, false);
                    if (foundStyles != null)
                    {
                        // When the group itself has no styles, the first list found is adopted as
                        // it is, and the next class merges into it without duplicates.
                        if (annotStyles == null)
                        {
                            annotStyles = foundStyles;
                        }
                        else
                        {
                            foreach (string foundStyle in foundStyles)
                            {
                                if (!annotStyles.Contains(foundStyle))
                                {
                                    annotStyles.Add(foundStyle);
                                }
                            }
                        }
                    }
                    // The default falls back to Pipe's default first, then PipeBend's, and only
                    // while it is still empty.
                    if (String.IsNullOrEmpty(defaultStyle))
                    {
                        defaultStyle = GetDefaultAnnoStyle(name, DLManager);
                    }
                }
            }

            return annotStyles;
         }
         catch( DLException eX )
         {
            // An unknown object id is split into two cases by checking whether the drawing of the
            // referenced object is still known to the data links manager.
            if ( eX.ErrorCode == DLStatus.ObjectIdNotFound )
            {
               // This message must be because the referenced dwg is missing...
               PpObjectIdArray objectIds = new PpObjectIdArray();
               objectIds.AddLast(modelEntityId.PrjObjectId);
               if ( !DoesReferenceDwgExist(objectIds, DLManager) )
               {
                  Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_Missing_Referenced_Drawing);
                  return null;
               }
               Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_Not_Pipining_Component);
               return null;
            }
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationStyle);
            return null;

         }
         catch(System.Exception )
         {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationStyle);
            return null;
         }
      }

      /// <summary>
      /// Builds a list of class names and asks StyleUtil for the annotation styles of all of them.
      /// The list holds the class itself, its ancestors when bIncludeParent is set, and all its
      /// descendants when bIncludeChildren is set. It returns null when the class is unknown or no
      /// style is found.
      /// </summary>
      public static StringCollection GetAnnotationStyles(string strInputClassName,  bool bShowMessage, bool bIncludeParent, bool bIncludeChildren)
      {
         // Need special handling for fitting since it's implemented as fasteners
         string strClassName = (String.Compare(strInputClassName, "P3dConnector", StringComparison.OrdinalIgnoreCase) == 0) ? "Fasteners" : strInputClassName;
                
         // Stays null on the early returns, so an unknown class or a missing database gives null
         // without a message.
         StringCollection annotStyles = null;
         P3dProjectParts.PipingProject pipingProject = (P3dProjectParts.PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];
         DataLinks.DataLinksManager DLManager = null;
         if (null != pipingProject)
         {
            DLManager = pipingProject.DataLinksManager;
            if (null == DLManager)
            {
               return null;
            }
         }
         try
         {
            // Derive all the parent classes to begin with.
            PnPDatabase pnpDb = DLManager.GetPnPDatabase();
            if (null == pnpDb)
            {
               return annotStyles;
            }
            PnPTables pnpTables = pnpDb.Tables;
            // A class not in the project tables has no styles and gives null silently.
            if (!pnpTables.Contains(strClassName))
            {
               return annotStyles;
            }

            StringCollection with_derived_classes = new StringCollection();
                        
            string className = strClassName;
            // Adds the class and then moves to its base, stopping before pnpbase, which is never
            // added. For a class C whose base is B, whose base is pnpbase, the list becomes C, B;
            // without bIncludeParent it is just C.
            while (0 != string.Compare(className, "pnpbase", StringComparison.OrdinalIgnoreCase) )
            {
               with_derived_classes.Add( className );
               className = pnpTables[className].BaseTableName;

               if ( ! bIncludeParent )
               {
                  break;
               }
            }

            if (bIncludeChildren)
            {
               // Now collect throw any children too...
               StringCollection full_list = new StringCollection();
               className = strClassName;
               // Breadth-first walk: full_list works as a queue and loopCounter is the index of
               // the next class to expand. For example, if C has children D and E and D has child
               // F, the list grows to D, E, F and the loop stops when loopCounter reaches 3.
               int loopCounter=0;
               while( true )
               {
                  PnPTable tbl = pnpTables[className];
                  if ( tbl.HasDerivedTables )
                  {
                     StringCollection derived_tables = tbl.DerivedTables;
                     if (derived_tables != null)
                     {
                        foreach (string derivedTable in derived_tables)
                        {
                            full_list.Add(derivedTable);
                            with_derived_classes.Add(derivedTable);
                        }
                     }
                  }
                  // Ends once every collected descendant has been expanded, including right away
                  // when the starting class has no children.
                  if ( loopCounter >= full_list.Count )
                  {
                     break;
                  }
                  className = full_list[loopCounter];
                  loopCounter++;
               }
            }

            // Finally filter all the styles...
            StyleUtil.GetStylesForClassName(out annotStyles, with_derived_classes, StyleType.Annotation, false);
            // An empty result is turned into null, so callers only need to check for null.
            if (null == annotStyles || 0==annotStyles.Count)
            {
                if ( bShowMessage )
                {
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationStyle );
                }
                return null;
            }
         }
         catch( DLException )
         {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationStyle );
            return null;
         }
         catch( System.Exception )
         {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_NoAnnotationStyle );
            return null;
         }
         return annotStyles;
      }

      /// <summary>
      /// Returns an annotation style name with a BOM part in it if
      /// modelEntityId is a valid BOM entity and there is an annotation 
      /// style with a BOM part for it or one of its parents.
      /// </summary>
      public static string GetBOMAnnotationStyle(MdObjectId modelEntityId)
      {
         // Walks up from the entity's class to pnpbase and returns the first style that contains a
         // BOM part. The closest class wins, and within one class the order of its style list
         // decides. It returns null when there is no data links manager, the class is outside the
         // table hierarchy, no style qualifies, or an error is thrown.
         P3dProjectParts.PipingProject pipingProject = (P3dProjectParts.PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];
         DataLinksManager DLManager = null;
         if (null != pipingProject)
         {
            DLManager = pipingProject.DataLinksManager;
         }
         if (null == DLManager)
         {
            return null;
         }

         // Get the model object classname..
         try
         {
            string strClassName = DLManager.GetObjectClassname(modelEntityId.PrjObjectId);
            if (string.IsNullOrEmpty(strClassName))
            {
               return null;
            }

            PnPDatabase pnpDb = DLManager.GetPnPDatabase();
            if (null == pnpDb)
            {
               return null;
            }

            while (String.Compare(strClassName, "pnpbase", StringComparison.OrdinalIgnoreCase) != 0)
            {
               // Skip any classes not in the pnpbase hierarchy. For example, P3dTransition.
               if (!pnpDb.Tables.Contains(strClassName))
               {
                  return null;
               }

               // Neither parents nor children are included, so each level is checked on its own
               // and a nearer class always wins over an ancestor.
               StringCollection annotStyles = GetAnnotationStyles(strClassName, false, false, false);
               if (annotStyles != null)
               {
                  foreach (string styleName in annotStyles)
                  {
                     // Names that do not resolve to a style id are skipped.
                     ObjectId styleId = StyleUtils.GetStyleIdFromName(styleName, true, true);
                     if (!styleId.IsNull && OrthoAnnotationUtils.StyleContainsBOM(styleId))
                     {
                        return styleName;
                     }
                  }
               }

               // Moves one level up; the loop test stops before pnpbase itself is checked.
               strClassName = pnpDb.Tables[strClassName].BaseTableName;
            }
         }
         catch
         {
         }

         return null;
      }

      /// <summary>
      /// Returns the entity's default annotation base point transformed from model space to paper
      /// space through the viewport, with Z forced to 0. It also returns the model-to-paper matrix.
      /// When any input is missing it returns the origin and the identity matrix.
      /// </summary>
      static Point3d GetBasePointAndTranMatrix(Database db, ObjectId orthoObjId, ObjectId vpId, out Matrix3d tranMatrix)
      {
         tranMatrix = Matrix3d.Identity;
         Point3d basePt = Point3d.Origin;

         if ( null==db || orthoObjId.IsNull || vpId.IsNull )
         {
            return basePt;
         }
         using (OpenCloseTransaction xAct = db.TransactionManager.StartOpenCloseTransaction())
         {
            DBObject obj = null;
            obj = xAct.GetObject(orthoObjId, OpenMode.ForRead);
            // The viewport is read with the erased-object flag set to false, and the "as" cast
            // yields null when the id is not a viewport.
            Viewport vp = xAct.GetObject(vpId, OpenMode.ForRead, false) as Viewport;
            if ( null != vp )
            {
               // When no viewport is found the matrix stays identity and the base point stays in
               // model coordinates.
               tranMatrix = PnPDwg2dUtil.ModelToPaperXForm(vp);
            }
            if (null != obj)
            {
               Entity ent = (Entity)obj;
               if (null != ent)
               {
                     basePt = OrthoAnnotationUtils.GetAnnotationDefaultBasePoint(ent).TransformBy(tranMatrix);
                     // Flattened so the annotation sits on the paper plane whatever elevation the
                     // transform gave.
                     basePt = new Point3d(basePt.X, basePt.Y, 0);
               }
            }
            xAct.Commit();
         }
         return basePt;
      }

      /// <summary>
      /// Creates nAnnos annotations at the same base point, one per sub id, and lays them out in a
      /// row. Each one after the first is moved to the right of the one before it. The returned ids
      /// and the annotations list are filled together, so they keep the same order and length.
      /// </summary>
      static List<ObjectId> CreateAnnotations(int nAnnos, Matrix3d tranMatrix, Point3d basePt, 
                                              ObjectId styleId, ObjectId orthoObjectId, Database dwg2dDb, 
                                              Vector3d coordOffset, double coordRotation, int tableType, 
                                              out List<OrthoAnnotation> annotations)
      {
         annotations = new List<OrthoAnnotation>();
         
         // Invalid input gives null ids and an empty annotations list.
         if (nAnnos <= 0 || styleId.IsNull || orthoObjectId.IsNull || null==dwg2dDb)
         {
            return null;
         }

         List<ObjectId> annoIds = new List<ObjectId>();
         using (OpenCloseTransaction xAct = dwg2dDb.TransactionManager.StartOpenCloseTransaction())
         {
            for (int i = 0; i < nAnnos; i++)
            {
               try
               {
                  OrthoAnnotation annotation = new OrthoAnnotation();
                  annotation.CoordOffset = coordOffset;
                  annotation.CoordRotation = coordRotation;
                  // These static setters prepare state that Create reads, namely the sub id, the
                  // BOM table type and the model-to-paper matrix. The matrix is reset to identity
                  // right after, so later creations are not affected.
                  InternalOrthoAnnoUtils.SetCurrentSubId(i);
                  InternalOrthoAnnoUtils.SetCurrentBOMType(tableType);
                  InternalOrthoAnnoUtils.SetCurrentModelToPaperXform(tranMatrix);
                  annotation.Create(basePt, styleId, orthoObjectId, dwg2dDb.CurrentSpaceId, false, false);
                  InternalOrthoAnnoUtils.SetCurrentModelToPaperXform(Matrix3d.Identity);
                  ObjectId annoId = annotation.ObjectId;
                  // A creation that produced no object is left out of both lists, but the loop
                  // index still advances to the next sub id.
                  if (annoId.IsNull)
                     continue;
                  annotations.Add(annotation);
                  annoIds.Add(annoId);
                  // Layout starts with the second annotation and uses only the one created just
                  // before it.
                  if (annoIds.Count > 1)
                  {
                     BlockReference br = (BlockReference)xAct.GetObject(annoIds[annoIds.Count - 2], OpenMode.ForRead);
                     Extents3d ext = new Extents3d();

                     double srcRotation = br.Rotation;
                     // For a rotated block, a clone is turned back about its insertion point so
                     // the width is measured along the block's own axis and not its rotated
                     // bounding box.
                     if (srcRotation != 0)
                     {
                        using (BlockReference tempBr = (BlockReference)br.Clone())
                        {
                           Matrix3d rotation = Matrix3d.Rotation(-srcRotation, Vector3d.ZAxis, br.Position);
                           tempBr.TransformBy(rotation);
                           ext = tempBr.GeometricExtents;
                        }
                     }
                     else
                     {
                        ext = br.GeometricExtents;
                     }

                     // Shifts this annotation to the right of the previous one by the previous
                     // one's unrotated width, along the previous one's rotation direction. For
                     // example, a previous tag 10 units wide at rotation 0 places the new one
                     // (10, 0, 0) from the previous one. At rotation π/2 the offset is (0, 10, 0).
                     Point3d prevPosition = br.Position;
                     // Reopened for write so it can be moved; its start point is taken from the
                     // previous block and not from basePt.
                     br = (BlockReference)xAct.GetObject(annoId, OpenMode.ForWrite);
                     Matrix3d displacement = Matrix3d.Displacement((prevPosition - br.Position) + (ext.MaxPoint.X - ext.MinPoint.X) * new Vector3d(Math.Cos(srcRotation), Math.Sin(srcRotation), 0));
                     br.TransformBy(displacement);
                  }
               }
               catch (System.Exception eX)
               {
                   // A failure is reported for that annotation only, and the rest are still
                   // created.
                   Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + LocalResources.IDS_Error_Annotation_Failed, eX.Message);
               }
            }
            // One commit covers all the position changes made in the loop.
            xAct.Commit();
         }
         return annoIds;
      }

      /// <summary>
      /// Returns true when the annotations were placed or skipped, when there is nothing to place,
      /// or when any exception is thrown. It returns false when the style name does not resolve,
      /// when the drag is cancelled, or when ChangeView is chosen. bChangeView tells the last case
      /// apart from a cancel, and bSkipped marks a skip.
      /// </summary>
      public static bool PlaceAnnotation( IDwgSheet sheet, ObjectId OrthoObjectId, MdObjectId modelEntityId, string sAnnTagFormat, ObjectId viewportId, bool bBOM, int tableType, out bool bChangeView, out bool bSkipped )
      {
         bChangeView = false;
         bSkipped = false;
         try
         {
            ObjectId annotStyleId = StyleUtils.GetStyleIdFromName(sAnnTagFormat, true, true);
            if ( annotStyleId.IsNull )
            {
               return false;
            }

            Editor m_orthoDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            Database dwg2dDb = sheet.DwgDatabase;
            // A plain style makes one annotation. A BOM style makes one for each BOM id found for
            // the entity in its BOM table, and zero when there is no BOM table.
            int nAnnos = 1;
            if( OrthoAnnotationUtils.StyleContainsBOM(annotStyleId) )
            {
                nAnnos = 0;
                ObjectId tableId = Dwg2dDbx.FindBOMVport(OrthoObjectId);
                if ( ! tableId.IsNull )
                {
                    ObjectId tableVpId = ObjectId.Null;
                    StringCollection bomIds = Dwg2dDbx.FindBOMIDs(OrthoObjectId, tableId, tableType, ref tableVpId);
                    if (null != bomIds)
                    {
                        nAnnos = bomIds.Count;
                    }
                }
                if (nAnnos == 0)
                {
                    m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_No_BOM);
                    // Returns true so a BOM caller moves on to the next entity instead of treating
                    // this as a cancel.
                    return true;
                }
            }
                
            Matrix3d annoCSTransform = Matrix3d.Identity;
            Point3d basePt = GetBasePointAndTranMatrix(dwg2dDb, OrthoObjectId, viewportId, out annoCSTransform);

            Vector3d coordOffset = new Vector3d(0.0, 0.0, 0.0);
            double coordRotation = 0;
            // The viewport's coordinate offset and rotation are stored on each annotation when it
            // is created.
            Dwg2dDbx.GetVportCoordinateSystem(viewportId, ref coordOffset, ref coordRotation);

            List<OrthoAnnotation> annotations = new List<OrthoAnnotation>();
            List<ObjectId> annoIds = CreateAnnotations(nAnnos, annoCSTransform, basePt, annotStyleId, OrthoObjectId, dwg2dDb, coordOffset, coordRotation, tableType, out annotations);
            if ( 0 == annoIds.Count )
            {
               return true;
            }

            // Whether a leader is drawn starts from the style. An unhandled keyword during the
            // drag toggles it and restarts the jig.
            bool bDoingLeader = NeedLeader(dwg2dDb, annotStyleId);
            Point3d startPtOfLeader = Point3d.Origin;
            Point3d endPtOfLeader = Point3d.Origin;
            while(true)
            {
                using (AnnotationPointJig jig = new AnnotationPointJig(annoIds, basePt, bDoingLeader, bBOM))
                {
                    
                    PromptResult sPr = m_orthoDocEditor.Drag(jig);
                    // The leader points are read from the jig after every drag, swapped so the
                    // jig's end point becomes the leader start.
                    if (bDoingLeader)
                    {
                        startPtOfLeader = jig.LeaderEndPoint;
                        endPtOfLeader = jig.LeaderStartPoint;
                    }
                    if (PromptStatus.OK == sPr.Status)
                    {
                        break;
                    }
                   
                    if (PromptStatus.Keyword == sPr.Status)
                    {
                        if ( string.Compare(sPr.StringResult, GlobalKeyWords.Rotate, StringComparison.Ordinal ) == 0 )
                        {
                            // After Rotate, the angle jig's result decides: OK falls through to
                            // the final break, and anything else counts as a cancel below.
                            using (AnnotationAngleJig aJig = new AnnotationAngleJig(annoIds, basePt, bDoingLeader))
                            {
                                sPr = m_orthoDocEditor.Drag(aJig);
                            }
                        }
                        else if (string.Compare(sPr.StringResult, GlobalKeyWords.Skip, StringComparison.Ordinal) == 0)
                        {
                            // Skip is set on the jig before it is disposed, and the caller learns
                            // through bSkipped; returning true lets BOM processing move on.
                            bSkipped = true;
                            jig.Skip = true;
                            return true;
                        }
                        else if (string.Compare(sPr.StringResult, GlobalKeyWords.ChangeView, StringComparison.Ordinal) == 0)
                        {
                            // Returns false with bChangeView set so the BOM caller can ask for
                            // another viewport and try the same entity again.
                            bChangeView = true;
                            jig.Skip = true;
                            return false;
                        }
                        else
                        {
                            // Any other keyword toggles the leader and runs the point jig again.
                            bDoingLeader = !bDoingLeader;
                            continue;
                        }
                    }

                    if ( PromptStatus.OK != sPr.Status )
                    {
                        jig.Skip = true;
                        return false;
                    }
                    break;
                } //End of using AnnotationPointJig and AnnotationAngleJig
            } // End of while loop

            // Counts into the annotations list, which CreateAnnotations keeps in the same order as
            // annoIds.
            int subid = 0;
            foreach (ObjectId annoId in annoIds)
            {
                using (OpenCloseTransaction xAct = dwg2dDb.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockReference fetchedAnno = xAct.GetObject(annoId, OpenMode.ForWrite, false, true) as BlockReference;
                    // Update the "Normal" which will be required when we open this drawing
                    // in pnid-3d interop...
                    fetchedAnno.Normal = Vector3d.ZAxis;
                    Point3d pPaperPt = fetchedAnno.Position;
                    fetchedAnno.Dispose();
                    xAct.Commit();

                    // The offset is the final paper position minus the base point. For example,
                    // base point (10, 5) and final position (14, 8) give an offset of (4, 3).
                    Point2d offset = new Point2d(pPaperPt.X - basePt.X, pPaperPt.Y - basePt.Y);
                    annotations[subid++].Offset = offset;
                }
                // Connector related correction...
                InternalOrthoAnnoUtils.SetModelToPaperXform(annoCSTransform, annoId);
            }

            // The leader is attached only to the first annotation, even when several BOM tags were
            // created.
            if (bDoingLeader)
            {
                bool bLeaderSuccess = true;
                try
                {
                    OrthoAnnotationUtils.AddLeader(annoIds[0], endPtOfLeader, startPtOfLeader);
                }
                catch (System.Exception eX)
                {
                    bLeaderSuccess = false;
                    m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Error_Annotation_Leader_Failed, eX.Message);
                }

                // After a leader is added the first block is marked as graphically modified so it
                // redraws.
                if (bLeaderSuccess)
                {
                    using (OpenCloseTransaction xAct = dwg2dDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        BlockReference br = xAct.GetObject(annoIds[0], OpenMode.ForWrite, false, true) as BlockReference;
                        if (null != br)
                        {
                            br.RecordGraphicsModified(true);
                        }
                        xAct.Commit();
                    }
                }
            }
         }
         catch( System.Exception )
         {
         }
         // Exceptions are swallowed, so any failure after the style lookup still reports true.
         return true;
      }

      /// <summary>
      /// Checks only the drawing of the first id. An empty array gives true; a failed lookup or an
      /// empty drawing GUID gives false.
      /// </summary>
      public static bool DoesReferenceDwgExist(PpObjectIdArray objIds, DataLinksManager dm)
      {
         if (objIds.Count == 0)
         {
            return true;
         }

         int nDwgId = objIds.First.Value.DwgId;
         string sDwgGUID = string.Empty;
         try
         {
            sDwgGUID = dm.GetDrawingGuid(nDwgId);
         }
         catch(System.Exception )
         {
            return false;
         }
         if ( string.IsNullOrEmpty(sDwgGUID))
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// First checks that the project has at least one BOM-capable style. It then gets BOM rows
      /// from the pre-selection or from prompts, finds the ID column, and for each row annotates
      /// the model entities listed under that ID. The finally block always clears the table's row
      /// highlight.
      /// </summary>
      public void CreateBOMAnnotation()
      {
         if (!m_bSuccess)
         {
            return;
         }

         Database acDatabase = Application.DocumentManager.MdiActiveDocument.Database;
         IDwgSheet sheet = Dwg2dDbx.GetSheet(acDatabase);
         if ( null == sheet )
         {
            return;
         }

         ObjectId tableId = ObjectId.Null;
         try
         {
            bool bFoundBOMAnnotationStyle = false;

            // Project-wide check over EngineeringItems and all its descendant classes; it only
            // needs one style containing a BOM part to go on.
            StringCollection pipingColl = GetAnnotationStyles("EngineeringItems", false, false, true);
            if (pipingColl != null)
            {
               foreach (string pipingStyle in pipingColl)
               {
                  ObjectId pipingStyleId = StyleUtils.GetStyleIdFromName(pipingStyle, true, true);
                  if (!pipingStyleId.IsNull && OrthoAnnotationUtils.StyleContainsBOM(pipingStyleId))
                  {
                     bFoundBOMAnnotationStyle = true;
                     break;
                  }
               }
            }
            if (!bFoundBOMAnnotationStyle)
            {
               // Without any BOM style there is nothing to place, so the command ends before any
               // prompt.
               m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_No_BOM_Style_In_Project);
               return;
            }

            // Make sure we are in paper space.
            CommonUIUtils.acedPspace();

            List<int> bomRows = new List<int>();
            IDwgView annotateBOMView = null;

            // Determine if there are pre-selected BOM entities
            SelectionSet ss = m_orthoDocEditor.SelectImplied().Value;
            // A pre-selection is used only when it is one object inside a BOM view. Then the
            // table's sub-selected data rows are taken, or all of its data rows when nothing is
            // sub-selected.
            if ( ss != null && ss.Count > 0)
            {
               if (ss.Count == 1)
               {
                  tableId = ss.GetObjectIds()[0];
                  annotateBOMView = FindBOMView(sheet, tableId);
                  if (annotateBOMView != null)
                  {
                     using (OpenCloseTransaction xAct = acDatabase.TransactionManager.StartOpenCloseTransaction())
                     {
                        Table bomTable = xAct.GetObject(tableId, OpenMode.ForRead) as Table;
                        if (bomTable != null)
                        {
                           if (bomTable.HasSubSelection)
                           {
                              CellRange range = bomTable.SubSelection;
                              // The sub-selection range is inclusive at both ends, and header or
                              // title rows inside it are left out.
                              for (int row = range.TopRow; row <= range.BottomRow; row++)
                              {
                                 if (bomTable.RowType(row) == RowType.DataRow)
                                 {
                                    bomRows.Add(row);
                                 }
                              }
                           }
                           else
                           {
                              for (int row = 0; row < bomTable.Rows.Count; row++)
                              {
                                 if (bomTable.RowType(row) == RowType.DataRow)
                                 {
                                    bomRows.Add(row);
                                 }
                              }
                           }
                        }

                        xAct.Commit();
                     }
                  }

               }

               // Clear the pre-selection
               ObjectId[] ids = null;
               // The pre-selection is cleared whenever there was one, even when it could not be
               // used.
               m_orthoDocEditor.SetImpliedSelection(ids);
            }

            // Interactive fallback with two modes that the keyword switches between: picking one
            // row, or picking a whole table.
            if (bomRows.Count == 0)
            {
               bool bShowTablePrompt = true;
               while (true)
               {
                  PromptEntityOptions opts = null;
                  if (bShowTablePrompt)
                  {
                     opts = new PromptEntityOptions("\n" + LocalResources.IDS_Prompt_Annotation_Select_BOM_Row);
                     opts.Keywords.Add(GlobalKeyWords.Table, LocalResources.IDS_Annotation_Select_BOM_Kwd_Table, LocalResources.IDS_Annotation_Select_BOM_Kwd_Table_Display);
                  }
                  else
                  {
                     opts = new PromptEntityOptions("\n" + LocalResources.IDS_Prompt_Annotation_Select_BOM_Table);
                     opts.Keywords.Add(GlobalKeyWords.Row, LocalResources.IDS_Annotation_Select_BOM_Kwd_Row, LocalResources.IDS_Annotation_Select_BOM_Kwd_Row_Display);
                  }
                  // AllowNone is false, so pressing Enter does not return an empty result.
                  opts.AllowNone = false;
                  PromptEntityResult entRes = m_orthoDocEditor.GetEntity(opts);
                  if (entRes.Status == PromptStatus.Keyword)
                  {
                     bShowTablePrompt = !bShowTablePrompt;
                     continue;
                  }
                  // Any status other than OK or Keyword ends the loop with no rows, and the method
                  // then returns.
                  if (entRes.Status != PromptStatus.OK)
                  {
                     break;
                  }

                  tableId = entRes.ObjectId;

                  annotateBOMView = FindBOMView(sheet, tableId);
                  if (annotateBOMView == null)
                  {
                     m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_Not_BOM_Table);
                     // The object is not a BOM table of any view on this sheet, so the prompt
                     // repeats.
                     continue;
                  }

                  using (OpenCloseTransaction xAct = acDatabase.TransactionManager.StartOpenCloseTransaction())
                  {
                     Table bomTable = xAct.GetObject(tableId, OpenMode.ForRead) as Table;
                     if (bomTable != null)
                     {
                        if (bShowTablePrompt)
                        {
                           // Row mode hit-tests the picked point. Header and title rows are
                           // rejected, and picks outside a cell add nothing, so the prompt
                           // repeats.
                           TableHitTestInfo hitInfo = bomTable.HitTest(entRes.PickedPoint, Vector3d.ZAxis);
                           if (hitInfo.Type == TableHitTestType.Cell)
                           {
                              if (bomTable.RowType(hitInfo.Row) != RowType.DataRow)
                              {
                                 m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_Not_Data_Row);
                              }
                              else
                              {
                                 bomRows.Add(hitInfo.Row);
                              }
                           }
                        }
                        else
                        {
                           for (int row = 0; row < bomTable.Rows.Count; row++)
                           {
                              if (bomTable.RowType(row) == RowType.DataRow)
                              {
                                 bomRows.Add(row);
                              }
                           }
                        }

                     }

                     xAct.Commit();
                  }

                  // The loop ends only once at least one data row was collected.
                  if (bomRows.Count > 0)
                  {
                     break;
                  }
               }
            }

            if (bomRows.Count == 0)
            {
               return;
            }

            // Stays 0 when no header cell reads "ID", so the first column is used.
            int idColumn = 0;
            using (OpenCloseTransaction xAct = acDatabase.TransactionManager.StartOpenCloseTransaction())
            {
               Table table = xAct.GetObject(tableId, OpenMode.ForRead) as Table;
               if (table != null)
               {
                  for (int row = 0; row < table.Rows.Count; row++)
                  {
                     // Only the first header row is searched; the outer loop stops after it.
                     if (table.RowType(row) == RowType.HeaderRow)
                     {
                        for (int column = 0; column < table.Columns.Count; column++)
                        {
                           Cell cell = table.Cells[row, column];
                           if (cell != null && String.Compare("ID", cell.Value.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                           {
                              idColumn = column;
                              break;
                           }
                        }
                        break;
                     }
                  }
               }
               xAct.Commit();
            }

            // The table type is passed on to every placement; the value 3 gets special handling
            // below.
            int nTableType = annotateBOMView.GetBOMTableType(tableId);
            // The view used for placement can be replaced by a ChangeView choice, and the new view
            // is kept for all later rows.
            IDwgView lastBomDwgView = annotateBOMView;
            using (new Dwg2dCacheView())
            {
               // Keeps a model entity that appears in several rows from being annotated twice;
               // skipped entities are not recorded and can come up again.
               HashSet<MdObjectId> bomEntities = new HashSet<MdObjectId>();
               // The missing-style message is printed once per run.
               bool bFirstTimeNoStyle = true;

               foreach (int row in bomRows)
               {
                  string value = string.Empty;
                  using (OpenCloseTransaction xAct = acDatabase.TransactionManager.StartOpenCloseTransaction())
                  {
                     Table table = xAct.GetObject(tableId, OpenMode.ForRead) as Table;
                     if (table != null)
                     {
                        Cell idCell = table.Cells[row, idColumn];
                        if (idCell != null)
                        {
                           value = idCell.Value.ToString();

                           // Select the text row in the table
                           table.SubSelection = CellRange.Create(table, row, -1, row, -1);
                        }
                     }
                     xAct.Commit();
                  }

                  if (!String.IsNullOrEmpty(value))
                  {
                     List<MdObjectId> list = annotateBOMView.FindBOMEntities(value, tableId);
                     if (list != null && list.Count > 0)
                     {
                        if (nTableType == 3) // latest part
                        {
                           // If multiple annotations can't be generated for the same BOM entry, then place one annotation for the 
                           // part from the part table (use the pipe with largest cut length). Otherwise, place individual annotations
                           // as they are encountered.
                           MdObjectId partId = list[0];
                           DataLinks.DataLinksManager DLManager = null;
                           P3dProjectParts.PipingProject pipingProject = (P3dProjectParts.PipingProject)PlantApplication.CurrentProject.ProjectParts["Piping"];
                           if (null != pipingProject)
                           {
                              DLManager = pipingProject.DataLinksManager;
                           }
                           if (null != DLManager)
                           {
                              // Among Pipe and PipeBend entries the one with the largest parsable
                              // CutLength is kept. For example, cut lengths 120, 300 and 250 keep
                              // the entity with 300. If none qualifies, the first entry in the
                              // list stays.
                              double maxCutLength = -1;
                              foreach (MdObjectId id in list)
                              {
                                 try
                                 {
                                    string className = DLManager.GetObjectClassname(id.PrjObjectId);
                                    if (String.Compare(className, "Pipe", StringComparison.OrdinalIgnoreCase) != 0 &&   // IID_TI_66551/66552
                                        String.Compare(className, "PipeBend", StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                       continue;
                                    }

                                    StringCollection attribs = new StringCollection();
                                    attribs.Add("CutLength");
                                    // Asks for a single property, so only the first returned value
                                    // is read.
                                    StringCollection attribVals = DLManager.GetProperties(id.PrjObjectId, attribs, true);
                                    Double dblVal;
                                    // Values that do not parse as numbers are ignored, and any
                                    // exception on one entry skips only that entry.
                                    if (Double.TryParse(attribVals[0], out dblVal) &&
                                        dblVal > maxCutLength)
                                    {
                                       maxCutLength = dblVal;
                                       partId = id;
                                    }
                                 }
                                 catch
                                 {
                                 }
                              }
                           }

                           // The list is cut down to one entity, so the loop below places at most
                           // one annotation for this row.
                           list.Clear();
                           list.Add(partId);
                        }

                        foreach (MdObjectId mId in list)
                        {
                           if (!bomEntities.Contains(mId))
                           {
                              // Each entity gets its own BOM style from the nearest class that has
                              // one; entities without one are skipped.
                              string bomStyleName = GetBOMAnnotationStyle(mId);
                              if (String.IsNullOrEmpty(bomStyleName))
                              {
                                 if (bFirstTimeNoStyle)
                                 {
                                    bFirstTimeNoStyle = false;
                                    m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_No_BOM_Style);
                                 }
                                 continue;
                              }

                              MdObjectId oId = mId;
                              // The id is passed by ref and kept in oId, so a later view change
                              // uses the same value.
                              ObjectId entityId = lastBomDwgView.GetDwgRepresentation(ref oId);
                              if (entityId.IsNull)
                              {
                                 m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_No_Ortho_Entity);
                                 continue;
                              }

                              // Repeats placement for the same entity until it is placed or
                              // skipped, the command is cancelled, or ChangeView supplies a view;
                              // returning here also ends all remaining rows.
                              while (true)
                              {
                                 bool bChangeView = false;
                                 bool bSkipped = false;
                                 if (PlaceAnnotation(sheet, entityId, mId, bomStyleName, lastBomDwgView.ViewportId, true, nTableType, out bChangeView, out bSkipped))
                                 {
                                    if (!bSkipped)
                                    {
                                       bomEntities.Add(mId);
                                    }
                                    break;
                                 }
                                 else if (!bChangeView)
                                 {
                                    // User canceled command
                                    return;
                                 }
                                 else // Change view
                                 {
                                    double viewHeight = 0;
                                    double viewWidth = 0;
                                    double viewRotation = 0;
                                    Point3d viewCenter = Point3d.Origin;
                                    ObjectId newViewportId = ObjectId.Null;
                                    // If no viewport is chosen, the chosen view is the same, or
                                    // the entity has no drawing in the new view, the loop retries
                                    // with the current view and entity.
                                    if (UIUtils.GetExistingViewport(out newViewportId, out viewHeight, out viewWidth, out viewRotation, out viewCenter, UIUtils.EditType.Edit))
                                    {
                                       if (!newViewportId.IsNull)
                                       {
                                          IDwgView newBOMDwgView = sheet.GetView(newViewportId);
                                          if (newBOMDwgView == null)
                                          {
                                             m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
                                             // Try again...
                                          }
                                          else if (newBOMDwgView != lastBomDwgView)
                                          {
                                             ObjectId newEntityId = newBOMDwgView.GetDwgRepresentation(ref oId);

                                             if (newEntityId.IsNull)
                                             {
                                                m_orthoDocEditor.WriteMessage("\n" + LocalResources.IDS_Msg_Annotation_No_Ortho_Entity);
                                                // Try again...
                                             }
                                             else
                                             {
                                                // The new view replaces the old one for this entity
                                                // and for every later row.
                                                lastBomDwgView = newBOMDwgView;
                                                entityId = newEntityId;
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         catch(System.Exception )
         {
         }
         finally
         {
            // Runs even after a cancel or an exception, so the row highlight never outlives the
            // command; errors here are ignored.
            if (!tableId.IsNull)
            {
               try
               {
                  using (OpenCloseTransaction xAct = acDatabase.TransactionManager.StartOpenCloseTransaction())
                  {
                     Table table = xAct.GetObject(tableId, OpenMode.ForRead) as Table;
                     if (table != null)
                     {
                        table.ClearSubSelection();
                     }
                     xAct.Commit();
                  }
               }
               catch
               {
               }
            }
         }
      }

      /// <summary>
      /// Searches the sheet's views in index order and returns the first one whose BOM tables
      /// include tableId, or null when no view owns it.
      /// </summary>
      private IDwgView FindBOMView(IDwgSheet sheet, ObjectId tableId)
      {
         for (uint index = 0; index < sheet.NumViews; index++)
         {
            IDwgView bomDwgView = sheet.GetView(index);
            if (bomDwgView != null)
            {
               List<ObjectId> childrenBomTables = bomDwgView.BOMTableIds;
               if (childrenBomTables != null)
               {
                  foreach (ObjectId childTableId in childrenBomTables)
                  {
                     if (childTableId == tableId)
                     {
                        return bomDwgView;
                     }
                  }
               }
            }
         }
         return null;
      }

   #endregion
   }
}
