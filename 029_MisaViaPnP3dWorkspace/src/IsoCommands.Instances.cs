/*
 * Holds one instance of each isometric ribbon command, all created together in the constructor and
 * exposed through read-only properties. Because every field is assigned in the constructor and no
 * property has a setter, each property returns the same non-null command object for the whole life
 * of an IsoCommands instance.
 */
namespace MisaVia.PnP3dWorkspace
{
    public class IsoCommands
    {
        /// <summary>
        /// The null initializers are replaced in the constructor before any property can be read,
        /// so callers never see them.
        /// </summary>
        private FloorSymbolCmd m_floorSymbolCmd = null;
        private FlowArrowCmd m_flowArrowCmd = null;
        private InsulationSymbolCmd m_insulationSymbolCmd = null;
        private LocationPointCmd m_locationPointCmd = null;
        private StartpointCmd m_startPointCmd = null;
        private BreakpointCmd m_breakPointCmd = null;
        private ReferenceDimensionCmd m_referenceDimensionCmd = null;
        private DrawAreaCmd m_drawAreaCmd = null;
        private NoDrawAreaCmd m_noDrawAreaCmd = null;
        private BOMCmd m_BOMCmd = null;
        private CutPieceCmd m_cutPieceCmd = null;
        private WeldListCmd m_weldListCmd = null;
        private SpoolListCmd m_spoolListCmd = null;

        /// <summary>
        /// Each property only returns its field and creates nothing, so repeated reads give the
        /// same command object.
        /// </summary>
        public FloorSymbolCmd FloorSymbol
        {
            get
            {
                return m_floorSymbolCmd;
            }
        }

        public FlowArrowCmd FlowArrow
        {
            get
            {
                return m_flowArrowCmd;
            }
        }

        public InsulationSymbolCmd InsulationSymbol
        {
            get
            {
                return m_insulationSymbolCmd;
            }
        }

        public LocationPointCmd LocationPoint
        {
            get
            {
                return m_locationPointCmd;
            }
        }

        public StartpointCmd StartPoint
        {
            get
            {
                return m_startPointCmd;
            }
        }

        public BreakpointCmd BreakPoint
        {
            get
            {
                return m_breakPointCmd;
            }
        }

        public ReferenceDimensionCmd ReferenceDimension
        {
            get
            {
                return m_referenceDimensionCmd;
            }
        }

        public DrawAreaCmd DrawArea
        {
            get
            {
                return m_drawAreaCmd;
            }
        }

        public NoDrawAreaCmd NoDrawArea
        {
            get
            {
                return m_noDrawAreaCmd;
            }
        }

        public BOMCmd BOM
        {
            get
            {
                return m_BOMCmd;
            }
        }

        public CutPieceCmd CutPiece
        {
            get
            {
                return m_cutPieceCmd;
            }
        }

        public WeldListCmd WeldList
        {
            get
            {
                return m_weldListCmd;
            }
        }

        public SpoolListCmd SpoolList
        {
            get
            {
                return m_spoolListCmd;
            }
        }

        /// <summary>
        /// Builds all thirteen commands at once; adding a command means adding a field, a property
        /// and a line here.
        /// </summary>
        public IsoCommands()
        {
            m_floorSymbolCmd = new FloorSymbolCmd();
            m_flowArrowCmd = new FlowArrowCmd();
            m_insulationSymbolCmd = new InsulationSymbolCmd();
            m_locationPointCmd = new LocationPointCmd();
            m_startPointCmd = new StartpointCmd();
            m_breakPointCmd = new BreakpointCmd();
            m_referenceDimensionCmd = new ReferenceDimensionCmd();
            // DrawArea and NoDrawArea are separate objects that both send the draw-area command;
            // NoDrawArea always adds _N, while DrawArea sends it plain or with _R depending on
            // whether a draw area exists.
            m_drawAreaCmd = new DrawAreaCmd();
            m_noDrawAreaCmd = new NoDrawAreaCmd();
            // BOM, CutPiece, WeldList and SpoolList all queue the same table-placement command and
            // differ only in the option letter they pass (_B, _C, _W, _S).
            m_BOMCmd = new BOMCmd();
            m_cutPieceCmd = new CutPieceCmd();
            m_weldListCmd = new WeldListCmd();
            m_spoolListCmd = new SpoolListCmd();
        }
    }
}
