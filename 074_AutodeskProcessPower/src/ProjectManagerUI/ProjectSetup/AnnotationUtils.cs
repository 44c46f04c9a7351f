/*
 * Helpers that read the isometric symbol drawing and shape annotation strings for the
 * project-setup dialogs. GetBlocks and GetBlockImage each open IsoSymbolStyles.dwg from the iso
 * folder into a side database. The first lists its named blocks with their attribute tags, and the
 * second renders one block to a WPF bitmap. Both swallow exceptions, so an unreadable file yields
 * an empty list or no image. GetGroupFormat builds a positional format string for a group of a
 * given size, and FormatFields turns qualified property names into the short forms used as
 * annotation fields.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AnnotationUtils
    {
        public static List<BlockInfo> GetBlocks()
        {
            var blocks = new List<BlockInfo>();
            try
            {
                // A database with no default drawing and no document, used only to read the file;
                // disposing it releases the file.
                using (var db = new Database(false, true))
                {
                    var filePath = Path.Combine(PnPIsoFilePathsManager.GetIsoPath(), "IsoSymbolStyles.dwg");
                    db.ReadDwgFile(filePath, FileOpenMode.OpenForReadAndWriteNoShare, true, null);
                    using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                        foreach (var btrId in bt)
                        {
                            // Model space and paper space are skipped by id. The name checks below
                            // also drop anonymous or unnamed blocks and other layout blocks whose
                            // names begin with those prefixes.
                            if (btrId == bt[BlockTableRecord.ModelSpace] || btrId == bt[BlockTableRecord.PaperSpace])
                            {
                                continue;
                            }

                            var btr = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                            if (btr == null || btr.IsAnonymous || string.IsNullOrEmpty(btr.Name) ||
                                btr.Name.StartsWith(BlockTableRecord.ModelSpace, StringComparison.InvariantCultureIgnoreCase) ||
                                btr.Name.StartsWith(BlockTableRecord.PaperSpace, StringComparison.InvariantCultureIgnoreCase))
                            {
                                continue;
                            }

                            var attts = new List<string>();
                            using (var it = btr.GetEnumerator())
                            {
                                // Tags are gathered only when the block reports attribute
                                // definitions. Duplicates are dropped with a case-sensitive check
                                // and the list is then sorted, so a block with tags B, A, B gives
                                // A, B.
                                if (btr.HasAttributeDefinitions && null != it)
                                {
                                    while (it.MoveNext())
                                    {
                                        var ent = tr.GetObject(it.Current, OpenMode.ForRead) as Entity;
                                        if (null == ent) continue;
                                        var attDef = ent as AttributeDefinition;
                                        if (attDef != null && !string.IsNullOrEmpty(attDef.Tag) && !attts.Contains(attDef.Tag))
                                        {
                                            attts.Add(attDef.Tag);
                                        }
                                    }
                                }

                            }
                            attts.Sort();
                            var blockInfo = new BlockInfo() { Name = btr.Name, Attributes = attts };
                            blocks.Add(blockInfo);
                        }
                        tr.Commit();
                    }
                }
                // Blocks are ordered by ordinal name comparison, so uppercase names sort before
                // lowercase ones.
                blocks.Sort(delegate (BlockInfo x, BlockInfo y) { return string.Compare(x.Name, y.Name, StringComparison.Ordinal); });
            }
            catch
            {
                // ignored
            }
            // If an exception occurs partway through the loop, the blocks gathered so far are
            // returned unsorted.
            return blocks;
        }

        /// <summary>
        /// Returns null for an empty name, an unknown block or any failure before the bitmap is
        /// built; width and height set the render size, 200 by 150 by default.
        /// </summary>
        public static BitmapImage GetBlockImage(string blockName, int width = 200, int height = 150)
        {
            if (string.IsNullOrEmpty(blockName))
            {
                return null;
            }
            BitmapImage image = null;
            try
            {
                using (var db = new Database(false, true))
                {
                    var filePath = Path.Combine(PnPIsoFilePathsManager.GetIsoPath(), "IsoSymbolStyles.dwg");
                    db.ReadDwgFile(filePath, FileOpenMode.OpenForReadAndWriteNoShare, true, null); using (var tr = db.TransactionManager.StartTransaction())
                    {
                        var blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        if (blockTable.Has(blockName))
                        {
                            var oid = blockTable[blockName];
                            if (!oid.IsNull)
                            {
                                // The rendered HBITMAP is a GDI handle, so the finally block frees
                                // it with DeleteObject even when the conversion throws.
                                var hBitmap = ImageUtils.GetBlockRenderedImage(oid, width, height, false);
                                try
                                {
                                using (var bitmap = System.Drawing.Image.FromHbitmap(hBitmap))
                                {
                                    image = new BitmapImage();
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        // The bitmap is re-encoded as BMP into memory because
                                        // BitmapImage loads from a stream. OnLoad reads the stream
                                        // fully at EndInit, so it can be disposed right after.
                                        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                                        ms.Position = 0;
                                        image.BeginInit();
                                        image.StreamSource = ms;
                                        image.CacheOption = BitmapCacheOption.OnLoad;
                                        image.EndInit();

                                    }
                                }
                                }
                                finally
                                {
                                    ImageUtils.DeleteObject(hBitmap);
                                }
                            }
                        }

                        tr.Commit();
                    }
                }
            }
            catch
            {
                // ignored
            }
            return image;
        }

        /// <summary>
        /// Builds one numbered placeholder per group member, each followed by a space: index 2
        /// gives "{0} {1} {2} ", and a negative index gives an empty string.
        /// </summary>
        public static string GetGroupFormat(int index)
        {
            var format = string.Empty;
            for (int i = 0; i <= index; i++)
            {
                format = format + "{" + i + "} ";
            }
            return format;
        }

        /// <summary>
        /// Null in gives null out, and a field without a dot passes through unchanged. Otherwise
        /// the text before the first dot decides. A P3dLineGroup prefix, in any case, is resolved
        /// through ATRUtils.GetAttributeId on the whole name. Any other prefix is dropped along
        /// with every space, so "Pipe.Nominal Size" becomes "NominalSize".
        /// </summary>
        public static Collection<string> FormatFields(Collection<string> fields)
        {
            if (fields == null)
            {
                return null;
            }
            var result = new Collection<string>();
            fields.ToList()?.ForEach((p) =>
            {
                var f = p;
                if (p.Contains("."))
                {
                    var index = p.IndexOf(".", StringComparison.Ordinal);
                    if (string.Compare(p.Substring(0, index), "P3dLineGroup", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        f = ATRUtils.GetAttributeId(p);
                    }
                    else
                    {
                        f = p.Substring(index + 1).Replace(" ", "");
                    }
                }
                result.Add(f);
            });
            return result;
        }
    }
}
