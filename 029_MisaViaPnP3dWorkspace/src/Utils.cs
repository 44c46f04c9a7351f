/*
 * Static helpers shared by the ribbon code. SendStringToExecute logs a command run from the ribbon
 * or application menu, prefixes it with two control characters when asked, and sends it to the
 * command line; its shorter overloads fill in default flags. The ConvertTo… methods turn GDI icons
 * and bitmaps into WPF bitmap sources at 16, 32 or native size. The IsCurrentDrawing… family
 * checks whether the active drawing is registered in a named project part. The rest are small
 * numeric, registry, system variable and theme helpers.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using Orth = Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using P3dUI = Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    /// <summary>
    /// Utils class supporting "PNP" Ribbon 
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Unit and symbol strings for display; VerySmallDouble is the tolerance used by
        /// IsDoubleEqual.
        /// </summary>
        public const string strDegreeSignal = "°";
        public const string strUnitInch = "\"";
        public const string strUnitMetric = "mm";
        public const double VerySmallDouble = 0.000000001;
        
        /// <summary>
        /// Frees the GDI bitmap handles that the ConvertTo… methods obtain from GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr handle);

        /// <summary>
        /// Enum to define what ribbon dock state the palette is in
        /// </summary>
        public enum RibbonDock
        {
            /// <summary>
            /// Names must match the ribbon palette DockState names, because SendStringToExecute
            /// converts between them with Enum.Parse on the name.
            /// </summary>
            Top, Left, Right, Bottom, Floating
        }

        public enum SenderType
        {
            /// <summary>
            /// Chooses which logging call SendStringToExecute makes; any value other than these two
            /// logs nothing.
            /// </summary>
            Ribbon = 0,
            ApplicationMenu = 1 
        }

        /// <summary>
        /// Overload of SendStringToExecute for Ribbon calls.
        /// </summary>
        /// <param name="sMacro"></param>
        public static void SendStringToExecute(string sMacro, string id, SenderType sender)
        {
            // Defaults: echo the command, cancel the current one, do not restore the selection,
            // treat it as a menu macro, use no panel name, and run asynchronously.
            SendStringToExecute(sMacro, true, true, false, true, null, id, sender, false);
        }

        /// <summary>
        /// Overload of SendStringToExecute for Ribbon calls.
        /// </summary>
        /// <param name="sMacro"></param>
        /// <param name="bCancelCurrentCmd"></param>
        /// <param name="bRestoreSelection"></param>
        /// <param name="bMenuMacro"></param>
        public static void SendStringToExecute(string sMacro, bool echoCommand, bool bCancelCurrentCmd, bool bRestoreSelection, bool bMenuMacro, string id, SenderType sender, bool bSynchronous)
        {
            // Forwards with a null panel name, so the ribbon log records an empty panel.
            SendStringToExecute(sMacro, echoCommand, bCancelCurrentCmd, bRestoreSelection, bMenuMacro, null, id, sender, bSynchronous);
        }

        public static void SendStringToExecute(string sMacro, bool echoCommand, bool bCancelCurrentCmd, bool bRestoreSelection, bool bMenuMacro, string sPanelName, string id, SenderType sender, bool bSynchronous)
        {
            // An empty macro or a missing active document ends the call with nothing logged or
            // run.
            if (string.IsNullOrEmpty(sMacro))
                return;

            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument == null)
                return;

            // We need to log this command for diagnostics
            if (RibbonServices.RibbonPaletteSet != null && RibbonServices.RibbonPaletteSet.RibbonControl != null)
            { 
                RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
                string activeTabName = "";
                // Enum.Parse throws if the dock state name has no RibbonDock counterpart.
                RibbonDock ribbonDockPosition = (RibbonDock)Enum.Parse(typeof(RibbonDock), RibbonServices.RibbonPaletteSet.DockState.ToString());
                int dockPosition = 0;
                // Left, Top, Right and Bottom map to 1 to 4; Floating keeps 0.
                switch (ribbonDockPosition)
                {
                    case RibbonDock.Left: dockPosition = 1; break;
                    case RibbonDock.Top: dockPosition = 2; break;
                    case RibbonDock.Right: dockPosition = 3; break;
                    case RibbonDock.Bottom: dockPosition = 4; break;
                }

                // With no active tab, the log gets an empty title.
                if (ribbonControl.ActiveTab != null)
                    activeTabName = ribbonControl.ActiveTab.Title;

                if (sender == SenderType.Ribbon)
                {
                    CipUtils.Instance().LogRibbonItemCommandExecute(sMacro, activeTabName, sPanelName != null ? sPanelName : "", 
                                                                    bMenuMacro, dockPosition, null);
                }
                else if (sender == SenderType.ApplicationMenu)
                {
                    CipUtils.Instance().LogApplicationMenuCommandExecute(id, sMacro,null);
                }
            }

            string appendMacro = sMacro;
            // Indexing the first character is valid because empty macros returned above. Two
            // character-3 codes go in front unless the macro starts with a quote, an asterisk or
            // that character, or contains "^C" anywhere. So "LINE " is prefixed, while "'ZOOM "
            // and "^C^CLINE " are not.
            if (bCancelCurrentCmd && appendMacro[0] != '\'' && appendMacro[0] != '*' && appendMacro[0] != ((char)3) && sMacro.IndexOf("^C", StringComparison.Ordinal) < 0)
            {
                appendMacro = String.Format("{0}{1}{2}", Convert.ToChar(3), Convert.ToChar(3), appendMacro);
            }

            try
            {
                // echoCommand is passed negated to Do_Cmd; AutoCAD runtime exceptions are
                // swallowed, so a failed send returns silently.
                Autodesk.AutoCAD.Internal.Utils.Do_Cmd(appendMacro, bRestoreSelection, bMenuMacro, !echoCommand, bSynchronous);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Converts an icon to a bitmapsource.
        /// </summary>
        /// <param name="iconSrc">Source icon.</param>
        /// <returns>BitmapSource</returns>
        public static System.Windows.Media.Imaging.BitmapSource ConvertToBitmapSource(Icon iconSrc)
        {
            // Goes from icon to bitmap to GDI handle; a zero handle returns null.
            IntPtr hBitmap = iconSrc.ToBitmap().GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            // Scaled to 16 by 16 pixels; the ConvertToAny… overloads keep the source size, and
            // ConvertTo32… use 32 by 32.
            System.Windows.Media.Imaging.BitmapSource bitmapSrc =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(16, 16));

            // GetHbitmap hands the caller a GDI object, which is deleted once the WPF source has
            // been built.
            DeleteObject(hBitmap);
            
            return bitmapSrc;
        }

        public static System.Windows.Media.Imaging.BitmapSource ConvertToBitmapSource(Bitmap bitmapSrc)
        {
            // Same steps as the icon overload, starting from the bitmap directly.
            IntPtr hBitmap = bitmapSrc.GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(16, 16));

            DeleteObject(hBitmap);

            return bitmapSource;
        }

        public static System.Windows.Media.Imaging.BitmapSource ConvertToAnyBitmapSource(Bitmap bitmapSrc)
        {
            IntPtr hBitmap = bitmapSrc.GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);

            return bitmapSource;
        }

        public static System.Windows.Media.Imaging.BitmapSource ConvertToAnyBitmapSource(Icon iconSrc)
        {
            IntPtr hBitmap = iconSrc.ToBitmap().GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);

            return bitmapSource;
        }

        public static System.Windows.Media.Imaging.BitmapSource ConvertTo32BitmapSource(Bitmap bitmapSrc)
        {
            IntPtr hBitmap = bitmapSrc.GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(32, 32));

            DeleteObject(hBitmap);

            return bitmapSource;
        }

        public static System.Windows.Media.Imaging.BitmapSource ConvertTo32BitmapSource(Icon iconSrc)
        {
            IntPtr hBitmap = iconSrc.ToBitmap().GetHbitmap();
            if (hBitmap == IntPtr.Zero)
            {
                return null;
            }

            System.Windows.Media.Imaging.BitmapSource bitmapSource =
            System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            hBitmap,
            IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(32, 32));

            DeleteObject(hBitmap);

            return bitmapSource;
        }

        public static Autodesk.Windows.Media.AdaptiveBitmap CreateAdaptiveBitmap(string ImageName)
        {
            // Resolves ImageName inside the Images folder of the PnP3dWorkspace assembly through a
            // pack URI, so "x.png" names Images/x.png there.
            return new Autodesk.Windows.Media.AdaptiveBitmap(new Uri(string.Format("pack://application:,,,/PnP3dWorkspace;component/Images/{0}", ImageName)));
        }
        /// <summary>
        /// Filter non numbers characters 
        /// </summary>
        /// <param name="inputStr">The input string.</param> 
        /// <returns>The string containing only numbers or "".</returns> 
        public static string FilterInputStrToNumber(string inputStr)
        {
            // input string containing only number. 
            string str = "";
            // Keeps the characters for which Char.IsNumber is true, in order, so "12a3.5" gives
            // "1235". Char.IsNumber also accepts non-ASCII numeric characters such as
            // superscripts. A null input throws when the loop starts, and input with no digits
            // returns "".
            foreach (char part in inputStr)
            {
                if (Char.IsNumber(part))
                    str += part;
            }
            return str;
        }

        /// <summary>
        /// Set the double value precision according to the system variable LUPREC.
        /// </summary>
        /// <param name="dValue">The source value.</param> 
        /// <returns>The value with special precision.</returns> 
        public static double SetPrecision(double dValue)
        {
            // LUPREC is read as a 16-bit value and used as the number of decimal places: with
            // LUPREC 2, 3.14159 becomes 3.14. Math.Round uses round-half-to-even by default.
            Int16 iPrecision = (Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC");
            return System.Math.Round(dValue, iPrecision);
        }

        public static bool IsDoubleEqual (double dValue1, double dValue2)
        {
            // Strict less-than: values that differ by 1e-9 or more are unequal, while 0.1 + 0.2
            // and 0.3 compare equal.
            if (System.Math.Abs(dValue1 - dValue2) < VerySmallDouble)
            {
                return true;
            }
            return false;
        }

        public static P3dUI.UISettings.ProjectUnit GetProjectUnitType()
        {
            // A fresh UISettings is created on each call to read the unit.
            P3dUI.UISettings uisettings = new P3dUI.UISettings();
            return uisettings.GetProjectUnit();
        }

        public static bool IsCurrentDrawingBelongToProjectPart(string part)
        {
            // A missing link anywhere in the chain gives false: document, database, current
            // project, project part or data links manager. A part that is not loaded also gives
            // false.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
              return false;

            Database db = doc.Database;
            if (db == null)
                return false;

            Autodesk.ProcessPower.ProjectManager.PlantProject plantProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
            if (plantProject == null)
                return false;

            // part is a project part key such as "piping", "pnid", "ortho", "iso" or "misc", as
            // the callers below pass.
            Autodesk.ProcessPower.ProjectManager.Project projPart = plantProject.ProjectParts[part];
            if (projPart == null || !projPart.Isloaded())
              return false;

            Autodesk.ProcessPower.DataLinks.DataLinksManager dataLinkMgr = projPart.DataLinksManager;

            if (dataLinkMgr == null)
                return false;

            // The result is true only when the data links manager returns an id greater than zero
            // for the active database.
            return dataLinkMgr.GetDrawingId(db) > 0;
        }

        public static bool IsCurrentDrawingPiping()
        {
            return IsCurrentDrawingBelongToProjectPart("piping");
        }

        public static bool IsCurrentDrawingPID()
        {
            return IsCurrentDrawingBelongToProjectPart("pnid");
        }

        public static bool IsCurrentDrawingNotPiping()
        {
            // Checks four parts with short-circuit ||, stopping at the first match. A drawing in
            // none of them, or with no project at all, gives false, so this is not simply the
            // negation of IsCurrentDrawingPiping.
            return IsCurrentDrawingBelongToProjectPart("ortho") ||
                IsCurrentDrawingBelongToProjectPart("pnid") ||
                IsCurrentDrawingBelongToProjectPart("iso") ||
                IsCurrentDrawingBelongToProjectPart("misc");
        }

        public static bool IsCurrentDWGPipingOrPID()
        {
            return IsCurrentDrawingPiping() || IsCurrentDrawingPID();
        }

        // Check if current session has at least a drawing loaded.
        //It's not always true when current session empties at runtime.
        public static bool IsZeroDoc()
        {
            DocumentCollection docMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            
            // Returns true when the document manager is missing, holds no documents, or there is
            // no working database.
            if (docMgr !=null && docMgr.Count >0 && HostApplicationServices.WorkingDatabase != null)
                {
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Get greatest common divisor of two numbers
        /// </summary>
        /// <param name="num1"></param>
        /// <param name="num2"></param>
        /// <returns></returns>
        public static int GetGreatestCommonDivisor(int num1, int num2)
        {
            // A zero argument returns the absolute value of the other, so (0, 0) gives 0.
            if (num1 == 0)
            {
                return Math.Abs(num2);
            }
            if (num2 == 0)
            {
                return Math.Abs(num1);
            }
            //if num1 < num2 swap
            int tempNum = 0;
            // Swapping puts the larger value first. Trace for (12, 18): swap to 18 and 12, 18 % 12
            // = 6, then 12 % 6 = 0, so 6 is returned.
            if (num1 < num2)
            {
                tempNum = num1;
                num1 = num2;
                num2 = tempNum;
            }
            //greatest common divisor
            tempNum = num1 % num2;
            while (tempNum != 0)
            {
                num1 = num2;
                num2 = tempNum;
                tempNum = num1 % num2;
            }
            // Math.Abs keeps the result non-negative for negative inputs: (-4, 6) gives 2.
            return Math.Abs(num2);
        }

        public static bool IsInBlockEditor()
        {
            bool isInBlkEditor = false;
            try
            {
                // True only when BLOCKEDITOR reads 1; a failed read or cast leaves the result
                // false.
                isInBlkEditor = ((Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BLOCKEDITOR") == 1);
            }
            catch
            {
                //Do nothing
            }

            return isInBlkEditor;
        }

        public static object ReadProperty(RegistryKey rootKey, string subKey, string name, object value)
        {
            RegistryKey optKey = rootKey;
            try
            {
                // A sub key is opened only when both subKey and rootKey are non-null. If
                // OpenSubKey returns null, no value is read and the default is returned.
                if (subKey != null && optKey != null)
                {
                    optKey = rootKey.OpenSubKey(subKey);
                }

                Object ret = null;
                if (optKey != null)
                {
                    ret = optKey.GetValue(name, value);
                }
                // With a null default, the raw value is returned as stored.
                if (value == null)
                {
                    return ret;
                }

                string retValue = ret as string;
                // A non-string result is returned unchanged, or the default when nothing was read.
                if (retValue == null)
                {
                    return (ret == null ? value : ret);
                }

                // A string is converted to the default's type using the invariant culture: with
                // default 5 (an int) and stored "12", the result is the int 12.
                return System.ComponentModel.TypeDescriptor.GetConverter(value.GetType()).ConvertFromInvariantString(retValue);
            }
            finally
            {
                // Only a key opened here is closed; the caller's rootKey stays open.
                if (optKey != rootKey && optKey != null)
                {
                    optKey.Close();
                }
            }
        }

        public static bool IsDarkTheme()
        {
            // A ColorTheme of 0 counts as dark; the cast requires the variable to be stored as a
            // short.
            return ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ColorTheme") == 0);
        }
    }
}
