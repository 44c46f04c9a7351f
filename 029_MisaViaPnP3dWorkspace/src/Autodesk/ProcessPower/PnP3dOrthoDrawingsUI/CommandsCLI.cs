/*
 * Drives a command-line version of the ortho view creation dialog. -PLANTORTHOCREATE starts a
 * PlantOrthoView, cancels whatever is running and queues -PLANTORTHOCREATECLIRUN, which opens a
 * top-level keyword menu. Nested keyword loops edit the view name, direction and scale held in a
 * fresh UISettings, and the boundary cube held in the shared PnPRibbonUI.orthoCubeControls.
 * Leaving the menu hooks CommandEnded or CommandCancelled. Those handlers wait for the next Idle
 * event and only then run the create or cancel command of a new OrthoCommands.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using MisaVia.PnP3dWorkspace;
using Autodesk.ProcessPower.P3dUI;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	public class CommandsCLI
	{
		/// <summary>
		/// Prompts for one number with the current value as default, accepting zero, negatives and
		/// an empty reply. An OK status returns the entered value. Any other status, such as a
		/// cancel, hands back devValue, so callers can compare the result with the old value to see
		/// whether anything changed.
		/// </summary>
		public static double PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(Editor m_Editor, string menuStr, double devValue)
		{
			PromptDoubleOptions doOpt = new PromptDoubleOptions(menuStr);
			doOpt.DefaultValue = devValue;
			doOpt.AllowNone = true;
			doOpt.AllowNegative = true;
			doOpt.AllowZero = true;
			PromptDoubleResult doRes = m_Editor.GetDouble(doOpt);
			if (doRes.Status == PromptStatus.OK)
			{
				if (doRes.Value != devValue)
				{
					return doRes.Value;
				}
			}
			return devValue;
		}

		/// <summary>
		/// Asks for the lower-left corner, showing the current LowerX, LowerY and LowerZ in angle
		/// brackets. A picked or typed point replaces all three coordinates together. A cancel or
		/// empty reply leaves them as they are.
		/// </summary>
		public static void PlantOrthoViewCLIrunBoundaryGeometryCorner(Editor m_Editor, string bogLoCStr, OrthoCubeTextBoxData orthoCubeControls)
		{
			// Corner (Lower Left)
			double dLowerXPos = orthoCubeControls.LowerX;
			double dLowerYPos = orthoCubeControls.LowerY;
			double dLowerZPos = orthoCubeControls.LowerZ;

			PromptPointOptions prOpt = new PromptPointOptions(string.Format("{0} <{1},{2},{3}>", bogLoCStr, dLowerXPos, dLowerYPos, dLowerZPos));
			prOpt.AllowNone = true;

			PromptPointResult prRes = m_Editor.GetPoint(prOpt);

			if (prRes.Status == PromptStatus.OK)
			{
				var pt = prRes.Value;
				if (pt.X != dLowerXPos || pt.Y != dLowerYPos || pt.Z != dLowerZPos)
				{
					// The cube sizes stay unchanged, so moving the corner moves the whole box.
					orthoCubeControls.LowerX = pt.X;
					orthoCubeControls.LowerY = pt.Y;
					orthoCubeControls.LowerZ = pt.Z;
				}
			}
		}

		/// <summary>
		/// Asks for the upper-right point and turns it into sizes measured from the stored
		/// lower-left corner; the corner itself is not moved.
		/// </summary>
		public static void PlantOrthoViewCLIrunBoundaryGeometryBox(Editor m_Editor, string bogBoxStr, OrthoCubeTextBoxData orthoCubeControls)
		{
			// Box
			double dLowerXPos = orthoCubeControls.LowerX;
			double dLowerYPos = orthoCubeControls.LowerY;
			double dLowerZPos = orthoCubeControls.LowerZ;
			double dCubeLength = orthoCubeControls.CubeLength;
			double dCubeWidth = orthoCubeControls.CubeWidth;
			double dCubeHeight = orthoCubeControls.CubeHeight;

			// The default shown is corner plus sizes: a corner of (10,20,0) with length 100, width
			// 50 and height 30 shows <110,70,30>.
			PromptPointOptions prOpt = new PromptPointOptions(string.Format("{0} (Upper Right Point) <{1},{2},{3}>", bogBoxStr, dLowerXPos + dCubeLength, dLowerYPos + dCubeWidth, dLowerZPos + dCubeHeight));
			prOpt.AllowNone = true;
			prOpt.UseBasePoint = true;    // Set this to true to cause the point entered to be relative to this point.
			prOpt.BasePoint = new Point3d(dLowerXPos, dLowerYPos, dLowerZPos);

			PromptPointResult prRes = m_Editor.GetPoint(prOpt);

			if (prRes.Status == PromptStatus.OK)
			{


				Point3d uRPoint = prRes.Value;
				// Each size is the picked point minus the corner, so picking (110,70,30) against
				// (10,20,0) gives 100, 50 and 30. A coordinate smaller than the corner's gives a
				// negative size, which is stored as is.
				double dLen = uRPoint.X - dLowerXPos;
				double dWid = uRPoint.Y - dLowerYPos;
				double dHei = uRPoint.Z - dLowerZPos;
				if (dLen != dCubeLength || dWid != dCubeWidth || dHei != dCubeHeight)
				{
					orthoCubeControls.CubeLength = dLen;
					orthoCubeControls.CubeWidth = dWid;
					orthoCubeControls.CubeHeight = dHei;
				}

			}
		}


		/// <summary>
		/// Keyword loop for the boundary cube that writes every accepted edit straight into the
		/// shared orthoCubeControls object. It re-shows the menu after each edit and exits on any
		/// status other than OK.
		/// </summary>
		public static void PlantOrthoViewCLIrunBoundaryGeometry(Editor m_Editor, string bogStr)
		{
			// Boundary Geometry...
			OrthoCubeTextBoxData orthoCubeControls = PnPRibbonUI.orthoCubeControls;
			string strCor = "Corner (Lower Left)";

			string strLoX = "LowerX";
			string strLoY = "LowerY";
			string strLoZ = "LowerZ";

			string strBox = "Box";
			string strLen = "LEngth";
			string strWid = "Width";
			string strHei = "Height";

			while (true)
			{
				PromptKeywordOptions pkoCube = new PromptKeywordOptions(bogStr);
				// Global and local names drop the spaces, so the switch must use the space-free
				// form, e.g. "Corner(LowerLeft)". The spaced text is only the display name.
				pkoCube.Keywords.Add(strCor.Replace(" ", ""), strCor.Replace(" ", ""), strCor);
				pkoCube.Keywords.Add(strLoX.Replace(" ", ""), strLoX.Replace(" ", ""), strLoX);
				pkoCube.Keywords.Add(strLoY.Replace(" ", ""), strLoY.Replace(" ", ""), strLoY);
				pkoCube.Keywords.Add(strLoZ.Replace(" ", ""), strLoZ.Replace(" ", ""), strLoZ);
				pkoCube.Keywords.Add(strBox.Replace(" ", ""), strBox.Replace(" ", ""), strBox);
				pkoCube.Keywords.Add(strLen.Replace(" ", ""), strLen.Replace(" ", ""), strLen);
				pkoCube.Keywords.Add(strWid.Replace(" ", ""), strWid.Replace(" ", ""), strWid);
				pkoCube.Keywords.Add(strHei.Replace(" ", ""), strHei.Replace(" ", ""), strHei);
				pkoCube.AllowNone = true;

				// Call .NET API method.  
				PromptResult pr = m_Editor.GetKeywords(pkoCube);
				if (pr.Status != PromptStatus.OK)
					break;

				double devValue = 0.0;

				switch (pr.StringResult)
				{
					case "Corner(LowerLeft)":
						PlantOrthoViewCLIrunBoundaryGeometryCorner(m_Editor, strCor, orthoCubeControls);
						break;
					case "LowerX":
						double dLowerXPos = orthoCubeControls.LowerX;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strLoX, dLowerXPos);
						if (devValue != dLowerXPos)
						{
							orthoCubeControls.LowerX = devValue;
						}
						break;
					case "LowerY":
						double dLowerYPos = orthoCubeControls.LowerY;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strLoY, dLowerYPos);
						if (devValue != dLowerYPos)
						{
							orthoCubeControls.LowerY = devValue;
						}
						break;
					case "LowerZ":
						double dLowerZPos = orthoCubeControls.LowerZ;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strLoZ, dLowerZPos);
						if (devValue != dLowerZPos)
						{
							orthoCubeControls.LowerZ = devValue;
						}
						break;
					case "Box":
						PlantOrthoViewCLIrunBoundaryGeometryBox(m_Editor, strBox, orthoCubeControls);
						break;
					// Must match strLen exactly, mixed case included.
					case "LEngth":
						double dCubeLength = orthoCubeControls.CubeLength;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strLen, dCubeLength);
						if (devValue != dCubeLength)
						{
							orthoCubeControls.CubeLength = devValue;
						}
						break;
					case "Width":
						double dCubeWidth = orthoCubeControls.CubeWidth;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strWid, dCubeWidth);
						if (devValue != dCubeWidth)
						{
							orthoCubeControls.CubeWidth = devValue;
						}
						break;
					case "Height":
						double dCubeHeight = orthoCubeControls.CubeHeight;
						devValue = PlantOrthoViewCLIrunBoundaryGeometryDoubleInput(m_Editor, strHei, dCubeHeight);
						if (devValue != dCubeHeight)
						{
							orthoCubeControls.CubeHeight = devValue;
						}
						break;
					default:
						break;
				}

			}
		}

		/// <summary>
		/// Prompts with the current view name as default and stores the reply trimmed. A cancel
		/// keeps the old name.
		/// </summary>
		public static void PlantOrthoViewCLIrunGeneralName(Editor m_Editor, string genNamStr, Autodesk.ProcessPower.P3dUI.UISettings settings)
		{
			PromptStringOptions pStrOpts = new PromptStringOptions(string.Format("{0} <{1}>", genNamStr, settings.OrthoViewName));
			pStrOpts.DefaultValue = settings.OrthoViewName;
			PromptResult pStrRes = m_Editor.GetString(pStrOpts);
			if (pStrRes.Status == PromptStatus.OK)
			{
				settings.OrthoViewName = pStrRes.StringResult.Trim();
			}
		}

		/// <summary>
		/// Offers the eleven fixed view directions as keywords, with global names stripped of
		/// spaces and numbered local names such as "3." plus the third label. A new choice is
		/// stored and the menu shown again. Picking the view already set, or any status other than
		/// OK, ends the loop.
		/// </summary>
		public static void PlantOrthoViewCLIrunGeneralView(Editor m_Editor, string genVieStr, Autodesk.ProcessPower.P3dUI.UISettings settings)
		{
			while (true)
			{
				StringCollection strCls = new StringCollection();

				strCls.Add(UIUtils.s_TopView);
				strCls.Add(UIUtils.s_BottomView);
				strCls.Add(UIUtils.s_FrontView);
				strCls.Add(UIUtils.s_BackView);
				strCls.Add(UIUtils.s_LeftView);
				strCls.Add(UIUtils.s_RightView);
				strCls.Add(UIUtils.s_NWView);
				strCls.Add(UIUtils.s_NEView);
				strCls.Add(UIUtils.s_SWView);
				strCls.Add(UIUtils.s_SEView);
				strCls.Add(UIUtils.s_CurrentView);

				PromptKeywordOptions promptKeyOpts = new PromptKeywordOptions(string.Format("{0} <{1}>", genVieStr, settings.OrthoView));
				int count = 0;
				foreach (string s in strCls)
				{
					promptKeyOpts.Keywords.Add(s.Replace(" ", ""), string.Format("{0}.{1}", (count + 1).ToString(), s));
					count++;
				}
				promptKeyOpts.AllowNone = true;

				// Call .NET API method.  
				PromptResult promptKeyRes = m_Editor.GetKeywords(promptKeyOpts);
				if (promptKeyRes.Status != PromptStatus.OK)
					break;

				// The keyword is mapped through UIUtils.GetGlobalViewName first, so both the
				// case-sensitive ordinal comparison and settings.OrthoView use that mapped form.
				string orthoView = UIUtils.GetGlobalViewName(promptKeyRes.StringResult.Trim());

				// broke the dead loop of to run same view repeat
				// chages more than the view.
				if (System.String.Compare(orthoView, settings.OrthoView, StringComparison.Ordinal) == 0)
					break;

				settings.OrthoView = orthoView;
			}
		}

		/// <summary>
		/// Lists the entries of the ribbon scale combo as numbered keywords and copies the chosen
		/// entry into settings.OrthoScale and the combo's Name. It re-prompts after each choice and
		/// ends only on a status other than OK.
		/// </summary>
		public static void PlantOrthoViewCLIrunGeneralScale(Editor m_Editor, string genScaStr, Autodesk.ProcessPower.P3dUI.UISettings settings)
		{
			OrthoScaleCombo orthoScaleControl = PnPRibbonUI.orthoScaleControl;
			var sSLis = orthoScaleControl.ScaleList;
			while (true)
			{
				PromptKeywordOptions promptSca = new PromptKeywordOptions(string.Format("{0} <{1}>", genScaStr, settings.OrthoScale));
				for (int i = 0; i < sSLis.Count; i++)
				{
					// Builds the 1-based index, three dots, then the entry with "/" turned into
					// "\" and " = " into "=": "1/2 = 1" at index 0 becomes "1...1\2=1".
					var gloStr = string.Format("{0}...{1}", (i + 1).ToString(), sSLis[i].ToString().Replace("/", "\\").Replace(" = ", "="));
					promptSca.Keywords.Add(gloStr, gloStr, gloStr);
				}
				promptSca.AllowNone = true;

				PromptResult promptSto = m_Editor.GetKeywords(promptSca);
				if (promptSto.Status != PromptStatus.OK)
					break;

				string sstStr = string.Empty;
				// One keyword was added per entry in list order, so the keyword index is also the
				// sSLis index. This yields the untouched entry rather than the altered keyword
				// text.
				for (int i = 0; i < promptSca.Keywords.Count; i++)
				{
					if (promptSto.StringResult == promptSca.Keywords[i].GlobalName)
					{
						sstStr = sSLis[i];
						break;
					}
				}
				if (!string.IsNullOrEmpty(sstStr))
				{
					settings.OrthoScale = sstStr;
					orthoScaleControl.Name = settings.OrthoScale;
				}
			}
		}

		/// <summary>
		/// Second-level menu. Name, View and Scale each run their own prompt against the same
		/// settings, then this menu returns until a status other than OK ends it.
		/// </summary>
		public static void PlantOrthoViewCLIrunGeneral(Editor m_Editor, string genStr, Autodesk.ProcessPower.P3dUI.UISettings settings)
		{
			string strName = "Name"; // General: UISettings
			string strView = "View"; // General: UISettings
			string strScale = "Scale"; // General: UISettings

			while (true)
			{
				PromptKeywordOptions promptKeyOpts = new PromptKeywordOptions(string.Format(genStr));
				promptKeyOpts.Keywords.Add(strName.Replace(" ", ""), strName, strName);
				promptKeyOpts.Keywords.Add(strView.Replace(" ", ""), strView, strView);
				promptKeyOpts.Keywords.Add(strScale.Replace(" ", ""), strScale, strScale);
				promptKeyOpts.AllowNone = true;

				PromptResult promptDat = m_Editor.GetKeywords(promptKeyOpts);
				if (promptDat.Status != PromptStatus.OK)
					break;


				switch (promptDat.StringResult)
				{
					case "Name":
						PlantOrthoViewCLIrunGeneralName(m_Editor, strName, settings);
						break;
					case "View":
						PlantOrthoViewCLIrunGeneralView(m_Editor, strView, settings);
						break;
					case "Scale":
						PlantOrthoViewCLIrunGeneralScale(m_Editor, strScale, settings);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Top-level menu. General and Boundary Geometry run their sub-menus and come back here.
		/// Create Ortho View, or any unmatched keyword, hooks WaitForCmdEnd and returns, so the
		/// creation happens only after this command finishes.
		/// </summary>
		public static void PlantOrthoViewCLIrunRibbon(OrthoCommands orthoCmds, Editor m_Editor, Autodesk.ProcessPower.P3dUI.UISettings settings)
		{
			string str = "Create Ortho View";
			string strGen = "General";
			string strBog = "Boundary Geometry";

			while (true)
			{
				PromptKeywordOptions promptKeyOpts = new PromptKeywordOptions(string.Format("Ortho Editor"));
				promptKeyOpts.Keywords.Add(strGen.Replace(" ", ""), strGen, strGen);
				promptKeyOpts.Keywords.Add(strBog.Replace(" ", ""), strBog, strBog);
				promptKeyOpts.Keywords.Add(str.Replace(" ", ""), str, str);

				PromptResult promptKeyRes = m_Editor.GetKeywords(promptKeyOpts);

				if (promptKeyRes.Status != PromptStatus.OK)
				{
					// The cancel handler is attached before leaving so the pending creation is
					// cancelled once the command's cancel event fires.
					Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandCancelled += new CommandEventHandler(WaitForCmdCancel);
					break;
				}

				switch (promptKeyRes.StringResult)
				{
					case "CreateOrthoView":
						Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandEnded += new CommandEventHandler(WaitForCmdEnd);
						return;
					case "General":
						PlantOrthoViewCLIrunGeneral(m_Editor, strGen, settings);
						break;
					case "BoundaryGeometry":
						PlantOrthoViewCLIrunBoundaryGeometry(m_Editor, strBog);
						break;
					default:
						Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandEnded += new CommandEventHandler(WaitForCmdEnd);
						return;

				}

			}
		}

		/// <summary>
		/// Detaches itself, which works with a new delegate because delegates to the same static
		/// method compare equal. It then defers the work to the next Idle event.
		/// </summary>
		public static void WaitForCmdEnd(Object sender, EventArgs e)
		{
			Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandEnded -= new CommandEventHandler(WaitForCmdEnd);
			Autodesk.AutoCAD.ApplicationServices.Application.Idle += new EventHandler(ExecuteOnIdle);
		}

		/// <summary>
		/// Detaches first so the view is created only once, then runs ViewCreateCommand on a new
		/// OrthoCommands.
		/// </summary>
		public static void ExecuteOnIdle(Object sender, EventArgs e)
		{
			Autodesk.AutoCAD.ApplicationServices.Application.Idle -= new EventHandler(ExecuteOnIdle);
			OrthoCommands orthoCmds = new OrthoCommands();
			orthoCmds.ViewCreateCommand.Execute(new object());
		}

		/// <summary>
		/// Cancel counterpart of WaitForCmdEnd. It detaches itself and defers to CancelOnIdle.
		/// </summary>
		public static void WaitForCmdCancel(Object sender, EventArgs e)
		{
			Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.CommandCancelled -= new CommandEventHandler(WaitForCmdCancel);
			Autodesk.AutoCAD.ApplicationServices.Application.Idle += new EventHandler(CancelOnIdle);
		}

		/// <summary>
		/// Detaches first so it runs once, then runs CancelCreationCommand.
		/// </summary>
		public static void CancelOnIdle(Object sender, EventArgs e)
		{
			Autodesk.AutoCAD.ApplicationServices.Application.Idle -= new EventHandler(CancelOnIdle);
			OrthoCommands orthoCmds = new OrthoCommands();
			orthoCmds.CancelCreationCommand.Execute(new object());
		}



		/// <summary>
		/// Internal command queued by -PLANTORTHOCREATE. It starts from a fresh UISettings and uses
		/// the active document's editor for every prompt.
		/// </summary>
		[CommandMethod("PLANT_INTERNAL_COMMANDS", "-PLANTORTHOCREATECLIRUN", CommandFlags.Undefined | CommandFlags.Session | CommandFlags.NoHistory | CommandFlags.NoBlockEditor | CommandFlags.NoActionRecording)]
		public static void PlantOrthoViewCLIrun()
		{
			Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();
			OrthoCommands orthoCmds = new OrthoCommands();
			Editor m_Editor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
			PlantOrthoViewCLIrunRibbon(orthoCmds, m_Editor, settings);
		}

		[CommandMethod("PLANT_INTERNAL_COMMANDS", "-PLANTORTHOCREATE", CommandFlags.Undefined | CommandFlags.NoBlockEditor | CommandFlags.Session)]
		public static void PlantOrthoViewCLI()
		{
			Commands.OrthoView = new PlantOrthoView(false, true);
			if (Commands.OrthoView != null)
			{
				Commands.OrthoView.run();
				Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
				// Two Ctrl+C characters (code 3) cancel any command still active before the next
				// one is queued.
				doc.SendStringToExecute(((char)3).ToString() + ((char)3).ToString(), true, false, false);
				// Queues the internal command followed by Enter (code 13). The "_." prefix uses
				// the global, built-in command name.
				doc.SendStringToExecute("_.-PLANTORTHOCREATECLIRUN" + Convert.ToChar(13), true, false, false);
			}
			return;

		}

	}
}
