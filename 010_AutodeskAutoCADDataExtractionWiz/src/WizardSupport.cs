// The wizard's helpers (ReadOnlyTransaction / DxUtil / DxTableWrapper2 / GlobalResources): a transaction that
// only reads, file name checks, recognising extraction tables, and the menu images (plain blank images).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>Opens objects for read; disposing ends it without changes.</summary>
    public sealed class ReadOnlyTransaction : IDisposable
    {
        /// <summary>
        /// Created in the constructor and used by every GetObject call until Dispose commits and
        /// releases it.
        /// </summary>
        private readonly Transaction m_transaction;

        public ReadOnlyTransaction(Database database) { m_transaction = database.TransactionManager.StartTransaction(); }

        /// <summary>
        /// Objects are always opened ForRead, so callers cannot get a writable object through this
        /// wrapper.
        /// </summary>
        public DBObject GetObject(ObjectId id) => m_transaction.GetObject(id, OpenMode.ForRead);

        public void Dispose()
        {
            // Commit runs before the transaction is disposed.
            m_transaction.Commit();
            m_transaction.Dispose();
        }
    }

    public static class DxUtil
    {
        /// <summary>
        /// Null short-circuits before Trim runs, and whitespace-only text also fails: "  " trims to
        /// length 0, so the result is false.
        /// </summary>
        public static bool IsStringValid(string value) => !string.IsNullOrEmpty(value) && value.Trim().Length > 0;

        public static string GetDatabaseFilename(Database database) => database.Filename;
    }

    public static class DxTableWrapper2
    {
        /// <summary>A table made by data extraction: one whose cells link to an extraction file.</summary>
        public static bool IsDxTable(ObjectId id)
        {
            // A null id, or one with no owning database, returns false without starting a
            // transaction.
            if (id.IsNull || id.Database == null)
                return false;
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                // The as-cast turns any object that is not a table into null, so such ids give
                // false rather than throwing.
                Table table = tr.GetObject(id, OpenMode.ForRead) as Table;
                tr.Commit();
                // HasDataLink still reads the table after Commit, inside the using block.
                return table != null && HasDataLink(table);
            }
        }

        private static bool HasDataLink(Table table)
        {
            // Scans row by row and stops at the first cell whose DataLink id is set; a table with
            // no rows or columns gives false.
            for (int row = 0; row < table.Rows.Count; row++)
                for (int column = 0; column < table.Columns.Count; column++)
                    if (!table.Cells[row, column].DataLink.IsNull)
                        return true;
            return false;
        }
    }

    public static class GlobalResources
    {
        /// <summary>
        /// Each property read builds a new 16x16 bitmap, so two reads return two separate Bitmap
        /// objects.
        /// </summary>
        private static Bitmap Blank() => new Bitmap(16, 16);

        public static Bitmap DE_sort_descending => Blank();
        public static Bitmap DE_sort_ascending => Blank();
        public static Bitmap DE_formula_column => Blank();
        public static Bitmap DE_filter_column => Blank();
        public static Bitmap DE_remove_filter => Blank();
        public static Bitmap DE_copyclip => Blank();
        public static Bitmap DE_preview => Blank();
        public static Bitmap DE_link_external_data => Blank();
    }
}
