/*
 * Shows a drawing's thumbnail in a picture box. It reads the thumbnail from the local file when
 * that file exists, and otherwise from the project's document service. Local files are opened with
 * PnPProjectUtils.GetDatabase and read synchronously. Remote thumbnails come through PreviewSync,
 * a background worker that downloads the image and stores it, with the file's check-in time, in a
 * static cache shared by all controls. GetPreviewBitmap reuses a cached image while the server's
 * check-in time is not newer than the cached one. The picture box Tag holds the last requested
 * path, and a worker only updates the image while its own path still matches that Tag.
 */
using System.Diagnostics.CodeAnalysis;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class PreviewImageCtrl : UserControl
    {
        [Description("Dark Theme Back Color"), Category("Appearance")]
        public System.Drawing.Color DarkThemeBackColor { get; set; }
        [Description("Light Theme Back Color"), Category("Appearance")]
        public System.Drawing.Color LightThemeBackColor { get; set; }

        [Description("Dark Theme Fore Color"), Category("Appearance")]
        public System.Drawing.Color DarkThemeForeColor { get; set; }
        [Description("Light Theme Fore Color"), Category("Appearance")]
        public System.Drawing.Color LightThemeForeColor { get; set; }

        /// <summary>
        /// Maps a resolved file path to the check-in time and bitmap of its thumbnail. A worker
        /// puts a null value under the key before downloading and removes the key again if no image
        /// results.
        /// </summary>
        private static ConcurrentDictionary<string, Tuple<DateTime, Bitmap>> m_thumbnailCache =
            new ConcurrentDictionary<string, Tuple<DateTime, Bitmap>>();

        /// <summary>
        /// Static, so it holds the last file requested by any control; the worker's completion
        /// handler shows the image for the file it fetched.
        /// </summary>
        private static string selecteNodeFile = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public PreviewImageCtrl()
        {
            DarkThemeBackColor = ColorTranslator.FromHtml("#666666");
            LightThemeBackColor = ColorTranslator.FromHtml("#fafafa");

            DarkThemeForeColor = ColorTranslator.FromHtml("#cccccc");
            LightThemeForeColor = ColorTranslator.FromHtml("#646464");

            this.InitializeComponent();
        }

        /// <summary>
        /// get Preview Bitmap
        /// </summary>
        /// <param name="pfile"></param>
        /// <param name="prj"></param>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "This is very straight and easy to understand so left it as is")]
        public void GetPreviewBitmap(PnPProjectFile pfile, Project prj)
        {
            // A null file or project clears both the image and the Tag. A worker still running for
            // an earlier request then no longer matches the Tag and leaves the box alone.
            if (pfile == null || prj == null)
            {
                m_preview.Image = null;
                m_preview.Tag = null;
                return;
            }

            selecteNodeFile = prj.GetLocalResolvedFilePath(pfile);
            // The picture box keeps the path last asked of it, so a worker that ends later only
            // shows its image while that is still the file asked for.
            m_preview.Tag = selecteNodeFile;

            // Open the local file
            if (!string.IsNullOrEmpty(selecteNodeFile) &&
                System.IO.File.Exists(selecteNodeFile))
            {
                Bitmap bmp = null;
                bool bOpenInAutoCAD = false;

                // Only a database not reported as open in AutoCAD is disposed here, and its
                // thumbnail is read before that happens.
                var db = PnPProjectUtils.GetDatabase(selecteNodeFile, out bOpenInAutoCAD);
                if (db != null)
                {
                    bmp = db.ThumbnailBitmap;
                }
                if (!bOpenInAutoCAD && db != null)
                {
                    db.Dispose();
                }

                // Local files bypass the cache and the worker entirely; a null thumbnail leaves
                // the box empty.
                m_preview.Image = bmp;
                return;
            }

            var bReload = true;

            // Adding thumbnail bitmap cache for MFT file
            if (m_thumbnailCache.ContainsKey(selecteNodeFile) &&
                m_thumbnailCache[selecteNodeFile] != null)
            {
                // The cached image is reused only when signed in and the server's check-in time is
                // not later than the cached one. For example, an entry cached with time T serves a
                // file checked in at T or earlier, while a later check-in reloads. A null entry,
                // which marks a download in progress, also reloads.
                var docServer = prj.OwnerPlantProject.DocumentService;
                if (docServer != null && docServer.SignedIn &&
                    DateTime.Compare(
                        docServer.GetDocFile(pfile).CheckedInTime,
                        m_thumbnailCache[selecteNodeFile].Item1) <= 0)
                {
                    m_preview.Image = m_thumbnailCache[selecteNodeFile].Item2;
                    bReload = false;
                }
            }

            if (bReload)
            {
                // Each reload creates a new worker, and that worker reports back through the
                // picture box rather than through this control.
                var process = new PreviewSync(m_preview, prj, pfile);
                if (process == null)
                {
                    this.Visible = false;
                    return;
                }

                process.Start();
            }
        }

        /// <summary>
        /// Recalculate the picture box size
        /// </summary>
        /// <returns></returns>
        public bool RecalculatePictureBoxSize()
        {
            // Returns false and leaves the layout unchanged when there is no image.
            if (m_preview.Image == null)
            {
                return false;
            }

            // A 17-pixel strip at the bottom is kept for the image's label. When the image is
            // shorter than the height above it, the box is stretched to that height: in a control
            // 217 high, a 150-high image gives a box 200 high.
            if (m_preview.Image.Height < (this.Height - 17))
            {
                // minus image's label
                m_preview.Height = this.Height - 17;
            }

            // Zoom scales the image inside the box while keeping its aspect ratio. The box is then
            // centred horizontally in the control and vertically in the area above the label
            // strip.
            m_preview.SizeMode = PictureBoxSizeMode.Zoom;
            m_preview.Left = (this.Width - m_preview.Width) / 2;
            m_preview.Top = (this.Height - 17 - m_preview.Height) / 2;

            return true;
        }
        
        /// <summary>
        /// Synchronized Preview thumbnail image
        /// </summary>
        public class PreviewSync
        {
            /// <summary>
            /// Each instance serves one request: the target box, the project and the file. m_key,
            /// the resolved path, is only set once DoWork runs.
            /// </summary>
            private System.Windows.Forms.PictureBox m_pb = null;
            private Project m_prj = null;
            private PnPProjectFile m_pfile = null;
            private string m_key = null;

            /// <summary>
            /// The completed handler is raised through the synchronization context that was current
            /// when RunWorkerAsync was called, which on the UI thread lets it set the picture box
            /// image.
            /// </summary>
            readonly BackgroundWorker previewSyncWorker = new BackgroundWorker();
            public PreviewSync(object ctrl, Project prj, PnPProjectFile pfile)
            {
                // When ctrl is not a PictureBox, no handlers are attached and starting the worker
                // does nothing.
                PictureBox pb = ctrl as PictureBox;
                if (pb == null)
                {
                    return;
                }

                m_pb = pb;
                m_prj = prj;
                m_pfile = pfile;
                previewSyncWorker.DoWork += PreviewSyncWorker_DoWork;
                previewSyncWorker.RunWorkerCompleted += PreviewSyncWorker_RunWorkerCompleted;
            }

            /// <summary>
            /// Event of synchornized worker
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void PreviewSyncWorker_RunWorkerCompleted(
                object sender,
                RunWorkerCompletedEventArgs e)
            {
                // A newer request for this picture box keeps its own image.
                if (!string.Equals(m_pb.Tag as string, m_key))
                {
                    return;
                }

                // Reads the key of the file this worker fetched and shows its cached image, or none.
                if (!string.IsNullOrEmpty(m_key) && 
                    m_thumbnailCache.ContainsKey(m_key) && 
                    m_thumbnailCache[m_key] != null)
                {
                    // The cached bitmap is shown directly, so the cache and every box showing it
                    // share one instance.
                    m_pb.Image = m_thumbnailCache[m_key].Item2;
                }
                else
                {
                    // Reached when the download failed, when the user was not signed in, or when
                    // another worker holds the key. For example, a worker that lost the TryAdd
                    // race returns early and clears the box here.
                    m_pb.Image = null;
                }
            }

            /// <summary>
            /// Event of synchornized worker's main function
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            [SuppressMessage(
                "Microsoft.Usage",
                "CA2201:DoNotRaiseReservedExceptionTypes",
                Justification = "There's no any serious consequence since this just preview")]
            private void PreviewSyncWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                if (m_pfile == null)
                {
                    return;
                }

                // Same resolved path that GetPreviewBitmap stored in the box Tag; the match
                // between the two is what the completed handler checks.
                var key = m_prj.GetLocalResolvedFilePath(m_pfile);
                m_key = key;

                // add to thumbnail cache
                if (!m_thumbnailCache.ContainsKey(key))
                {
                    // The null placeholder is added under a lock. If TryAdd fails because another
                    // worker added the key after the ContainsKey check, this worker stops and
                    // leaves the download to that worker.
                    lock (m_thumbnailCache)
                    {
                        if(!m_thumbnailCache.TryAdd(key, null))
                            return;
                    }
                }

                Tuple<DateTime, Bitmap> val = null;
                try
                {
                    if (m_prj != null)
                    {
                        var plantProject = m_prj.OwnerPlantProject;

                        var docSrvr = m_prj.OwnerPlantProject.DocumentService;
                        if (docSrvr != null && docSrvr.SignedIn)
                        {
                            // The file is passed cast to PnPProjectDrawing, which is null for any
                            // other kind of file. Any exception from the service or from building
                            // the bitmap ends in the catch, which clears val.
                            using (var strm = docSrvr.GetThumbnail(m_pfile as PnPProjectDrawing))
                            using (var img = new Bitmap(strm))
                            {
                                // The image is copied into a new Bitmap so the cached copy does
                                // not depend on the stream, which is disposed when the using
                                // blocks end.
                                val = new Tuple<DateTime, Bitmap>(
                                    docSrvr.GetDocFile(m_pfile).CheckedInTime, new Bitmap(img));
                                m_thumbnailCache[key] = val;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    val = null;
                }
                finally
                {
                    // When no image was produced, the placeholder entry is removed so that a later
                    // request starts a fresh download.
                    if (val == null)
                    {
                        lock (m_thumbnailCache)
                        {
                            if (m_thumbnailCache.ContainsKey(key))
                            {
                                m_thumbnailCache.TryRemove(key, out val);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// start Synchronization
            /// </summary>
            public void Start()
            {
                // RunWorkerAsync throws if this worker is already busy; GetPreviewBitmap starts
                // each PreviewSync once.
                this.previewSyncWorker.RunWorkerAsync();
            }
        }
    }
}
