/*
 * Keeps the base class's m_modes list of PnPDataManagerMode objects in step with a
 * DataModeSelectionCombo. Initialize binds the combo and wraps every item already in it. AddMode
 * and AddDefaultMode add to both the combo and the list, and RemoveMode takes a mode out of both
 * and raises the removed event. Count, selection and index lookups read the combo, while
 * GetModeIndex searches the list.
 */
using System;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPDataManager
{
	public class InternalPnPDataManagerModes : PnPDataManagerModes
	{
		private DataModeSelectionCombo m_comboBox;

		internal InternalPnPDataManagerModes(PnPDataManager  dm)
				: base(dm)
		{
		}

		public override int Count
		{
			get {return m_comboBox.Items.Count;}
		}

		/// <summary>
		/// Null when nothing is selected or the selection is not a DataModeComboItem; otherwise the
		/// mode is found by its ModeId.
		/// </summary>
		public override PnPDataManagerMode CurrentMode
		{
			get
			{
				// get selected modeid, and find the corresponding mode object
				DataModeComboItem comboitem = m_comboBox.SelectedItem as DataModeComboItem;
				if (comboitem != null)
				{
					return GetMode(comboitem.ModeId);
				}
				return null;
			}
		}

		public override int SelectedIndex
		{
			get{ return m_comboBox.SelectedIndex;}
			set{ m_comboBox.SelectedIndex = value;}
		}
		
		public override string SelectedMode
		{
			get {return m_comboBox.SelectedDataMode;}
			set {m_comboBox.SelectedDataMode = value;}
		}

		public override PnPDataManagerMode AddMode(string modeId, string modeName, 
			PnPModeType modeType, Image image)
		{
			// Only custom modes are accepted; any other type returns null and leaves the combo
			// unchanged.
			if (modeType == PnPModeType.DMModeCustom)
			{
				DataModeComboItem comboItem = new DataModeComboItem(modeName, image, modeId, modeType );
				m_comboBox.Items.Add(comboItem);
				return AddMode(comboItem);
			}
			return null;
		}

		private PnPDataManagerMode AddMode(DataModeComboItem comItem)
		{
			PnPDataManagerMode mode = new PnPDataManagerMode(comItem);
			m_modes.Add(mode);

			// The added event fires here but not from AddDefaultMode, which appends to the list
			// without notifying.
			if ( m_modeAddedHandler != null )
			{
				m_modeAddedHandler(this, new PnPModeChangedArgs(base.DataManager, mode));
			}
			return mode;
		}
		
		public override PnPDataManagerMode AddDefaultMode(string defaultModeId)
		{
			DataModeComboItem comItem = m_comboBox.AddDefaultMode(defaultModeId);
			if (comItem != null)
			{
				PnPDataManagerMode  mode = new PnPDataManagerMode(comItem);
				m_modes.Add(mode);
				return mode;
			}
			return null;
		}

		public override void RemoveMode(string modeId)
		{
			if (Contains(modeId) == false)
			{
				PnPDMException.ThrowException(PnPDMStatus.DMItemNotExisted);
			}

			// The combo entry is removed before the list entry, and the removed event receives the
			// mode after both are gone.
			if (m_comboBox.RemoveMode(modeId) == false)
			{
				PnPDMException.ThrowException(PnPDMStatus.DMModeNotExisted);
			}

			// remove the mode obj from list
			PnPDataManagerMode mode = GetMode(modeId);
			if (mode == null)
			{
				PnPDMException.ThrowException(PnPDMStatus.DMModeNotExisted);
			}

			if (m_modes.Contains(mode))
			{
				m_modes.Remove(mode);
			}

			if ( m_modeRemovedHandler != null )
			{
				m_modeRemovedHandler(this, new PnPModeChangedArgs(base.DataManager, mode));
			}
		}

		public override void Refresh()
		{
			m_comboBox.Refresh();
		}

		public void Initialize(DataModeSelectionCombo comboBox)
		{
			m_comboBox = comboBox;
			foreach ( object item in m_comboBox.Items)
			{
				DataModeComboItem comItem = item as DataModeComboItem;
				// Every combo item must be a DataModeComboItem. Items without a ModeId get a new
				// GUID so they can be looked up by id like the rest.
				if (string.IsNullOrEmpty(comItem.ModeId))
				{
					// for default modes
					comItem.ModeId = Guid.NewGuid().ToString();
				}
				AddMode(comItem);
			}
		}

		public override PnPDataManagerMode GetModeByIndex(int comboIndex)
		{
			// Valid indexes run from 0 to Count-1. With 3 items, an index of 3 or -1 returns null.
			if (comboIndex < 0 || comboIndex > (m_comboBox.Items.Count -1)) return null;
			DataModeComboItem item = m_comboBox.Items[comboIndex] as DataModeComboItem;
			if (item == null) return null;
			return GetMode(item.ModeId);
		}

		public override int GetModeIndex(string modeId)
		{
			// The result is a position in m_modes, not in the combo, and is -1 when no mode has
			// that id.
			int retIndex = -1;
			for (int i=0;i<m_modes.Count; i++)
			{
				PnPDataManagerMode mode = m_modes[i] as PnPDataManagerMode;
				if (mode != null && mode.ModeId == modeId)
				{
					retIndex = i;
					break;
				}
			}
			return retIndex;
		}
	}
}
