using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dEquipment;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
	/// <summary>
	/// Dialog state for editing an equipment item's nozzles. It owns the sorted nozzle contexts and
	/// the index of the one being edited, and keeps that index in step with the port index shared
	/// through UIWrapper.
	/// </summary>
	public class EquipmentDataContext : DataContext
	{
		#region Constructor and Destructor

		/// <summary>
		/// The nozzle list is built lazily on first access to Nozzles. Index -1 means no nozzle is
		/// being edited until a port index or nozzle index is set.
		/// </summary>
		public EquipmentDataContext(ObjectId equipId, EquipmentType eqt)
		{
			m_equipmentId = equipId;
			m_equipmentType = eqt;

			m_nozzleIndex = -1;
			m_nozzles = null;

			m_activeTab = 0;

			//get valid subtypes
			m_PartSubTypes = PnP3dPipingClass.getClassSubtypes(NozzleTableName, "PipeRunComponent");
		}

		#endregion

		#region Fields

		protected EquipmentType m_equipmentType;
		protected List<NozzleDataContext> m_nozzles;
		protected int m_nozzleIndex;
		protected int m_activeTab;
		protected ObjectId m_equipmentId;
		protected List<P3dSubType> m_PartSubTypes;
		private const string NozzleTableName = "Nozzle";

		#endregion

		#region Events

		//Provide an event fired just before the m_nozzleIndex changes.
		public event EventHandler NozzleIndexChanging;

		#endregion

		#region Properties

		public EquipmentType EquipmentType
		{
			get
			{
				return m_equipmentType;
			}
		}

		public ObjectId EquipmentObjectId
		{
			get { return m_equipmentId; }
		}

		public int ActiveTab
		{
			get { return m_activeTab; }
			set
			{
				// Notifies only on a real change, which avoids redundant UI refreshes.
				if (m_activeTab != value)
				{
					m_activeTab = value;
					NotifyPropertyChanged("ActiveTab");
				}
			}
		}

		/// <summary>
		/// Called after a new nozzle was added.
		/// </summary>
		/// <param name="newCurrentPortIndex">The port index of the current nozzle.</param>
		public void NozzleAdded(int newCurrentPortIndex)
		{
			// The list only grows here. New contexts take the equipment nozzle indices from the
			// old count upward, and the whole list is then resorted.
			if (m_nozzles.Count < m_equipmentType.Nozzles.Count)
			{
				// A new list instance lets the bound list control notice the change and refresh.
				m_nozzles = new List<NozzleDataContext>(m_nozzles);
				for (int i = m_nozzles.Count; i < m_equipmentType.Nozzles.Count; i++)
				{
					m_nozzles.Add(new NozzleDataContext(this, i));
				}
				m_nozzles.Sort();
			}
			// This is set after sorting, so the port index lookup maps to the position in the
			// sorted order.
			CurrentPortIndex = newCurrentPortIndex;
			NotifyPropertyChanged("Nozzles");
			NotifyPropertyChanged("CurrentNozzle");
			NotifyPropertyChanged("CurrentNozzleIndex");
		}

		/// <summary>
		/// Called after changing a nozzle's port index. A port index is one of the properties used to sort the nozzles.
		/// </summary>
		public void SortNozzles()
		{
			//The current nozzle should be preserved, so the user is working on the same nozzle before and after resorting.
			NozzleDataContext current = CurrentNozzle;
			// Raised before sorting while the current nozzle is still reachable, so handlers can store its edits.
			if (current != null)
				NotifyNozzleIndexChanging();

			//Create a new list so the resorted list will be a different instance, so the list control can notice to refresh.
			m_nozzles = new List<NozzleDataContext>(m_nozzles);
			m_nozzles.Sort();

			//Must search for the current nozzle in the newly sorted list, because the indexes are now invalid.
			m_nozzleIndex = -1;
			int i = 0;
			foreach (NozzleDataContext ndc in Nozzles)
			{
				if (ndc == current)
				{
					// The changing event was raised before sorting when a previous nozzle existed.
					// Otherwise the index stays -1 without an event.
					m_nozzleIndex = i;
					break;
				}
				i++;
			}

			NotifyPropertyChanged("Nozzles");
			NotifyPropertyChanged("CurrentNozzleIndex");
		}

		public string EquipmentTag
		{
			get { return m_equipmentType.EquipmentTag; }
		}

		//This is a shared property, so all the nozzles that use this dialog also use it.
		//The state is shared in UIWrapper during the dialog lifetime, since each dialog
		//must reload the state anyway on its own.
		public int CurrentPortIndex
		{
			get { return UIWrapper.m_currentPortIndex; }

			set
			{
				UIWrapper.m_currentPortIndex = value;
				int ndx = 0;
				foreach (NozzleDataContext ndc in Nozzles)
				{
					if (ndc.PortIndex == value)
					{
						CurrentNozzleIndex = ndx;
						return;
					}
					ndx++;
				}
				// No nozzle has this port index, so nothing is selected.
				CurrentNozzleIndex = -1;
			}
		}

		/// <summary>
		/// Remembers which nozzle is currently edited.
		/// -1 = no nozzle is edited
		/// 0 - (NozzleCount-1) = a nozzle is edited.
		/// </summary>
		public int CurrentNozzleIndex
		{
			get { return m_nozzleIndex; }

			set
			{
				if (value != m_nozzleIndex)
				{
					// Raised before m_nozzleIndex changes, so handlers still see the old
					// CurrentNozzle and can store its edits.
					NotifyNozzleIndexChanging();

					//save the new index
					m_nozzleIndex = value;

					//initialize from the equipment type definition - unless creating a new one
					NozzleDataContext ctx = CurrentNozzle;
					if (ctx != null)
						ctx.InitializeCurrent();
					// Keeps the shared port index consistent with the new index, so other dialogs
					// that reload UIWrapper state pick the same nozzle. It falls back to -1 when
					// the index is out of range.
					UIWrapper.m_currentPortIndex = ctx != null ? CurrentNozzle.PortIndex : -1;

					NotifyPropertyChanged("CurrentNozzle");
					NotifyPropertyChanged("CurrentNozzleIndex");
					NotifyPropertyChanged("CurrentPortIndex");
					NotifyPropertyChanged("AlignToNozzle");

					// The UI has different elements visible depending on whether 
					// we are looking at a nozzle with a straight section (e.g. A5 in the dropdown)
					// or a nozzle with only a conical section (e.g. A1).
					if (CurrentNozzle != null)
					{
						CurrentNozzleLocation = CurrentNozzle.Location;
						NotifyPropertyChanged("CurrentNozzleLocation");
					}
				}
			}
		}

		public bool CanAlignToNozzle()
		{
			// This requires a current nozzle, because both AlignToNozzles and IsStraightNozzle
			// dereference CurrentNozzle.
			return AlignToNozzles.Count > 0 && CurrentNozzle.IsStraightNozzle;
		}

		public int CurrentNozzleLocation
		{
			get { return CurrentNozzle.Location; }

			set
			{
				const int alignToNozzleLocation = 4;
				// If we select "Alignment to nozzle" but the precondition
				// was not satisfied we jump out right away. The combobox
				// will be prepared to show the old correct value. No 
				// notification needed since the displayed value did not
				// change
				if (value == alignToNozzleLocation && !CanAlignToNozzle())
				{
					return;
				}
				// If a different location value was selected we clear unnecessary
				// leftovers from eventual former alignment 
				// Old parent ndx / case ndx for alignment will be lost and have to be
				// re-selected by user if they change back again
				if (value != alignToNozzleLocation)
				{
					// -1 marks "no parent" and "no alignment case". Returning to location 4 later
					// means choosing them again.
					CurrentNozzle.NozzleInfo.ParentPortIndex = -1;
					CurrentNozzle.NozzleInfo.AlignCaseIndex = -1;
				}
				// Now set new location - whatever it is
				CurrentNozzle.Location = value;	
				// Auto-reparent everything not explicitly assigned a new parent
				// when the location is switched to "AlignToNozzle"
				if ((value == alignToNozzleLocation) && (AlignToNozzles.Count > 0) && (CurrentNozzle.ParentNozzleIndex <= 0))
				{
					CurrentNozzle.ParentNozzleIndex = AlignToNozzles[0].NozzleInfo.PortIndex;
					CurrentNozzle.StraightNozzleCaseIndex = 0;
				}
				// Declare explicitly to have everything in GUI updated correctly
				NotifyPropertyChanged("CurrentNozzleLocation");
			}
		}
		public int ParentNozzleLocation
		{
			get
			{
				int ndx = AlignToNozzles.FindIndex(p => p.NozzleInfo.PortIndex.Equals(CurrentNozzle.NozzleInfo.ParentPortIndex));
				// FindIndex returns -1 when no parent matches. Both that case and a match at
				// position 0 give 0, so the combobox always shows a valid entry.
				if (ndx <= 0)
					return 0;

				return ndx;
			}

			set
			{
				CurrentNozzle.ParentNozzleIndex = AlignToNozzles[value].NozzleInfo.PortIndex;
			}
		}

		/// <summary>
		/// Get the list of nozzles.
		/// Note: the Nozzle context must be fully initialized to match the model, otherwise
		/// some nozzles may be missed when iterating the PortIndex values.
		/// </summary>
		public List<NozzleDataContext> Nozzles
		{
			get
			{
				if (m_nozzles == null)
				{
					// There is one context per equipment-type nozzle index, sorted by
					// NozzleDataContext's own ordering, so list positions differ from those
					// indices.
					int ndx = m_equipmentType.Nozzles.Count;

					// create the list
					m_nozzles = new List<NozzleDataContext>(ndx);
					for (int i = 0; i < ndx; i++)
					{
						m_nozzles.Add(new NozzleDataContext(this, i));
					}

					//sort the list
					m_nozzles.Sort();
				}
				return m_nozzles;
			}
		}

		/// <summary>
		/// Get the CurrentNozzle, i.e. the last clicked nozzle in the 3d scene.
		/// Returns a valid nozzle, or null.
		/// </summary>
		public NozzleDataContext CurrentNozzle
		{
			get
			{
				int ndx = CurrentNozzleIndex;
				// Out-of-range values, including -1, give null rather than throwing.
				if (ndx >= 0 && ndx < Nozzles.Count)
				{
					return Nozzles[ndx];
				}
				return null;
			}
		}

		/// <summary>
		/// Function to determine whether the 'align to nozzle' option is appropriate for the nozzle at
		/// the current index.
		/// </summary>
		/// <returns>true if there is at least one other nozzle having straight segment and if the
		/// current nozzle is not used as AlignToNozzle by other nozzle. </returns>
		public bool AlignToNozzle
		{
			get {
				bool v = false;

				// There are other nozzles
				if ((Nozzles.Exists(p => p.NozzleInfo.PortIndex != CurrentNozzle.NozzleInfo.PortIndex
									&& (p.IsStraightNozzle != false
										|| p.IsBentNozzle != false)))
				   )
				{
					// A nozzle that is already a parent of another cannot itself be aligned, which
					// keeps alignment to a single level.
					if (!Nozzles.Exists(p => p.NozzleInfo.ParentPortIndex == CurrentNozzle.NozzleInfo.PortIndex))
						v = true;
				}

				return v;
			}
		}

		/// <summary>
		/// A subset of all nozzles containing only those that could be 
		/// selected as possible parents: other nozzles with a straight or 
		/// bent segment that are not children themselves
		/// </summary>
		public List<NozzleDataContext> AlignToNozzles
		{
			get {
				// ParentPortIndex of 0 or less means the nozzle is not aligned to another one, so
				// only non-children can become parents. The current nozzle is excluded.
				return Nozzles.FindAll(p => p.NozzleInfo.PortIndex != CurrentNozzle.NozzleInfo.PortIndex
                                            && p.NozzleInfo.ParentPortIndex <= 0
                                            && (p.IsStraightNozzle || p.IsBentNozzle));
			}
		}

		#endregion

		#region Help Functions

		/// <summary>
		/// Lookup of global name
		/// Input: global name
		/// Output: P3dSubType or null if not found
		/// </summary>
		public P3dSubType FindSubType(string globName)
		{
			foreach (P3dSubType t in m_PartSubTypes)
				if (t.GlobalName == globName)
					return t;

			return null;
		}

		/// <summary>
		/// Lookup of local name
		/// Input: local name
		/// Output: P3dSubType or null if not found
		/// </summary>
		public P3dSubType FindSubTypeByLocalName(string locName)
		{
			foreach (P3dSubType t in m_PartSubTypes)
				if (t.LocalName == locName)
					return t;

			return null;
		}

		/// <summary>
		/// Function to send the event providing the opportunity to store
		/// stuff before the index changes. If the eventual handlers crash
		/// for some reason the index would not have changed - leading to
		/// a situation without any chance to recover the lost data at all
		/// </summary>
		public void NotifyNozzleIndexChanging()
		{
			EventHandler safeEvtHandler;

			// seperate reading the event from triggering to
			// ensure that this could not be changed due to other incidents
			lock (this)
			{
				// The delegate is copied under the lock, so a handler detaching between the null
				// check and the call cannot cause a null invocation.
				safeEvtHandler = NozzleIndexChanging;
			}

			// the concrete call with self referencing sender and
			// empty (but not null) EventArgs
			if (safeEvtHandler != null)
				safeEvtHandler(this, new EventArgs());
		}
		#endregion
	}
}
