/*
 * Keeps three things in step: the ribbon's ortho view choice, the shared UISettings.OrthoView name
 * and the face highlight on the ortho cube. Nothing is wired in the constructor. Once the control
 * raises Initialized, it listens to its own "Current" changes, to settings changes and to the
 * ORTHOEDITOR system variable. When a user picks an item, the item's menu macro ID is turned into
 * a global view name, stored in settings, shown on the cube and pushed to the viewport. When
 * settings or the editor state change, the stored name goes the other way, from view name to macro
 * ID to ribbon item. Two parallel if-chains do the mapping, and item 0 is the fallback.
 */
using System;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using MisaVia.PnP3dWorkspace.Properties;
using Autodesk.Windows;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;

using System.Windows.Controls;

using System.Windows;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPSettings;
using Autodesk.ProcessPower.P3dUI.Commands;
using System.Windows.Forms;

namespace MisaVia.PnP3dWorkspace
{
   /// <summary>
   /// Class: OrthoViewTypeRibbonSplitButton
   /// Description: This Class implemented for the View dwg for Click option
   /// </summary>
   public class OrthoViewTypeRibbonSplitButton : RibbonSplitButton
   {
      /// <summary>
      /// Chraracter macro for all View types
      /// </summary>
      private static string strOrthoViewTopMenuMacroID = "MM_ORTHO_CUBE_VIEW_TOP";
      /// <summary>
      /// Each ID must equal, ignoring case, the MenuMacroId of one child RibbonCommandButton, or
      /// FindItemFromViewName cannot select that view and falls back to the first item.
      /// GetViewNameByItem and GetMenuMacroID must list the same IDs.
      /// </summary>
      private static string strOrthoViewBottomMenuMacroID = "MM_ORTHO_CUBE_VIEW_BOTTOM";
      private static string strOrthoViewLeftMenuMacroID = "MM_ORTHO_CUBE_VIEW_LEFT";
      private static string strOrthoViewRightMenuMacroID = "MM_ORTHO_CUBE_VIEW_RIGHT";
      private static string strOrthoViewFrontMenuMacroID = "MM_ORTHO_CUBE_VIEW_FRONT";
      private static string strOrthoViewBackMenuMacroID = "MM_ORTHO_CUBE_VIEW_BACK";
      private static string strOrthoViewNWMenuMacroID = "MM_ORTHO_CUBE_VIEW_NWISOMETRIC";
      private static string strOrthoViewNEMenuMacroID = "MM_ORTHO_CUBE_VIEW_NEISOMETRIC";
      private static string strOrthoViewSWMenuMacroID = "MM_ORTHO_CUBE_VIEW_SWISOMETRIC";
      private static string strOrthoViewSEMenuMacroID = "MM_ORTHO_CUBE_VIEW_SEISOMETRIC";
      /// <summary>
      /// Maps to UIUtils.s_CurrentView, the one entry that is not a fixed orthographic or isometric
      /// direction.
      /// </summary>
      private static string strOrthoViewCurrentMenuMacroID = "MM_ORTHO_CUBE_VIEW_CURRENT_VIEW";
      /// <summary>
      /// Per-instance settings object: OrthoView is read and written here, and OnSettingChanged
      /// reports changes made to it.
      /// </summary>
      Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();

      /// <summary>
      /// Constructor: OrthoViewTypeRibbonSplitButton
      /// </summary>
      public OrthoViewTypeRibbonSplitButton()
      {
         // Event subscriptions and the first selection from settings happen only when Initialized
         // fires, so the child Items are in place before FindItemFromViewName indexes them.
         Initialized += OrthoViewTypeRibbonSplitButton_Initialized;
      }

      /// <summary>
      /// Event Method: OrthoViewTypeRibbonSplitButton_Initialized
      /// Description: 
      /// This event is registered with System Variable: ORTHOEDITOR
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void OrthoViewTypeRibbonSplitButton_Initialized(object sender, EventArgs e)
      {
         // register the event handle.
         this.PropertyChanged += new PropertyChangedEventHandler(OrthoViewTypeRibbonSplitButton_PropertyChanged);

         // register the settings change event
         settings.OnSettingChanged += new Autodesk.ProcessPower.P3dUI.UISettings.SettingChangedEventHandler(settings_OnSettingChanged);


         // register SystemVariable: ORTHOEDITOR
         acApp.UIBindings.SystemVariables["ORTHOEDITOR"].PropertyChanged += new PropertyChangedEventHandler(OrthoEditor_PropertyChanged);

         // update the UI Control
         this.Current = FindItemFromViewName(settings.OrthoView);
      }

      /// <summary>
      /// Event Method: settings_OnSettingChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="type"></param>
      void settings_OnSettingChanged(object sender, Autodesk.ProcessPower.P3dUI.UISettings.SettingType type)
      {
         // check the ORTHOEDITOR  ( >= 1) and Setting type
         if ((short)acApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value >= 1 && type == Autodesk.ProcessPower.P3dUI.UISettings.SettingType.OrthoView)
         {
            //Update the RibbonSplitButton
            this.Current = FindItemFromViewName(settings.OrthoView);
         }
      }

      /// <summary>
      /// Event Method: OrthoViewTypeRibbonSplitButton_PropertyChanged
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void OrthoViewTypeRibbonSplitButton_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // check the property to update the control
         if (e.PropertyName != "Current") return;

         // Returns an empty string if Current is null, is not a command button, or has an unknown
         // macro ID, and that empty name is then stored as the OrthoView setting.
         string strView = GetViewNameByItem(Current);
         settings.OrthoView = strView;
         // Update the ortho Cube
         SetView();

         // Runs even when SetView returned early because there is no ortho view or cube.
         OrthoUtils.UpdateViewPortData();
      }

      /// <summary>
      /// Event Method: OrthoEditor_PropertyChanged
      /// Description: This is the Event handle to check the System variable: ORTHOEDITOR 
      /// to updete the Control status
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      void OrthoEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // check the ORTHOEDITOR  ( >= 1)
         if ((short)acApp.UIBindings.SystemVariables["ORTHOEDITOR"].Value >= 1)
         {
            // Null when there is no ortho view; the stored setting is then used unchanged to pick
            // the item.
            Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
            if (null != orthoview)
            {
               if (orthoview.IsEditingView)
               {
                  Autodesk.ProcessPower.Drawings2d.IDwgViewDef viewDef = orthoview.CurrentEditingViewDef;
                  if (null != viewDef)
                  {
                     // While an existing view is being edited, that view definition's type
                     // replaces the stored setting, so the button shows the edited view's
                     // direction rather than the last choice.
                     settings.OrthoView = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.GetGlobalViewName(viewDef.ViewType);
                  }
               }

            }
            //Update the RibbonSplitButton
            this.Current = FindItemFromViewName(settings.OrthoView);
            // SetView runs here as well, because enabling the editor can find a view that is being
            // edited with KeepViewSize set, which must disable the button.
            SetView();
         }
      }

      /// <summary>
      /// Method: SetView
      /// Description: This method update the ortho cube box by clicking the view type.
      /// </summary>
      private void SetView()
      {
         // Enabled first, so every early return below leaves the button usable; only the final
         // editing check turns it off.
         this.IsEnabled = true;
         Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoView orthoview = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.Commands.OrthoView;
         if (null == orthoview)
         {
            return;
         }
         Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.PlantOrthoCube orthoCube =  orthoview.OrthoCube;
         if ( orthoCube == null )
         {
            return;
         }
         string strView = GetViewNameByItem(Current);
         // Converts the item's global view name back to a view type so the cube can colour the
         // matching face. An empty name from an unknown item is passed through as it is.
         orthoCube.SetOrthoViewFaceColor(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.GetViewTypeFromName(strView));
         // When an existing view is edited with its size kept, the direction is locked by
         // disabling the whole split button.
         if ( orthoview.IsEditingView && orthoview.KeepViewSize)
         {
            this.IsEnabled = false;
         }
      }

      /// <summary>
      /// Method: FindItemFromViewName
      /// </summary>
      /// <param name="globalViewTypeName"></param>
      /// <returns></returns>
      private RibbonItem FindItemFromViewName(string globalViewTypeName)
      {
         // A missing view name selects the first item as a default.
         if (String.IsNullOrEmpty(globalViewTypeName))
         {
            return Items[0];
         }
         // GetMenuMacroID returns null for a name it does not know, which also leads to Items[0].
         string strMenuMacroID = GetMenuMacroID(globalViewTypeName);
         if ( String.IsNullOrEmpty(strMenuMacroID))
         {
            return Items[0];
         }
         // Items that are not RibbonCommandButton, or that have no macro ID, are skipped. The
         // first item whose ID matches, ignoring case, is returned.
         foreach (RibbonItem item in Items)
         {
            RibbonCommandButton ribbonbutton = item as RibbonCommandButton;
            if ( null != ribbonbutton)
            {
               string strCurMenuMacroId = ribbonbutton.MenuMacroId;
               if (!String.IsNullOrEmpty(strCurMenuMacroId) && String.Compare(strMenuMacroID, strCurMenuMacroId, StringComparison.OrdinalIgnoreCase) == 0)
               {
                  return item;
               }
            }
         }
         // No child carries the mapped macro ID, so the first item is used.
         return Items[0];
      }

      /// <summary>
      /// Method: GetViewNameByItem
      /// Description: This method returns the View Name by Item's MenuMacro
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      private string GetViewNameByItem(RibbonItem item)
      {
         // Example: a button whose MenuMacroId is "mm_ortho_cube_view_top" gives
         // UIUtils.s_TopView, because every comparison below is ordinal and ignores case.
         if ( null == item)
         {
            return string.Empty;
         }
         RibbonCommandButton ribbonbutton = item as RibbonCommandButton;
         if (null == ribbonbutton)
         {
            return string.Empty;
         }
         string strMenuMacroID = ribbonbutton.MenuMacroId;
         if (String.IsNullOrEmpty(strMenuMacroID))
         {
            return string.Empty;
         }
         // Stays empty when no branch matches, so unknown items give the same result as a null
         // item.
         string strGlobalViewType = string.Empty;
         if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewTopMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_TopView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewBottomMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_BottomView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewFrontMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_FrontView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewBackMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_BackView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewLeftMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_LeftView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewRightMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_RightView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewNWMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_NWView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewNEMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_NEView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewSWMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_SWView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewSEMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_SEView;
         }
         else if (String.Compare(OrthoViewTypeRibbonSplitButton.strOrthoViewCurrentMenuMacroID, strMenuMacroID, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strGlobalViewType = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_CurrentView;
         }
         return strGlobalViewType;
      }

      /// <summary>
      /// Method: GetMenuMacroID
      /// Description: This method returns the Menu MacroID by View name.
      /// </summary>
      /// <param name="globalViewTypeName"></param>
      /// <returns></returns>
      string GetMenuMacroID(string globalViewTypeName)
      {
         // Starts as null rather than empty, so an unmatched name returns null. Callers test the
         // result with String.IsNullOrEmpty.
         string strMenuMacroID = null;
         if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_TopView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewTopMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_BottomView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewBottomMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_FrontView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewFrontMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_BackView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewBackMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_LeftView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewLeftMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_RightView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewRightMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_NWView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewNWMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_NEView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewNEMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_SWView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewSWMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_SEView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewSEMenuMacroID;
         }
         else if (String.Compare(Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.UIUtils.s_CurrentView, globalViewTypeName, StringComparison.OrdinalIgnoreCase) == 0)
         {
            strMenuMacroID = OrthoViewTypeRibbonSplitButton.strOrthoViewCurrentMenuMacroID;
         }
         return strMenuMacroID;
      }
   }
}
