/*
 * Adapts a PnPDataGridMainFrame to the public PnPDataManager surface. Initialize stores the frame
 * and builds four wrapper objects: the data view, the mode combo, the tree view and the
 * export/import tool strips. Each wrapper is given this manager so it can reach back to it. Nearly
 * every other member forwards straight to the frame, so the frame is the shared state and must be
 * set before any of them is used.
 */
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
namespace Autodesk.ProcessPower.PnPDataManager
{
	internal class InternalPnPDataManager : PnPDataManager
	{
		/// <summary>
		/// Backing field for MainFrame. Every forwarding member reads it, so it stays null if the
		/// constructor was given null and Initialize was never called.
		/// </summary>
		private PnPDataGridMainFrame m_MainFrame;

		private InternalPnPDataManagerModes m_DMModes;
		private InternalPnPDataManagerTreeView m_DMTreeView;
		private InternalPnPDataManagerDataView m_DMDataView;
		private InternalPnPDataManagerToolStripMenu m_DMToolStripMenu;

		internal InternalPnPDataManager(PnPDataGridMainFrame internaldm)
		{
			// A null frame skips Initialize quietly here, whereas calling Initialize directly with
			// null reports DMInitialError.
			if (internaldm != null)
			{
				Initialize(internaldm);
			}
		}

		public override PnPDataManagerModes DMModes
		{
			get
			{
				return m_DMModes;
			}
		}

		public override PnPDataManagerTreeView DMTreeView
		{
			get
			{
				return m_DMTreeView;
			}
		}

		public override PnPDataManagerDataView DMDataView
		{
			get
			{
				return m_DMDataView;
			}
		}

		public override PnPDataManagerToolStripMenu DMToolStripMenu
		{
			get
			{
				return m_DMToolStripMenu;
			}
		}

		/// <summary>
		/// Reads and writes the frame's own Visible flag, so the manager holds no visibility state
		/// of its own.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return MainFrame.Visible;
			}

			set
			{
				MainFrame.Visible = value;
			}
		}


		public PnPDataGridMainFrame MainFrame
		{
			get
			{
				return m_MainFrame;
			}
			set
			{
				m_MainFrame = value;
			}
		}

		public override Project CurrentProjectPart
		{
			get
			{
				return MainFrame.ProjectPart;
			}
		}

		public override void RefreshFrame(bool ignoreSavedState)
		{
			MainFrame.RefreshFrame( false );
		}

		public override void DocumentBecameCurrent(Document doc)
		{
			MainFrame.DocumentBecameCurrent(doc);
		}

		public override void PrintDataView()
		{
			MainFrame.PrintView();
		}

		public override void RemoveDataViewFilter()
		{
			MainFrame.RemoveFilter();
		}

		public override void ResetCurrentNodeColumnOrder()
		{
			MainFrame.resetColumnOrderClick();
		}

		public override void ResetNodeColumnOrder(string modeid, string name)
		{
			MainFrame.ResetNodeColumnOrder(modeid, name);
		}

		public override void ResetAllChildNodeColumnOrders()
		{
			MainFrame.resetAllChildColumnOrderClick();
		}

		public override void ShowImpliedSelection()
		{
			MainFrame.ShowImpliedSelection();
		}

		public override Extents3d GetGeometricExtents(int rowId,int dwgId)
		{
			return MainFrame.GetGeometricExtents(rowId,dwgId);
		}

		public override void ExportCurrentNode()
		{
			MainFrame.ExportClick();
		}

		public override void ImportCurrentNode()
		{
			MainFrame.ImportClick();
		}
		protected void AssertMainFrameAvailable()
		{
		}

		protected void Initialize(PnPDataGridMainFrame mainFrame)
		{
			if (mainFrame == null)
			{
				PnPDMException.ThrowException(PnPDMStatus.DMInitialError);
			}
			m_MainFrame = mainFrame;

			// Each wrapper is built with this manager and then bound to the matching control of
			// the frame. The tree view wrapper gets the whole frame rather than one control.
			m_DMDataView = new InternalPnPDataManagerDataView(this);
			m_DMDataView.Initialize(mainFrame.gridView);

			m_DMModes = new InternalPnPDataManagerModes(this);
			m_DMModes.Initialize(mainFrame.ModeComboBox);

			m_DMTreeView = new InternalPnPDataManagerTreeView(this);
			m_DMTreeView.Initialize(mainFrame);

			m_DMToolStripMenu = new InternalPnPDataManagerToolStripMenu(this);
			m_DMToolStripMenu.Initialize(mainFrame.ExportToolStrip, mainFrame.ImportToolStrip);
		}
	}
}
