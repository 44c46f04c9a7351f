/*
 * Lets the user choose which piping in one orthographic drawing view is drawn as single lines, by
 * all piping, line number, size pair, property value or picked component, and lets them move
 * criteria back to double lines. SetupSingleLinePiping finds the sheet, view and viewport, loads
 * the view's PnPSingleLineConfig, then loops. Each pass calls PrintConfig to echo and highlight
 * the current criteria, asks for a keyword built by SingleOptions or DoubleOptions, and applies
 * that option to the config. The loop stops at the first change or on exit. A changed config is
 * saved to the view, then either the orthos are updated or a notification is raised. m_Highlighted
 * carries highlighted entity ids from PrintConfig to Unhighlight, and every path through the main
 * try ends by clearing them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	public class PlantOrthoSingleLinePiping
	{
		/// <summary>
		/// Keyword names shared by the prompt builders and the switch in SetupSingleLinePiping, so
		/// a keyword and its case label always use the same string.
		/// </summary>
		class Kwords
		{
			public const string All = "Allpiping";
			public const string Linenumber = "byLinenumber";
			public const string Size = "bySize";
			public const string Property = "byProperty";
			public const string Component = "byComponent";
			public const string Exit = "eXit";
			public const string Double = "Double";
			public const string Single = "sIingle";
			public const string Update = "Update";
		}

		/// <summary>
		/// Maps each model object to its drawing entity in the view. It is filled on the first
		/// PrintConfig call with highlighting on, keeps only objects whose class IsSingleLineClass
		/// accepts, and is reused afterwards.
		/// </summary>
		private Dictionary<MdObjectId, ObjectId> m_Content;
		/// <remarks>Pretty sure it's not possible to keep track of all highlighted objects bz other commands (e.g. lineitem) may remove them.</remarks>
		private List<ObjectId> m_Highlighted = new List<ObjectId>();
		/// <summary>
		/// Set from PLANTORTHOSINGLELINEDISPLAY, where values above 1 turn on highlighting. It
		/// stays true if that variable cannot be read.
		/// </summary>
		private bool m_bShowSelected = true;

		/**************************************************************************
		**		Constructor
		**************************************************************************/
		public PlantOrthoSingleLinePiping()
		{
		}

		/**************************************************************************
		**		Method			:	SetupSingleLinePiping()
		**
		**		Description		:	Setup the filter on the orthogonal drawing so that the user can choose which piping should be drawn as single line piping 
		**
		**		Arguments		:	None
		**		
		**		Return value	:	None 
		**************************************************************************/
		public void SetupSingleLinePiping()
		{
			// Saved so the finally block can return to model space, because the prompts below
			// leave the editor in paper space.
			bool isMSpaceActive = UIUtils.IsMSpaceActive();
			Autodesk.AutoCAD.ApplicationServices.Document mdiActiveDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			if (mdiActiveDoc == null)
				return;

			Editor editor = mdiActiveDoc.Editor;
			Database db = mdiActiveDoc.Database;

			try
			{
				// A value of 0 stops the command with a message. A value of 1 allows configuring
				// without highlighting, and higher values also highlight matches. Any failure
				// reading the variable is swallowed.
				short isPlantOrthoSingleLineDisplay = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PLANTORTHOSINGLELINEDISPLAY");
				if (isPlantOrthoSingleLineDisplay == 0)
				{
					editor.WriteMessage("\n" + LocalResources.IDS_SINGLE_LINE_DISABLED_MSG);
					return;
				}
				m_bShowSelected = isPlantOrthoSingleLineDisplay > 1;
			}
			catch
			{
			}

			// When CMDDIA is 0, options use command-line prompts and selection instead of dialogs.
			// The default of 1 means dialogs if the variable cannot be read.
			short cmdDia = 1;
			try
			{
				cmdDia = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CMDDIA");
			}
			catch
			{ }
			try
			{
				IDwgSheet sheet = Autodesk.ProcessPower.Drawings2d.Dwg2dDbx.GetSheet(db);
				if (sheet == null)
				{
					editor.WriteMessage("\n" + LocalResources.IDS_Warning_No_Views);
					return;
				}

				// Without the Ortho project part nothing can be configured, so the command ends
				// without a message.
				OrthoProject orthoProject = PlantApplication.CurrentProject.ProjectParts["Ortho"] as OrthoProject;
				if (orthoProject == null)
					return;
				if (isMSpaceActive)
				{
					PnPCommonUiUtils.CommonUIUtils.acedPspace();
				}


				IDwgView view = null;
				ObjectId viewportId = ObjectId.Null;

				// From PM the view is found by the view name in Commands.Settings. Otherwise the
				// user picks an existing viewport and the view is found by its id. Either path may
				// leave view null, which is reported below.
				if(Commands.Invoker == Commands.InvokerSource.PM)
				{
					view = sheet.GetView(Commands.Settings.dwgViewName);
					if (view != null)
					{
						viewportId = view.ViewportId;
					}
				}
				else
				{
					double rotationAngle;						
					double width, height;
					Point3d viewCenter;
					if (UIUtils.GetExistingViewport(out viewportId, out rotationAngle, out width, out height, out viewCenter, UIUtils.EditType.SingleLine))
					{
						if (!viewportId.IsNull)
						{
							view = sheet.GetView(viewportId);
						}
					}
				}

				if (view == null)
				{
					mdiActiveDoc.Editor.WriteMessage("\n" + LocalResources.IDS_Warning_InvalidViewPort_Selection);
					return;
				}

				// This number is what ActivateMspace writes to CVPORT. It stays -1 if the id does
				// not open as a Viewport, and ActivateMspace then only enters model space.
				int vportNumber = -1;
				using (OpenCloseTransaction tr = mdiActiveDoc.Database.TransactionManager.StartOpenCloseTransaction())
				{
					try
					{
						vportNumber = ((Viewport)tr.GetObject(viewportId, OpenMode.ForRead)).Number;
					}catch
					{}
					tr.Commit();
				}

				// Starts from the view's stored criteria, or from an empty config when none is
				// stored.
				PnPSingleLineConfig config = view.LoadSingleLineConfig();
				if (config == null)
				{
					config = new PnPSingleLineConfig();
				}
				// The small-bore size from the default ortho style file becomes the default answer
				// of the first size prompt. It stays 0, meaning no default, when the file is
				// missing or fails to load.
				double defaultSize = 0;
				try
				{
					var configFile = orthoProject.GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName);
					if(System.IO.File.Exists(configFile))
					{
						var configDef = Ortho.Util.Deserialize<OrthoConfigDefinition>(configFile);
						var versionCfg = new OrthoThemeContext(configDef);
						defaultSize = versionCfg.SmallBorePipingSize;
					}
				}
				catch
				{}

				// bOptions ends the loop on Exit. bSingle chooses whether options add criteria
				// (single) or remove them (double). bChanged ends the loop after the first edit so
				// that edit is saved.
				bool bOptions = true;
				bool bSingle = true;				
				bool bChanged = false;
				while (bOptions)
				{
					// The target viewport is made current while the config is printed and
					// highlighted, then paper space is restored for the keyword prompt.
					ActivateMspace(editor, viewportId, vportNumber);
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectLineNumbersWindow.UIParams setLinenUIParams = null;
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectDoubleLineWindow.UIParams selectDoubleUIParams;
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectLineNumbersWindow selectLinenWin;
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectSizeWindow selectSizeWin;
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectPropertyWindow selectPropWin;
					Autodesk.ProcessPower.PnP3dOrthoDrawingsUI.SingleLineUI.SelectDoubleLineWindow selectDoubleWin;

					PrintConfig(editor, db, config, sheet, view);
					PnPCommonUiUtils.CommonUIUtils.acedPspace();
					PromptKeywordOptions keywords;
					if(bSingle)
					{
						keywords = this.SingleOptions(config);
					}
					else
					{
						keywords = this.DoubleOptions(config);
					}
					// A cancelled prompt returns without saving anything. The finally block still
					// removes highlights and restores model space.
					PromptResult pr = editor.GetKeywords(keywords);
					if (pr.Status != PromptStatus.OK)
						return;

					switch (pr.StringResult)
					{
						// In single mode the cleared config is set to all piping. In double mode
						// it is left cleared, and that still counts as a change.
						case Kwords.All:
							config.Clear();
							if (bSingle)
							{
								config.AllPiping = true;
							}
							bChanged = true;
							break;
						case Kwords.Linenumber:
							ActivateMspace(editor, viewportId, vportNumber);

							// This command-line path is also used in double mode even when dialogs
							// are on. bChanged is set only if the picked objects yield at least
							// one line number.
							if (cmdDia == 0 || !bSingle)
							{
								foreach (var lineNumber in this.SelectLineNumbers(editor, sheet))
								{
									if (bSingle)
									{
										config.AddLineNumber(lineNumber);
									}
									else
									{
										config.RemoveLineNumber(lineNumber);
									}
									bChanged = true;
								}
							}
							else
							{
								// While the dialog closes with OK and SSget set, the user picks
								// objects and any new line numbers are merged into the dialog's
								// parameters without duplicates. The dialog then reopens with
								// those parameters. A final OK replaces config.LineNumbers as a
								// whole, and a cancel leaves it unchanged.
								selectLinenWin = new SelectLineNumbersWindow(config.LineNumbers);
								bool? result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectLinenWin);
								// ShowModalWindow returns a nullable bool, so a null result is
								// treated like cancel.
								while (result != null && result.GetValueOrDefault()
									   && selectLinenWin.SSget)
								{
									setLinenUIParams = selectLinenWin.Params;
									foreach (var lineNumber in this.SelectLineNumbers(editor, sheet))
									{
										if (!setLinenUIParams.SelectedLineNumbers.Contains(lineNumber))
										{
											setLinenUIParams.SelectedLineNumbers.Add(lineNumber);
											setLinenUIParams.AnythingChanged = true;
										}
									}
									selectLinenWin = new SelectLineNumbersWindow(setLinenUIParams);
									result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectLinenWin);
								}
								if (result != null && result.GetValueOrDefault())
								{
									config.LineNumbers = selectLinenWin.SelectedLineNumbers;
									bChanged = true;
								}
							}
							PnPCommonUiUtils.CommonUIUtils.acedPspace();
							break;
						case Kwords.Size:
							// Two distances are asked for. The second defaults to the first and
							// may be zero. The pair stores the second answer as Item1 and the
							// first as Item2, so entering 4 then 2 gives (2, 4), and pressing
							// Enter at the second prompt gives (4, 4).
							if (cmdDia == 0 || !bSingle)
							{
								ActivateMspace(editor, viewportId, vportNumber);

								PromptDistanceOptions opts = new PromptDistanceOptions("\n" + LocalResources.IDS_SINGLE_LINE_SELECT_SIZE_PROMPT);
								opts.AllowNegative = false;
								opts.AllowZero = false;
								if (defaultSize > 0)
								{
									opts.DefaultValue = defaultSize;
								}
								var size = editor.GetDistance(opts);
								if (size.Status == PromptStatus.OK)
								{
									var size1 = size.Value;
									opts.Message = "\n" + LocalResources.IDS_SINGLE_LINE_SELECT_SMALL_SIZE_PROMPT;
									opts.DefaultValue = size1;
									opts.AllowZero = true;
									size = editor.GetDistance(opts);
									if (size.Status == PromptStatus.OK)
									{
										var sizes = new Tuple<double, double>(size.Value, size1);
										if (bSingle)
										{
											config.AddSize(sizes);
										}
										else
										{
											config.RemoveSize(sizes);
										}
										bChanged = true;
									}
								}
								PnPCommonUiUtils.CommonUIUtils.acedPspace();
							}
							else
							{
								// On OK the dialog's list replaces config.Sizes as a whole.
								selectSizeWin = new SelectSizeWindow(config.Sizes);
								var result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectSizeWin);
								if (result.GetValueOrDefault())
								{
									config.Sizes = selectSizeWin.Result;
									bChanged = true;
								}
							}
							break;
						case Kwords.Property:
							// Single mode asks for a property name and a value and adds the pair.
							// Double mode asks only for the name and removes that property. A
							// cancel at either prompt breaks out with no change.
							if (cmdDia == 0 || !bSingle)
							{
								var opt = new PromptStringOptions("\n" + LocalResources.IDS_SINGLE_LINE_SELECT_PROPERTY_PROMPT);
								opt.AllowSpaces = true;
								var result = editor.GetString(opt);
								if (result.Status != PromptStatus.OK)
									break;

								var propName = result.StringResult;
								if (bSingle)
								{
									var opt1 = new PromptStringOptions("\n" + LocalResources.IDS_SINGLE_LINE_SELECT_PROPERTY_VALUE_PROMPT);
									result = editor.GetString(opt1);
									if (result.Status != PromptStatus.OK)
										break;
									config.AddPropery(propName, result.StringResult);
									bChanged = true;
								}
								else
								{
									config.RemoveProperty(propName);
									bChanged = true;
								}
							}
							else
							{
								// The dialog yields one name and value pair, which is added, so
								// unlike the size and line dialogs it does not replace the
								// existing set.
								selectPropWin = new SelectPropertyWindow(config);
								var result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectPropWin);
								if (result.GetValueOrDefault())
								{
									config.AddPropery(selectPropWin.Result.Item1, selectPropWin.Result.Item2);
									bChanged = true;
								}
							}
							break;
						case Kwords.Component:
							{
								ActivateMspace(editor, viewportId, vportNumber);

								// SelectObjects returns only single-line classes. A null result
								// from a cancelled pick, or an empty list, leaves config and
								// bChanged as they were, so the prompt repeats.
								var sel = this.SelectObjects(editor, sheet);
								if (sel != null && sel.Count > 0)
								{
									if (bSingle)
									{
										config.AddSelection(sel);
									}
									else
									{
										config.RemoveSelection(sel);
									}
									bChanged = true;
								}
								PnPCommonUiUtils.CommonUIUtils.acedPspace();
							}
							break;
						case Kwords.Exit:
							bOptions = false;
							break;
						case Kwords.Double:							
							// Double is offered only when the config is not empty. Without dialogs
							// this just switches mode, so the next prompt comes from
							// DoubleOptions. With dialogs, the dialog may loop through object
							// picks like the line number dialog, and a final OK replaces the whole
							// config with its result.
							if(cmdDia == 0)
							{
								bSingle = false;
							}
							else
							{
								selectDoubleWin = new SelectDoubleLineWindow(config);
								bool? result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectDoubleWin);
								while (result.GetValueOrDefault() && selectDoubleWin.SSgetObjects)
								{
									selectDoubleUIParams = selectDoubleWin.Params;
									ActivateMspace(editor, viewportId, vportNumber);
									var sel = this.SelectObjects(editor, sheet);
									PnPCommonUiUtils.CommonUIUtils.acedPspace();
									selectDoubleWin = new SelectDoubleLineWindow(selectDoubleUIParams, sel);
									result = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, selectDoubleWin);
								}
								if (result.GetValueOrDefault())
								{
									config = selectDoubleWin.Result;
									bChanged = true;
								}				
							}
							break;
						// Switches back to adding criteria without changing the config.
						case Kwords.Single:
							bSingle = true;
							break;
						default:
							break;
					}

					// Ends the loop after one change, so each run of the command saves at most one
					// edit.
					if (bChanged)
						break;
				}

				if (bChanged)
				{
					// Saved before the update prompt so the new criteria persist whether the user
					// updates now or exits.
					view.SaveSingleLineConfig(config);

					PromptKeywordOptions updateopts = new PromptKeywordOptions("\n" + LocalResources.IDS_SINGLE_LINE_UPDATE_PROMPT);
					updateopts.Keywords.Add(Kwords.Update, LocalResources.IDS_SINGLE_LINE_UPDATE_KWD, LocalResources.IDS_SINGLE_LINE_UPDATE_DISPLAY);
					updateopts.Keywords.Add(Kwords.Exit, LocalResources.IDS_SINGLE_LINE_EXIT_KWD, LocalResources.IDS_SINGLE_LINE_EXIT_DISPLAY);
					updateopts.Keywords.Default = Kwords.Update;
					PromptResult pr = editor.GetKeywords(updateopts);

					// Update is the default, so pressing Enter also regenerates the view from the
					// saved config.
					if (pr.Status == PromptStatus.OK && pr.StringResult == Kwords.Update)
					{
						PlantOrthoView plantOrthoView = new PlantOrthoView(true, true);
						plantOrthoView.UpdateOrthos(view.Name, viewportId, false, true, null);
						return;
					}
					else
					{
						// send UI event to PM so that PM will relaunch
						IDwgSheetDef sheetDef = null;
						// When not updating, the sheet and view definitions for this drawing are
						// looked up and a ViewValidate notification marked as needing an update is
						// raised. Nothing is sent if either definition or the handler is missing.
						UIUtils.GetDwgSheetFromOrthoDwg(db, out sheetDef);

						if (sheetDef != null)
						{
							IDwgViewDef viewDef = null;
							UIUtils.GetViewDefByViewName(view.Name, sheetDef, out viewDef);
							if (viewDef != null)
							{
								NotifyPMEventArgs args = new NotifyPMEventArgs(viewDef, NotifyReason.ViewValidate);
								args.NeedUpdate = true;
								args.ModelExist = true;
								args.ModelChanged = false;
								args.ViewChanged = true;

								if (UIUtils.s_NotifyPMHandler != null)
								{
									UIUtils.s_NotifyPMHandler(this, args);
								}
							}
						}

					}
				}
			}
			catch (Autodesk.AutoCAD.Runtime.Exception ex)
			{
				// Only AutoCAD runtime exceptions are reported. Any other exception ends the
				// command without a message.
				editor.WriteMessage("\n" + string.Format(LocalResources.IDS_PLANTORTHOBOM_PLACEBOM_DRAWINGERROROCCURRED, ex.Message));
			}
			catch (System.Exception)
			{
			}
			finally
			{
				// Runs after every return inside the try, so highlights from PrintConfig never
				// outlive the command and model space is restored if it was active on entry.
				if (db != null)
				{
					this.Unhighlight(db);
				}
				if (isMSpaceActive)
				{
					PnPCommonUiUtils.CommonUIUtils.acedMspace();
				}
			}
		}

		/// <summary>
		/// Caches the view contents on the first call, then clears earlier highlights and echoes
		/// each criteria section. It then highlights every cached entity whose model object passes
		/// MatchConfig. An empty config returns right after its message, so nothing is highlighted.
		/// </summary>
		private void PrintConfig(Editor editor, Database db, PnPSingleLineConfig config, IDwgSheet sheet, IDwgView view)
		{
			if (m_bShowSelected)
			{
				// Built only once per instance, so later calls reuse the first snapshot of the
				// view's entities.
				if (m_Content == null)
				{
					m_Content = new Dictionary<MdObjectId, ObjectId>();
					var objs = view.DwgRepresentations;
					if (objs != null)
					{
						foreach (var obj in objs)
						{
							var mdObjId = sheet.GetModelObjectId(obj);
							if (!mdObjId.IsNull && PnPSingleLineConfig.IsSingleLineClass(mdObjId))
							{
								m_Content[mdObjId] = obj;
							}
						}
					}
				}

				Unhighlight(db);
			}

			editor.WriteMessage("\n" + LocalResources.IDS_SINGLE_LINE_CURRENT_CONFIG_MSG);
			if (config.IsEmpty())
			{
				editor.WriteMessage(LocalResources.IDS_SINGLE_LINE_CURRENT_EMPTY_MSG);
				return;
			}

			// When all piping is set, the other criteria are not listed.
			if (config.AllPiping)
			{
				editor.WriteMessage(LocalResources.IDS_SINGLE_LINE_CURRENT_ALL_MSG);

			}
			else
			{
				if (config.HasLineNumbers())
				{
					editor.WriteMessage("\n" + LocalResources.IDS_SINGLE_LINE_CURRENT_LINENUMBERS_MSG);
					bool bFirst = true;
					foreach (var lineNumer in config.LineNumbers)
					{
						if (bFirst)
						{
							bFirst = false;
						}
						else
						{
							editor.WriteMessage(", ");
						}
						editor.WriteMessage(lineNumer);
					}
				}

				if (config.HasSizes())
				{
					editor.WriteMessage("\n" + LocalResources.IDS_SINGLE_LINE_CURRENT_SIZES_MSG);
					bool bFirst = true;
					// Each pair is shown in the current distance units on its own line, after a
					// separating comma.
					foreach (var size in config.Sizes)
					{
						var size1 = Converter.DistanceToString(size.Item1, DistanceUnitFormat.Current, -1);
						var size2 = Converter.DistanceToString(size.Item2, DistanceUnitFormat.Current, -1);
						if (bFirst)
						{
							bFirst = false;
						}
						else
						{
							editor.WriteMessage(", ");
							bFirst = false;
						}
						editor.WriteMessage("\n" + string.Format(LocalResources.IDS_SINGLE_LINE_CURRENT_SIZE_MSG, size1, size2));
					}
				}

				if (config.HasProperties())
				{
					editor.WriteMessage("\n" + LocalResources.IDS_SINGLE_LINE_CURRENT_PROPERTIES_MSG);
					bool bFirst = true;
					// Each property name may hold several values, and each value is printed as
					// name=value.
					foreach (var kvp in config.Properties)
					{
						foreach (var values in kvp.Value)
						{
							if (bFirst)
							{
								bFirst = false;
							}
							else
							{
								editor.WriteMessage(", ");
								bFirst = false;
							}
							editor.WriteMessage(kvp.Key + "=" + values);
						}
					}
				}

				if (config.HasSelection())
				{
					editor.WriteMessage("\n" + string.Format(LocalResources.IDS_SINGLE_LINE_CURRENT_COMPONENTS_MSG, config.Selection.Count));
				}
			}

			if (m_bShowSelected)
			{
				using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
				{
					// Each match is highlighted and its id recorded for Unhighlight. An entity
					// that fails to open or match is skipped on its own without stopping the rest.
					foreach (var obj in m_Content)
					{
						try
						{
							if (config.MatchConfig(obj.Key))
							{
								var entity = tr.GetObject(obj.Value, OpenMode.ForRead) as Entity;
								if (entity != null)
								{
									entity.Highlight();
									m_Highlighted.Add(obj.Value);
								}
							}
						}
						catch
						{ }
					}
					tr.Commit();
				}
			}
		}

		/// <summary>
		/// Reopens each recorded id read-only and removes its highlight, ignoring ids that fail.
		/// The list is then cleared so the same ids are not processed twice. It does nothing when
		/// no ids are recorded.
		/// </summary>
		private void Unhighlight(Database db)
		{
			if (m_Highlighted.Count > 0)
			{
				using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
				{
					foreach (var id in m_Highlighted)
					{
						try
						{
							var entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
							if (entity != null)
							{
								entity.Unhighlight();
							}
						}
						catch
						{ }
					}
					tr.Commit();
				}
				m_Highlighted.Clear();
			}
		}

		/// <summary>
		/// Builds the prompt for adding criteria. Double is offered only when something could be
		/// removed, and Enter chooses Linenumber.
		/// </summary>
		private PromptKeywordOptions SingleOptions(PnPSingleLineConfig config)
		{
			PromptKeywordOptions opts = new PromptKeywordOptions("\n" + LocalResources.IDS_SINGLE_LINE_PROMPT);
			opts.Keywords.Add(Kwords.All, LocalResources.IDS_SINGLE_LINE_ALLPIPING_KWD, LocalResources.IDS_SINGLE_LINE_ALLPIPING_DISPLAY);
			opts.Keywords.Add(Kwords.Linenumber, LocalResources.IDS_SINGLE_LINE_LINENUMBER_KWD, LocalResources.IDS_SINGLE_LINE_LINENUMBER_DISPLAY);
			opts.Keywords.Add(Kwords.Size, LocalResources.IDS_SINGLE_LINE_SIZE_KWD, LocalResources.IDS_SINGLE_LINE_SIZE_DISPLAY);
			opts.Keywords.Add(Kwords.Property, LocalResources.IDS_SINGLE_LINE_PROPERTY_KWD, LocalResources.IDS_SINGLE_LINE_PROPERTY_DISPLAY);
			opts.Keywords.Add(Kwords.Component, LocalResources.IDS_SINGLE_LINE_COMPONENT_KWD, LocalResources.IDS_SINGLE_LINE_COMPONENT_DISPLAY);
			if (!config.IsEmpty())
			{
				opts.Keywords.Add(Kwords.Double, LocalResources.IDS_SINGLE_LINE_DOUBLE_KWD, LocalResources.IDS_SINGLE_LINE_DOUBLE_DISPLAY);
			}
			opts.Keywords.Add(Kwords.Exit, LocalResources.IDS_SINGLE_LINE_EXIT_KWD, LocalResources.IDS_SINGLE_LINE_EXIT_DISPLAY);
			opts.Keywords.Default = Kwords.Linenumber;
			return opts;
		}

		/// <summary>
		/// Builds the prompt for removing criteria, offering only categories the config contains
		/// and offering All only when it is not empty. Enter chooses Exit, which ends the loop
		/// without a change.
		/// </summary>
		private PromptKeywordOptions DoubleOptions(PnPSingleLineConfig config)
		{
			PromptKeywordOptions opts = new PromptKeywordOptions("\n" + LocalResources.IDS_DOUBLE_LINE_PROMPT);
			if(!config.IsEmpty())
			{
				opts.Keywords.Add(Kwords.All, LocalResources.IDS_SINGLE_LINE_ALLPIPING_KWD, LocalResources.IDS_SINGLE_LINE_ALLPIPING_DISPLAY);
				if (config.HasLineNumbers())
				{
					opts.Keywords.Add(Kwords.Linenumber, LocalResources.IDS_SINGLE_LINE_LINENUMBER_KWD, LocalResources.IDS_SINGLE_LINE_LINENUMBER_DISPLAY);
				}
				if (config.HasSizes())
				{
					opts.Keywords.Add(Kwords.Size, LocalResources.IDS_SINGLE_LINE_SIZE_KWD, LocalResources.IDS_SINGLE_LINE_SIZE_DISPLAY);
				}
				if (config.HasProperties())
				{
					opts.Keywords.Add(Kwords.Property, LocalResources.IDS_SINGLE_LINE_PROPERTY_KWD, LocalResources.IDS_SINGLE_LINE_PROPERTY_DISPLAY);
				}
				if (config.HasSelection())
				{
					opts.Keywords.Add(Kwords.Component, LocalResources.IDS_SINGLE_LINE_COMPONENT_KWD, LocalResources.IDS_SINGLE_LINE_COMPONENT_DISPLAY);
				}
			}
			opts.Keywords.Add(Kwords.Single, LocalResources.IDS_SINGLE_LINE_SINGLE_KWD, LocalResources.IDS_SINGLE_LINE_SINGLE_DISPLAY);
			opts.Keywords.Add(Kwords.Exit, LocalResources.IDS_SINGLE_LINE_EXIT_KWD, LocalResources.IDS_SINGLE_LINE_EXIT_DISPLAY);
			opts.Keywords.Default = Kwords.Exit;
			return opts;
		}

		/// <summary>
		/// Enters model space, then, if the viewport number is known and that viewport is not
		/// already active, sets CVPORT to make it current. A failure to set CVPORT is ignored.
		/// </summary>
		private void ActivateMspace(Editor editor, ObjectId viewportId, int vportNum)
		{
			if (!UIUtils.IsMSpaceActive())
			{
				PnPCommonUiUtils.CommonUIUtils.acedMspace();
			}
			if (vportNum == -1)
			{
				return;
			}
			if (editor.ActiveViewportId != viewportId)
			{
				try
				{
					Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("cvport", vportNum);
				}
				catch 
				{}
			}
			
		}

		/// <summary>
		/// Maps each selected entity to its model object. With bAll every mapped object is kept;
		/// otherwise only single-line classes are kept. filtered counts rejected entities,
		/// including those with no model object. For example, 5 picks with one unmapped and one
		/// other class give 3 ids and filtered 2 when bAll is false.
		/// </summary>
		private List<MdObjectId> Find3dParts(SelectionSet sset, IDwgSheet sheet, bool bAll, out int filtered)
		{
			filtered = 0;
			List<MdObjectId> mdIds = new List<MdObjectId>();
			foreach (var objId in sset.GetObjectIds())
			{
				var mdObjId = sheet.GetModelObjectId(objId);
				if (!mdObjId.IsNull)
				{
					if (bAll || PnPSingleLineConfig.IsSingleLineClass(mdObjId))
					{
						mdIds.Add(mdObjId);
						continue;
					}
				}
				filtered++;
			}
			return mdIds;
		}

		/// <summary>
		/// Collects distinct line number tags and skips objects whose tag is null, so the set can
		/// be smaller than the id list.
		/// </summary>
		private HashSet<string> FindLineNumbers(List<MdObjectId> ids)
		{
			HashSet<string> lines = new HashSet<string>();
			foreach (var id in ids)
			{
				string line = PnPSingleLineConfig.GetLineNumberTag(id);
				if (line != null)
				{
					lines.Add(line);
				}
			}
			return lines;
		}

		/// <summary>
		/// Returns an empty set when the pick is cancelled or yields no model objects, so the
		/// caller's loop simply does nothing.
		/// </summary>
		private HashSet<string> SelectLineNumbers(Editor editor, IDwgSheet sheet)
		{
			var sres = editor.GetSelection();
			if (sres.Status == PromptStatus.OK)
			{	
				int filtered = 0;
				var ids = Find3dParts(sres.Value, sheet, true, out filtered);
				editor.WriteMessage("\n" + string.Format(LocalResources.IDS_SINGLE_LINE_SELECTED_OBJECTS_MSG, sres.Value.Count, filtered));
				if (ids.Count > 0)
				{
					var lines = FindLineNumbers(ids);
					editor.WriteMessage("\n" + string.Format(LocalResources.IDS_SINGLE_LINE_SELECTED_LINENUMBERS_MSG, lines.Count));
					return lines;
				}
			}
			return new HashSet<string>();
		}

		/// <summary>
		/// Returns null for a cancelled pick but a possibly empty list otherwise, which is why
		/// callers check both.
		/// </summary>
		private List<MdObjectId> SelectObjects(Editor editor, IDwgSheet sheet)
		{
			var sres = editor.GetSelection();
			if (sres.Status == PromptStatus.OK)
			{
				int filtered = 0;
				var ids = Find3dParts(sres.Value, sheet, false, out filtered);
				editor.WriteMessage("\n" + string.Format(LocalResources.IDS_SINGLE_LINE_SELECTED_OBJECTS_MSG, sres.Value.Count, filtered));
				return ids;
			}
			return null;
		}

	}
}
