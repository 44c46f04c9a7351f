/*
 * Static helpers that list, delete, rename and relink the style, annotation style and tag format
 * entries kept in the active drawing. Every drawing operation takes the same path: open the named
 * objects dictionary, go into the "Autodesk_PNP" dictionary, then into a sub-dictionary chosen
 * from the StyleType, all inside one transaction. The list-box methods use each list item as a key
 * into that sub-dictionary. Deletion first calls IsStyleInUse, which scans the project's DataLinks
 * tables. 3D tag formats are read and deleted through the Piping project part instead of the
 * drawing.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Autodesk.AutoCAD.ApplicationServices;
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.EditorInput;
	using Autodesk.AutoCAD.Runtime;
	using Autodesk.ProcessPower;
	using Autodesk.ProcessPower.Common;
	using Autodesk.ProcessPower.DataLinks;
	using Autodesk.ProcessPower.DataObjects;
	using Autodesk.ProcessPower.PlantInstance;
	using Autodesk.ProcessPower.PnIDGUIUtil;
	using Autodesk.ProcessPower.PnPInternalUtils;
	using Autodesk.ProcessPower.ProjectManager;
	using Autodesk.ProcessPower.ProjectManagerUI;
	using Application = Autodesk.AutoCAD.ApplicationServices.Application;
	using Exception = System.Exception;
	using Utils = Autodesk.ProcessPower.PnPInternalUtils.Utils;
	/// <summary>
	/// Holds only static methods and keeps no state between calls, so each method opens the active
	/// document's database again.
	/// </summary>
	public class BaseStyleControl
	{
		#region Static Methods
		/// <summary>
		/// Fills lst with the keys of the sub-dictionary for type. With sFilter "All" every key is
		/// listed; otherwise a key is listed only when its style's class sits under a tree node
		/// whose text equals sFilter. An entry equal to strSelected becomes the selection. Any
		/// exception leaves the list as filled so far.
		/// </summary>
		public static void PopulateListBoxForStyleType(ref ListBox lst, string strSelected, StyleType type, string sFilter)
		{
			if (null == lst)
			{
				return;
			}

			if (false == StyleUtil.ValidateStyleType(type))
			{
				return;
			}

			// The list is cleared before any database access, so every early return below leaves
			// it empty.
			lst.Items.Clear();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;
            
			db = doc.Database;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = null;
					DBDictionary Dict = null;

					try
					{
						pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception e)
					{
						// When the drawing has no "Autodesk_PNP" dictionary yet, an empty one is
						// created and committed so that later calls find it. The list stays empty
						// because there are no entries to show.
						if (e.ErrorStatus == ErrorStatus.KeyNotFound)
						{ 
							//
							// "Autodesk_PNP" didn't exist yet, create a new DBDictionary, 
							// add it to the named objects dictionary, then commit the transaction.
							//
							DBDictionary pnpDictNew = new DBDictionary();
							// namedObjs was opened for read and must be upgraded to write before
							// SetAt can add the new entry.
							namedObjs.UpgradeOpen();
							namedObjs.SetAt("Autodesk_PNP", pnpDictNew);
							tr.AddNewlyCreatedDBObject(pnpDictNew, true);
							tr.Commit();
						}
						else
						{
							ed.WriteMessage(e.ToString());
						}
					
						// Reached after the dictionary is created and after any other error; the
						// list stays empty in both cases.
						return;
					}

					//
					//Get "PNP_*STYLE(S)/TAGFORMAT" dictionary for open and read access
					//
					Dict = null;
					try
					{
						// Each style type maps to its own sub-dictionary. A missing sub-dictionary
						// throws KeyNotFound, and the catch turns that into an empty list.
						if (type == StyleType.StandardStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForRead);
						else if (type == StyleType.TagFormat)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForRead);
						else if (type == StyleType.AnnotationStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForRead);
						else if (type == StyleType.AppAnnoStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_3DANNOTATIONSTYLES"), OpenMode.ForRead);
						else
							return;

					}
					catch (Autodesk.AutoCAD.Runtime.Exception)
					{
						return;
					}

					//
					// Iterate tru the entries
					//
					foreach (DBDictionaryEntry item in Dict)
					{
						if (sFilter == "All")
						{
							lst.Items.Add(item.Key);
						}
						//here we have to add a filter to only take the 
						//annotations and containers that belong to the appropriate class
						else 
						{
							// Filtering needs the style's class, so each entry is opened as a
							// Style object. An entry of another kind throws, and the outer catch
							// ends the whole listing.
							Autodesk.ProcessPower.Styles.Style aStyle = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(item.Value, OpenMode.ForRead);

							string strClass = aStyle.ClassName;
							// The dialog is found by climbing seven Parent levels from the list
							// box, so the list must sit at exactly that depth inside an
							// EditProjectSettingsDlg. The dialog's second root tree node is the
							// top of the class hierarchy searched here.
							TreeNode parentPnIDNode = ((EditProjectSettingsDlg)lst.Parent.Parent.Parent.Parent.Parent.Parent.Parent).m_treeView.Nodes[1];
							TreeNode matchingNode = TreeNodeFindText(parentPnIDNode, strClass);

							// Walks from the node that matches the class up through its ancestors
							// and stops before the top node itself. Example: class "GateValve"
							// under "HandValves" under the top node, with sFilter "HandValves".
							// GateValve does not match but its parent does, so the key is added
							// once and the loop breaks.
							while (null != parentPnIDNode && null != matchingNode && matchingNode != parentPnIDNode)
							{
								// This comparison is case-sensitive, unlike the trimmed,
								// uppercased match in TreeNodeFindText.
								if (matchingNode.Text == sFilter)
								{
									lst.Items.Add(item.Key);
									break;
								}

								matchingNode = matchingNode.Parent;
							}
						}

						// Runs for every entry, including entries the filter did not add.
						if (strSelected != null)
						{
							if(strSelected == item.Key)
								lst.SelectedItem = strSelected;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Depth-first, pre-order search of TopNode's descendants for the first node whose text
		/// equals Text once both are trimmed and uppercased. TopNode itself is never compared, and
		/// the method returns null when nothing matches. Example: " gate valve " finds a node
		/// labelled "Gate Valve". A null Text throws NullReferenceException.
		/// </summary>
		public static TreeNode TreeNodeFindText(TreeNode TopNode, string Text)
		{
			foreach (TreeNode node in TopNode.Nodes)
			{
				if (node.Text.Trim().ToUpper() == Text.Trim().ToUpper())
					return node;
				TreeNode ret = TreeNodeFindText(node, Text);
				if (null != ret)
					return ret;
			}
			return null;
		}

		/// <summary>
		/// Purges three lists of names with no prompts and treats each name as 2D. 3D annotation
		/// styles are not included. Each purgeStyle result is ignored, so names that are in use or
		/// missing simply remain.
		/// </summary>
		public static void purgeAllStyles(StringCollection scGraphicalStyles, StringCollection
			scAnnStyles, StringCollection scTagFormats)
		{
			purgeStyles(scGraphicalStyles, StyleType.StandardStyle);
			purgeStyles(scAnnStyles, StyleType.AnnotationStyle);
			purgeStyles(scTagFormats, StyleType.TagFormat);
		}

		/// <summary>
		/// Each name is purged on its own, so one failure does not stop the rest.
		/// </summary>
		public static void purgeStyles(StringCollection scStyles, StyleType type)
		{
			foreach (string strName in scStyles)
			{
				purgeStyle(strName, type, false, true);
			}
		}

		/// <summary>
		/// Deletes one style or tag format and returns true only when it was erased. The steps run
		/// in a fixed order: check the type, refuse if IsStyleInUse reports users (it may show its
		/// own warning), ask for confirmation when bShowWarning is set, then erase. Declining the
		/// prompt returns false without touching the drawing.
		/// </summary>
		public static bool purgeStyle(string strStyleName, StyleType type, bool bShowWarning, bool b2d)
		{
			if (false == StyleUtil.ValidateStyleType(type))
			{
				return false;
			}

			if (IsStyleInUse(strStyleName, type, bShowWarning, b2d) != false)
			{
				return false;
			}

			// The string table reader supplies display names for the prompt. Without a current
			// project, the raw style name is shown.
			PlantProject prj = PlantApplication.CurrentProject;
			AppStringTableReader pStrTblReader = null;

			if (prj != null)
			{
				pStrTblReader = prj.GetStringTableReader();
			}

			string strNamespace = null, strMsg;
			if (bShowWarning == true)
			{
				// This is the default message for every type, including AppAnnoStyle, which gets
				// no localized lookup below.
				strMsg = string.Format(LocalResources.IDS_PS_DEL_STYLE, strStyleName);
				if (type == StyleType.TagFormat)
				{
					strMsg = string.Format(LocalResources.IDS_PS_DEL_TAG, strStyleName);
					if (pStrTblReader != null)
					{
						// Tag formats use different string tables for 2D and 3D, chosen by b2d.
						if (pStrTblReader.FindLocalizedString(b2d == true ? AppStringTableReader.StringTableType.atTAGFORMAT : AppStringTableReader.StringTableType.tagFormat, strStyleName, ref strNamespace) == true)
						{
							strMsg = string.Format(LocalResources.IDS_PS_DEL_TAG, strNamespace);
						}
					}
				}
				else if (type == StyleType.StandardStyle)
				{
					strMsg = string.Format(LocalResources.IDS_PS_DEL_STYLE, strStyleName); 

					if (pStrTblReader != null)
					{
						if (pStrTblReader.FindLocalizedString(AppStringTableReader.StringTableType.atGRSTYLE, strStyleName, ref strNamespace) == true)
						{
							strMsg = string.Format(LocalResources.IDS_PS_DEL_STYLE, strNamespace);
						}
					}
				}
				else if (type == StyleType.AnnotationStyle)
				{
					strMsg = string.Format(LocalResources.IDS_PS_DEL_STYLE, strStyleName);
					if (pStrTblReader != null)
					{
						if (pStrTblReader.FindLocalizedString(AppStringTableReader.StringTableType.atANNOTATIONSTYLE, strStyleName, ref strNamespace) == true)
						{
							strMsg = string.Format(LocalResources.IDS_PS_DEL_STYLE, strNamespace);
						}
					}
				}

				if (MessageBox.Show(strMsg, LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return false;
				}
			}
		
			// Intercept Tag Formats and delegate to Project Part.
			if (!b2d && type == StyleType.TagFormat) 
			{
				// 3D tag formats live in the Piping project's data, not in the drawing
				// dictionaries, so the delete is handed to that project part and its result is
				// returned.
				Project prjPart = PlantApplication.ProjectPart("Piping");
				if (prjPart == null)
					return false;
				return prjPart.DeleteTagFormat(strStyleName, false);
			}

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;

			db = doc.Database;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{


					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary Dict = null;

					//
					// Get "PNP_*STYLE(S)/TAGFORMAT" dictionary for open and write access
					//
					try
					{
						// Any type other than the three named ones falls through to the annotation
						// style dictionary.
						if (type == StyleType.AppAnnoStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_3DANNOTATIONSTYLES"), OpenMode.ForWrite);
						else if (type == StyleType.TagFormat)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForWrite);
						else if (type == StyleType.StandardStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForWrite);
						else 
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForWrite);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception e)
					{
						// A missing sub-dictionary means there is nothing to delete, which is
						// reported as false.
						if (e.ErrorStatus == ErrorStatus.KeyNotFound)
						{ 
							//
							// this	dictionary didn't exist yet
							// return
							return (false);
						}
						else
						{
							ed.WriteMessage(e.ToString());
							return (false);
						}
					}
			
					// GetAt throws when strStyleName is not a key of the sub-dictionary.
					ObjectId styleId = Dict.GetAt(strStyleName);

					// Delete the specified style.
					DBObject styleObj = tr.GetObject(styleId, OpenMode.ForWrite);
					// Erase only marks the object as erased; the change is kept only by the commit
					// below.
					styleObj.Erase();

					tr.Commit();

					// set the database as modified
					short nDBMod = (short) Application.GetSystemVariable("DBMOD");
					// DBMOD is read after the commit and raised to 1 only when it is 0. This makes
					// the drawing count as changed and leaves any existing modified state as it
					// is.
					if (nDBMod == 0)
					{
						Utils.SetDbMod(1);
					}
					return (true);
				}
			}
			catch (SystemException)
			{
				return (false);
			}
		}

		/// <summary>
		/// Erases the sub-dictionary entry named by every list item except the first, removes each
		/// item from lbox as it goes, and commits once at the end.
		/// </summary>
		public static void DeleteAll(ref ListBox lbox, StyleType type)
		{
			if (null == lbox)
			{
				return;
			}

			if (false == StyleUtil.ValidateStyleType(type))
			{
				return;
			}

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;

			db = doc.Database;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{


					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary Dict=null;

					//
					// Get "PNP_*STYLE(S)/TAGFORMAT" dictionary for open and write access
					//
					try
					{
						// Uses the same type-to-dictionary mapping as purgeStyle but has no
						// AppAnnoStyle branch, so that type goes to the annotation dictionary. A
						// failed lookup leaves Dict null, the loop below then throws, and the
						// outer catch ends the call.
						if (type == StyleType.TagFormat)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForWrite);
						else if (type == StyleType.StandardStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForWrite);
						else 
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForWrite);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception)
					{
					}

					// Start from the second item to keep InPlant-defined items
					int nCount = lbox.Items.Count;
					// Index 1 is always read and removed because each RemoveAt shifts the
					// remaining items down. Example: items [A, B, C, D] give three passes that
					// erase B, C and D in that order and leave [A]. An empty or one-item list does
					// nothing.
					for (int i = 1; i < nCount; i++)
					{
						string strItem = lbox.Items[1].ToString();
	
						ObjectId styleId = Dict.GetAt(strItem);

						// Delete the specified style.
						DBObject styleObj = tr.GetObject(styleId, OpenMode.ForWrite);
						styleObj.Erase();

						lbox.Items.RemoveAt(1);
					}

					// If any erase throws, the transaction is disposed without this commit and the
					// erasures are undone. Items already removed from lbox stay removed.
					tr.Commit();
				}
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Gives every listed entry a readable name. Standard and annotation styles get a new Name
		/// and Description built from GetNonTechieName. Tag formats with one of five known keys get
		/// their dictionary key replaced by a localized name. Each type branch commits once;
		/// AppAnnoStyle matches no branch, so nothing is committed for it.
		/// </summary>
		public static void ChangeStyleName(ref ListBox lbox, StyleType type)
		{
			int nLargeStyleName = 0;
			if (null == lbox)
			{
				return;
			}

			if (false == StyleUtil.ValidateStyleType(type))
			{
				return;
			}

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;

			db = doc.Database;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary Dict = null;

					//
					// Get "PNP_*STYLE(S)/TAGFORMAT" dictionary for open and write access
					//
					try
					{
						if (type == StyleType.TagFormat)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForWrite);
						else if (type == StyleType.StandardStyle)
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForWrite);
						else 
							Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForWrite);
					}
					catch (Autodesk.AutoCAD.Runtime.Exception)
					{
					}

					Autodesk.ProcessPower.Styles.Style styleObj = null;
				
					int nCount = lbox.Items.Count;
					
					if (type == StyleType.StandardStyle)
					{
						for (int i = 0; i < nCount; i++)
						{
							string str = lbox.Items[i].ToString();
							ObjectId styleId = Dict.GetAt(str);

							styleObj = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(styleId, OpenMode.ForWrite);

							if (styleObj == null)		// it is not found yet from PnID and PnP
								continue;
							string strNonTechieName = GetNonTechieName(str);

							styleObj.Name = strNonTechieName;
							// Example: "Pipe Line Style" becomes "Pipe Line", which is then
							// formatted into the class description resource.
							string strStyleForofClass = strNonTechieName.Replace(" Style", "");
							string sDesc = string.Format(LocalResources.IDS_STYLE_FOR_CLASS, strStyleForofClass);
							styleObj.Description = sDesc;
							if (nLargeStyleName == 0)
							{
								// Color index 256 with the ByLayer method makes the style take its
								// layer's color.
								Autodesk.AutoCAD.Colors.Color dfltColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(
									Autodesk.AutoCAD.Colors.ColorMethod.ByLayer, (short)256);
								styleObj.Color = dfltColor;
							}
						}

						tr.Commit();
					}
					else if (type == StyleType.AnnotationStyle)
					{
						for (int i = 0; i < nCount; i++)
						{
							string str = lbox.Items[i].ToString();
							ObjectId styleId = Dict.GetAt(str);

							styleObj = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(styleId, OpenMode.ForWrite);

							if (styleObj == null)		// it is not found yet from PnID and PnP
								continue;

							string strNonTechieName = GetNonTechieName(str);

							styleObj.Name = strNonTechieName;
							string strStyleForofClass = strNonTechieName.Replace(" Style", "");
							string sDesc = string.Format(LocalResources.IDS_STYLE_FOR_CLASS, strStyleForofClass);
							styleObj.Description = sDesc;
						}

						tr.Commit();
					}
					else if (type == StyleType.TagFormat)
					{
						for (int i = 0; i < nCount; i++)
						{
							string str = lbox.Items[i].ToString();
							string strNonTechieName = str;

							// Keys are matched ignoring case, and any key outside these five is
							// left unchanged.
							if(string.Compare(str, "EquipmentTag", StringComparison.OrdinalIgnoreCase) == 0)
									strNonTechieName = LocalResources.IDS_EQUIP_TAG;
							else if(string.Compare(str, "handvalvestag", StringComparison.OrdinalIgnoreCase) == 0)
								strNonTechieName = LocalResources.IDS_HAND_VALVE_TAG;
							else if(string.Compare(str, "InstrumentationTag", StringComparison.OrdinalIgnoreCase) == 0)
								strNonTechieName = LocalResources.IDS_INSTR_TAG;
							else if(string.Compare(str, "pipelinenumbertag", StringComparison.OrdinalIgnoreCase) == 0)
									strNonTechieName = LocalResources.IDS_LINE_NUM_TAG;
							else if(string.Compare(str, "pipetag", StringComparison.OrdinalIgnoreCase) == 0)
									strNonTechieName = LocalResources.IDS_PIPELINE_TAG;
							else
								continue;

							ObjectId styleId = Dict.GetAt(str);
							Autodesk.ProcessPower.TagFormats.TagFormat tFmtObj = (Autodesk.ProcessPower.TagFormats.TagFormat)tr.GetObject(styleId, OpenMode.ForWrite);

							if (tFmtObj == null )	// it is not found, can not be piping tags. 
								continue;

							// Tag formats are renamed through their dictionary key rather than an
							// object property, so later lookups by the old key no longer find
							// them.
							Dict.SetName(str, strNonTechieName);
						}

						tr.Commit();
					}
				} // end using tr
			}

			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Turns a compact identifier into spaced words. A trailing "Style" is split off, a space
		/// goes before each capital that follows a non-capital, runs of capitals stay together, and
		/// three known prefixes are rewritten. Example: "PipeLineStyle" becomes "PipeLine Style",
		/// then "Pipe Line  Style", and "Pipe Line Style" once double spaces are removed.
		/// </summary>
		private static string GetNonTechieName(string sStyleName)
		{
			// The output is built in a fixed 100-character buffer filled with spaces. A result
			// longer than 100 characters, counting the inserted spaces, throws
			// IndexOutOfRangeException.
			char [] arrName = new Char[100];
			int j;
			for(j=0; j<100; j++)
			{
				arrName[j] =  ' ';
			}
			j = 0;
			string sName;
			if(sStyleName.EndsWith("Style", true, null))
			{
				// EndsWith ignores case, but Replace acts on every "Style" written in exactly that
				// casing, not just the trailing one.
				sName = sStyleName.Replace("Style", " Style");
			}
			else
			{
				sName = sStyleName;
			}

			char [] arrayStyle = sName.ToCharArray(0, sName.Length);
			foreach(char letter in arrayStyle)
			{
				if(!Char.IsUpper(letter))
					arrName[j++] = letter;
				else
				{
					if(0 == j)
						arrName[j++] = letter;
					else
					{
						// Consecutive capitals stay together. Example: "TTypeValve" gives "TType
						// Valve", because the second T follows a capital and V follows a lowercase
						// letter.
						if(!Char.IsUpper(arrName[j-1]))
						{
							arrName[j++] = ' ';
							arrName[j++] = letter;
						}
						else
							arrName[j++] = letter;
					}
				}
			}

			// Trim drops the unused padding. The later double-space replace works in a single
			// pass, so three spaces in a row leave two.
			string nonTechieName = new string(arrName).Trim();
			string strNonTechieType = nonTechieName;
			// The prefixes are detected ignoring case but replaced only in the casing written
			// here. Example: "TType Valve" becomes "T-type Valve".
			if(nonTechieName.StartsWith("Tematype", true, null))
			{
				strNonTechieType = nonTechieName.Replace("TEMAtype", "TEMA type");
			}
			else if(nonTechieName.StartsWith("TType", true, null))
			{
				strNonTechieType = nonTechieName.Replace("TType", "T-type");
			}
			else if(nonTechieName.StartsWith("YType", true, null))
			{
				strNonTechieType = nonTechieName.Replace("YType", "Y-type");
			}

			// remove double spaces
			strNonTechieType = strNonTechieType.Replace("  ", " ");


			return strNonTechieType;
		}

		/// <summary>
		/// Reapplies each listed standard style's own symbol name and path through
		/// SetSymbolNamePath and shows progress in a modeless bar. Returns true when an exception
		/// stopped the work. Returns false otherwise, including the early exits for a null list,
		/// another style type or an empty list.
		/// </summary>
		public static bool SyncStylesWithLib(ref ListBox lbox, StyleType type)
		{
			if(null == lbox)
			{
				return false;
			}

			if(type != StyleType.StandardStyle)
			{
				return false;
			}

			int nStyleNum;
			nStyleNum = lbox.Items.Count;
			if(nStyleNum<1)
			{
				return false;
			}

			//
			// start really work..
			//
			bool bErrorOccurred = false;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;

			db = doc.Database;

			string strErr = String.Empty;
			int nIndex = 0;

			ProgressBarCtrl progressBar = new ProgressBarCtrl();
			Application.ShowModelessDialog(null, progressBar, false);
			progressBar.Update();
			if (null != progressBar)
			{
				// The range 0 to n-1 lets ProgressStepTo(nIndex) reach the end on the last item.
				progressBar.BeginProgress(0, nStyleNum - 1);
			}

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary Dict = null;

					//
					// Get "PNP_*STYLE(S)/TAGFORMAT" dictionary for open and write access
					//
					if (type == StyleType.AppAnnoStyle)
						Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_3DANNOTATIONSTYLES"), OpenMode.ForWrite);
					else if (type == StyleType.TagFormat)
						Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForWrite);
					else if (type == StyleType.StandardStyle)
						Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForWrite);
					else
						Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForWrite);

					Autodesk.ProcessPower.Styles.Style styleObj = null;
				
					nIndex = 0;
					for(; nIndex<nStyleNum; nIndex++)
					{
						string sItem = lbox.Items[nIndex].ToString();						
						ObjectId styleId = Dict.GetAt(sItem);

						styleObj = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(styleId, OpenMode.ForWrite);

						if(styleObj == null)		// it is not found yet from PnID and PnP
							continue;

						if(null != progressBar)
							progressBar.SetCurStyleName(LocalResources.IDS_PROGRESS_UPDATING + sItem);
				
						string strClassName = styleObj.SymbolName;
						string sOldSymbolPath = styleObj.SymbolPath;
						string sOldShowInLabelPath = sOldSymbolPath;

						// Styles with no symbol name or no path are skipped and their names added
						// to strErr, one per line. The bar does not advance for these styles.
						if(String.IsNullOrEmpty(strClassName) || 
							String.IsNullOrEmpty(sOldSymbolPath))
						{
							strErr = string.Format("{0}\n{1}", strErr, sItem);
							continue;
						}

						// The symbol name is passed as both the first and last argument, with the
						// old path in between, so the style is rebound to the same symbol from the
						// same path.
						styleObj.SetSymbolNamePath(strClassName, sOldShowInLabelPath, strClassName);

						// Step Progress bar ..
						if ( null != progressBar)
						{
							progressBar.ProgressStepTo(nIndex);
						}
					}

					// All styles change in a single commit, so an exception before this point
					// discards every change.
					tr.Commit();
				}

				if (null != progressBar)
				{
					progressBar.Close();
				}
			}

			catch (Exception)
			{
				bErrorOccurred = true;
 
			}

			return bErrorOccurred;
		}

		/// <summary>
		/// Returns the symbol name of the named style. Returns an empty string when the name is
		/// empty, the type is TagFormat or unmapped, or any lookup fails.
		/// </summary>
		public static string GetBlockDefNameForStyle(string styleName, StyleType type)
		{
			string badRet = string.Empty;
			
			if (string.IsNullOrEmpty(styleName) == true)
			{
				return badRet;
			}

			string strDictName = string.Empty;
			switch (type) 
			{
			case StyleType.StandardStyle:
				strDictName = "PNP_STYLES";
				break;
			case StyleType.AnnotationStyle:
				strDictName = "PNP_ANNOTATIONSTYLES";
				break;
			case StyleType.AppAnnoStyle:
				strDictName = "PNP_3DANNOTATIONSTYLES";
				break;
			default:
				return badRet;
			}

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;

			db = doc.Database;

			try
			{
				using (Transaction tr = db.TransactionManager.StartTransaction())
				{
					DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
					DBDictionary pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);

					DBDictionary Dict = null;

					// A missing dictionary or key throws here and falls to the catch, which leaves
					// the empty result.
					Dict = (DBDictionary)tr.GetObject(pnpDict.GetAt(strDictName), OpenMode.ForRead);
				
					Autodesk.ProcessPower.Styles.Style styleObj = null;
					styleObj = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(Dict.GetAt(styleName), OpenMode.ForRead);

					if (styleObj != null)
					{
						badRet = styleObj.SymbolName;
					}

					// Nothing was changed; the commit only ends the read transaction.
					tr.Commit();
				}
			}

			catch (Exception)
			{
			}

			return (badRet);

		}

		/// <summary>
		/// Fills two parallel collections, names and their owning class names, for the given type.
		/// Returns true only when at least one name was found. Both outputs are created before any
		/// check, so callers always receive non-null collections, even when the result is false.
		/// </summary>
		public static bool GetExistingNames(StyleType type, bool b2d, out StringCollection arrFormatName, out StringCollection arrClassFormatBelongsTo)
		{
			arrFormatName = new StringCollection();
			arrClassFormatBelongsTo = new StringCollection();

			if (false == StyleUtil.ValidateStyleType(type))
			{
				return false;
			}

			// Handle Tag format through DataLinks.

			if (b2d == false && type == StyleType.TagFormat)
			{
				// 3D tag formats are read from the PnPTagFormat table of the Piping project's
				// database rather than from the drawing.
				try
				{
					Project prjPart = PlantApplication.ProjectPart("Piping");
					if (prjPart == null)
						return false;
					if (prjPart.DataLinksManager == null)
						return (false);
					PnPDatabase pnpDB = prjPart.DataLinksManager.GetPnPDatabase();
					if (pnpDB == null)
						return false;

					string tagFormatName = string.Empty;

					foreach (PnPRow Row in pnpDB.Tables["PnPTagFormat"].Rows)
					{
						tagFormatName = Row["Name"].ToString();
						// A row with an empty name is skipped together with its class, which keeps
						// both collections aligned by index.
						if (!string.IsNullOrEmpty(tagFormatName))
						{
							arrFormatName.Add(tagFormatName);
							arrClassFormatBelongsTo.Add(Row["ClassName"].ToString());
						}
					}
				}
				catch
				{
					return false;
				}

				if (arrFormatName.Count < 1)
				{
					return false;
				}
				return true;
			}

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = null;
			db = doc.Database;

			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				DBDictionary namedObjs = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
				DBDictionary pnpDict, wkDict = null;
				string sClassName = string.Empty;

				try
				{
					pnpDict = (DBDictionary)tr.GetObject(namedObjs.GetAt("Autodesk_PNP"), OpenMode.ForRead);
					if (type == StyleType.StandardStyle)
						wkDict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_STYLES"), OpenMode.ForRead);
					else if (type == StyleType.TagFormat)
						wkDict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_TAGFORMAT"), OpenMode.ForRead);
					else if (type == StyleType.AnnotationStyle)
						wkDict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_ANNOTATIONSTYLES"), OpenMode.ForRead);
					else if (type == StyleType.AppAnnoStyle)
						wkDict = (DBDictionary)tr.GetObject(pnpDict.GetAt("PNP_3DANNOTATIONSTYLES"), OpenMode.ForRead);
					else
						return (false);

					// Only annotation styles and tag formats carry a class. Other types add an
					// empty string so each class stays at the same index as its name.
					foreach (DBDictionaryEntry item in wkDict)
					{
						arrFormatName.Add(item.Key);

						sClassName = string.Empty;

						if (type == StyleType.AnnotationStyle)
						{
							Autodesk.ProcessPower.Styles.Style styleObj = (Autodesk.ProcessPower.Styles.Style)tr.GetObject(item.Value, OpenMode.ForRead);
							if (styleObj != null)
							{
								arrClassFormatBelongsTo.Add(styleObj.ClassName);
							}
						}
						else if(type == StyleType.TagFormat)
						{
							Autodesk.ProcessPower.TagFormats.TagFormat tagFormatObj = (Autodesk.ProcessPower.TagFormats.TagFormat)tr.GetObject(item.Value, OpenMode.ForRead);
							if (tagFormatObj != null)
							{
								arrClassFormatBelongsTo.Add(tagFormatObj.ClassName);
							}
						}
						else
						{
							arrClassFormatBelongsTo.Add(sClassName);
						}

					}
				}
				catch (Autodesk.AutoCAD.Runtime.Exception e)
				{
					// Only AutoCAD runtime exceptions are caught here. The message goes to the
					// command line, and false is returned with whatever was collected so far.
					ed.WriteMessage(e.ToString());
					return (false);
				}
			} // end of using tr

			if (arrFormatName.Count < 1)
			{
				return false;
			}
			return true;
		}
	
		/// <summary>
		/// Reports whether any table in the project's PnP database names this style in the
		/// attribute for its type. It uses the PnId project part for 2D and Piping for 3D. With no
		/// project, data links manager, database or tables it returns false, so the style counts as
		/// unused. Matching is exact and case-sensitive. With bShowWarning set, a message lists the
		/// users before true is returned.
		/// </summary>
		public static bool IsStyleInUse(string name, StyleType type, bool bShowWarning, bool b2d)
		{
			DataLinksManager dataLinksMgr = null;
			Project project = null;
			if (b2d == true)
			{
				project = PlantApplication.ProjectPart("PnId");
			}
			else
			{
				project = PlantApplication.ProjectPart("Piping");
			}

			if (project != null)
			dataLinksMgr = project.DataLinksManager;
				
			if (dataLinksMgr == null)
				return false;
	
			PnPDatabase pnpDB = dataLinksMgr.GetPnPDatabase();
			if (pnpDB == null)
				return false;

			PnPTables tables = pnpDB.Tables;
			if (tables == null)
				return false;

			// Annotation types keep this default string table; the other types replace it below.
			AppStringTableReader.StringTableType strTblType = AppStringTableReader.StringTableType.atANNOTATIONSTYLE;
			string attribute = null;
			switch (type)
			{
				case StyleType.TagFormat:
					attribute = "TagFormatName";
					strTblType = b2d == true ? AppStringTableReader.StringTableType.atTAGFORMAT : AppStringTableReader.StringTableType.tagFormat;
					break;
				case StyleType.StandardStyle:
					attribute = "GraphicalStyleName";
					strTblType = AppStringTableReader.StringTableType.atGRSTYLE;
					break;
				case StyleType.AnnotationStyle:
				case StyleType.AppAnnoStyle:
					attribute = "AnnotationStyleName";
					break;
				default:
					return false;
			}

			StringCollection users = new StringCollection();
			foreach (PnPTable table in tables)
			{
				// Any table whose attribute equals the name counts as a user of the style.
				string value = table.GetTableAttributeValue(attribute);
				if (name == value)
				{
					users.Add(table.Name);
				}
			}

			if (users.Count == 0)
				return false;

			if (bShowWarning == true)
			{
				// project cannot be null here, because dataLinksMgr could only have been set from
				// it.
				AppStringTableReader pStrTblReader = project.OwnerPlantProject.GetStringTableReader();
				string strNamespace = null;
				if (pStrTblReader != null)
				{
					if (pStrTblReader.FindLocalizedString(strTblType, name, ref strNamespace) == true)
					{
						// The message shows the localized style name when the string table has
						// one.
						name = strNamespace;
					}
				}

				// User table names are localized through the logical shape table, the 2D or 3D one
				// according to b2d.
				strTblType = (b2d) ? AppStringTableReader.StringTableType.atLOGICALSHAPE : AppStringTableReader.StringTableType.logicalShape;

				string brief;
				// Up to three users are named. Example with users "Pump" and "Valve": the
				// formatted message followed by " 'Pump', 'Valve'.". Four or more users give a
				// message with their count instead.
				if (users.Count < 4)
				{
					brief = String.Format(LocalResources.IDS_StyleInUse, name);
					bool first = true;
					foreach (string user in users)
					{
						if (first)
						{
							brief += " ";
							first = false;
						}
						else
						{
							brief += ", ";
						}
						brief += "'"; 
						strNamespace = user;
						if (pStrTblReader != null)
						{
							// A failed lookup may change strNamespace, so it is reset to the plain
							// table name.
							if (pStrTblReader.FindLocalizedString(strTblType, user, ref strNamespace) == false)
							{
								strNamespace = user;
							}
						}
						
						brief += strNamespace;
						brief += "'";
					}
					brief += ".";
				}
				else
				{
					brief = String.Format(LocalResources.IDS_StyleInUse2, name, users.Count);
				}
				MessageBox.Show(brief, (type == StyleType.TagFormat) ? LocalResources.IDS_TagDeleteAlertTitle : LocalResources.IDS_StyleDeleteAlertTitle, MessageBoxButtons.OK);
			}
			return true;						
		}
		#endregion
	}
}
