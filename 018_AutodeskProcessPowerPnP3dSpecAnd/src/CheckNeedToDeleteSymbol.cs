/*
 * Finds branch symbols whose part family has no parts left in the spec and works out new branch
 * table cell text with those symbols removed. SetBranchTableEditor must be called first; Start
 * then stores the spec, the cell text boxes and an optional ready-made symbol list, and runs
 * CheckBranchSymbol on the caller's thread. Every read of a WPF control goes through the editor's
 * Dispatcher.Invoke, which blocks until the UI thread has run it. A lock-guarded running flag
 * keeps two checks from running at the same time.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    class CheckNeedToDeleteSymbol
    {
        /// <summary>
        /// Read and written only under lock(this); a call that finds it set returns at once instead
        /// of running a second check.
        /// </summary>
        private bool bSelfRunning;
        private SpecFileObject m_spec;
        private ICollection m_textBoxCollection;
        /// <summary>
        /// When Start passes a list, it is used as given and GetNeedDeletedSymbols is not called.
        /// </summary>
        private StringCollection m_deletedBranchSymbols;
        private BranchTableEditorV2 m_BranchTableEditor;
        public CheckNeedToDeleteSymbol()
        {
            m_BranchTableEditor = null;
            m_spec = null;
            m_textBoxCollection = null;
            m_deletedBranchSymbols = null;
        }
        public void SetBranchTableEditor(BranchTableEditorV2 branchTableEditor)
        {
            m_BranchTableEditor = branchTableEditor;
        }

        /// <summary>
        /// Walks the cached symbol-to-family map, skipping Pipe entries whatever their case, and
        /// collects each symbol whose part type and family ID match no parts in the spec. For
        /// example, a symbol mapped to a family with zero parts is returned. An exception ends the
        /// scan and returns whatever was collected before it.
        /// </summary>
        private StringCollection GetNeedDeletedSymbols()
        {
            System.Collections.Generic.Dictionary<string, BranchSymbolPartTypeFamilyIDRelation> cachedSymbolFamilyDict = BranchTableHelper.GetCachedSymbolFamilyDict(m_BranchTableEditor.CurrentSpecFile.PipePartSpecification, false);

            StringCollection sc = new StringCollection();
            try
            {
                foreach (BranchSymbolPartTypeFamilyIDRelation symbol in cachedSymbolFamilyDict.Values)
                {
                    if (String.Equals(symbol.PartType, "Pipe", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var parts = BranchTableHelper.GetPartsByPartFamilyID(m_spec.PipePartSpecification, symbol.PartType, symbol.PartFamilyID);
                    if (parts.Count == 0)
                    {
                        sc.Add(symbol.SymbolName);
                    }
                }
            }
            catch (Exception)
            {
            }
            return sc;
        }
        /// <summary>
        /// Does nothing unless the editor is visible. Because Invoke blocks, the captured flag is
        /// set before it is tested.
        /// </summary>
        private void CheckBranchSymbol()
        {
            bool bBranchTableVisible = false;
            m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, new DummyDelegate(delegate ()
            {
                bBranchTableVisible = m_BranchTableEditor.IsVisible;
            }));
            if (!bBranchTableVisible)
            {
                return;
            }
            // Checking and setting the flag under one lock keeps two callers from both seeing
            // false.
            lock (this)
            {
                if (bSelfRunning)
                {
                    return;
                }
                bSelfRunning = true;
            }
            StringCollection deletedSymbols;
            if (m_deletedBranchSymbols == null)
            {
                deletedSymbols = GetNeedDeletedSymbols();
            }
            else
            {
                deletedSymbols = m_deletedBranchSymbols;
            }
            ArrayList cellUpdateCollection = null;
            if (deletedSymbols.Count > 0)
            {
                StringCollectionData scData = new StringCollectionData(deletedSymbols);
                m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, new DummyDelegate(() =>
                {
                }));
                cellUpdateCollection = new ArrayList();
                // An item that is not a TextBox, or whose Tag is not a ControlTag, leaves tag null
                // and is skipped.
                foreach (object o in m_textBoxCollection)
                {
                    ControlTag tag = null;
                    m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, new DummyDelegate(() =>
                    {
                        TextBox txt = o as TextBox;
                        if (txt != null)
                        {
                            tag = txt.Tag as ControlTag;
                        }
                    }));
                    if (tag != null)
                    {
                        // For example, a cell holding symbols A and B with B deleted keeps only A.
                        // The new text is formatted stacked vertically and recorded with the
                        // cell's row and column.
                        StringCollection symbols = MultiBranchDlgHelper.TryParseMultiBranches(tag.Text);
                        bool needUpdateCell = false;
                        foreach (string deletedSymbol in deletedSymbols)
                        {
                            if (symbols.Contains(deletedSymbol))
                            {
                                needUpdateCell = true;
                                // StringCollection.Remove drops only the first occurrence of the
                                // symbol.
                                symbols.Remove(deletedSymbol);
                            }
                        }
                        if (needUpdateCell)
                        {
                            string newCellText = Helper.FormatBranchCellText(DisplayBranchCellsStyle.StackedVertically, symbols);
                            SpecifiedBranchCell newCell = new SpecifiedBranchCell(tag.RowIndex, tag.ColIndex, newCellText);
                            cellUpdateCollection.Add(newCell);
                        }
                    }
                }
                if (cellUpdateCollection.Count > 0)
                {
                    m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, new DummyDelegate(() =>
                    {
                        bool bEditorIsVisible = m_BranchTableEditor.IsVisible;
                    }));
                }
            }
            // Clears the flag so the next call can run.
            lock (this)
            {
                bSelfRunning = false;
            }
        }
        private delegate void DummyDelegate();

        /// <summary>
        /// Returns without work if no editor has been set, or if spec or textBoxCollection is null.
        /// deletedSymbols may be null, and the symbols are then worked out from the spec.
        /// </summary>
        public void Start(SpecFileObject spec, ICollection textBoxCollection, StringCollection deletedSymbols)
        {
            if (m_BranchTableEditor == null)
            {
                return;
            }
            if (spec == null)
            {
                return;
            }
            if (textBoxCollection == null)
            {
                return;
            }
            m_deletedBranchSymbols = deletedSymbols;
            m_spec = spec;
            m_textBoxCollection = textBoxCollection;
            CheckBranchSymbol();
        }
    }
}
