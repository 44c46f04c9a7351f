using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPRevisionCloud
{
  /// <summary>The native revision cloud manager: a handle to the clouds it drew (their ids by drawing id).</summary>
  internal struct PnPRevCloudManager
  {
    public IntPtr Clouds;
  }

  /// <summary>A project part's native links manager: a handle to the part's DataLinksManager.</summary>
  internal struct AcPpDataLinksManager
  {
    public IntPtr Manager;
  }

  /// <summary>A native drawing database (only its address is passed).</summary>
  internal struct AcDbDatabase
  {
  }

  /// <summary>The native side of the revision cloud manager.</summary>
  internal static unsafe class Module1
  {
    /// <summary>Forgets the clouds of a drawing leaving the project; when it is open, they are erased from it.</summary>
    internal static void DwgToBeRemoved(PnPRevCloudManager* manager, int dwgId, AcDbDatabase* database)
    {
      if (manager == null)
        return;
      Dictionary<int, List<ObjectId>> clouds = RevCloudManager.CloudsOf(manager);
      List<ObjectId> ids;
      if (!clouds.TryGetValue(dwgId, out ids))
        return;
      if (database != null)
        RevCloudManager.Erase(ids);
      clouds.Remove(dwgId);
    }
  }

  /// <summary>
  /// The revision clouds the Data Manager's import draws: each object whose values an import changed gets a cloud
  /// of arcs around its extents in its drawing; resetting the import's changes erases them; the Data Manager's
  /// hide-revision-clouds button hides and shows them.
  /// </summary>
  internal partial class RevCloudManager
  {
    private static readonly Dictionary<DataLinksManager, IntPtr> s_linksManagers = new Dictionary<DataLinksManager, IntPtr>();
    private bool m_bHidden;

    public override unsafe void Initialize(PnPDataManager.PnPDataManager dm)
    {
      m_dm = dm;
      m_pPnPRevCloudManager = (PnPRevCloudManager*)Marshal.AllocHGlobal(sizeof(PnPRevCloudManager));
      m_pPnPRevCloudManager->Clouds = GCHandle.ToIntPtr(GCHandle.Alloc(new Dictionary<int, List<ObjectId>>()));
      PnPDMToolStripButton hide = GetHideRevCloudsButton();
      if (hide != null)
        hide.Click += HideRevCloudsClicked;
      AddReactors(dm);
    }

    public override unsafe void Terminate()
    {
      PnPDMToolStripButton hide = GetHideRevCloudsButton();
      if (hide != null)
        hide.Click -= HideRevCloudsClicked;
      RemoveReactors(m_dm);
      if (m_pPnPRevCloudManager != null)
      {
        GCHandle.FromIntPtr(m_pPnPRevCloudManager->Clouds).Free();
        Marshal.FreeHGlobal((IntPtr)m_pPnPRevCloudManager);
        m_pPnPRevCloudManager = null;
      }
      m_dm = null;
    }

    /// <summary>Draws a cloud around an object an import changed (not for the import's end, nor while the APIs are off).</summary>
    public override unsafe void ProcessImportChange(Project prj, int pnpid, int dwgid, ObjectId oid, PpObjectId ppoid, PnPDataGridViewImportEventType importEvent)
    {
      if (m_bDisableApis || m_pPnPRevCloudManager == null || importEvent != PnPDataGridViewImportEventType.Changed || oid.IsNull)
        return;
      Extents3d extents = (Extents3d)GetObjectExtents(pnpid, dwgid);
      Dictionary<int, List<ObjectId>> clouds = CloudsOf(m_pPnPRevCloudManager);
      if (!clouds.ContainsKey(dwgid))
        clouds[dwgid] = new List<ObjectId>();
      clouds[dwgid].AddRange(DrawCloud(oid.Database, extents, !m_bHidden));
    }

    public override unsafe void ImportChangesReset(PnPDataManager.PnPDataManager dm)
    {
      if (m_pPnPRevCloudManager == null)
        return;
      Dictionary<int, List<ObjectId>> clouds = CloudsOf(m_pPnPRevCloudManager);
      foreach (List<ObjectId> ids in clouds.Values)
        Erase(ids);
      clouds.Clear();
    }

    /// <summary>The part's native links manager (one per links manager, kept while the session lasts).</summary>
    private static unsafe AcPpDataLinksManager* GetDataLinksManager(Project project)
    {
      if (project == null || project.DataLinksManager == null)
        return null;
      IntPtr native;
      if (!s_linksManagers.TryGetValue(project.DataLinksManager, out native))
      {
        native = Marshal.AllocHGlobal(sizeof(AcPpDataLinksManager));
        ((AcPpDataLinksManager*)native)->Manager = GCHandle.ToIntPtr(GCHandle.Alloc(project.DataLinksManager));
        s_linksManagers[project.DataLinksManager] = native;
      }
      return (AcPpDataLinksManager*)native;
    }

    internal static unsafe Dictionary<int, List<ObjectId>> CloudsOf(PnPRevCloudManager* manager)
    {
      return (Dictionary<int, List<ObjectId>>)GCHandle.FromIntPtr(manager->Clouds).Target;
    }

    internal static void Erase(List<ObjectId> ids)
    {
      foreach (ObjectId id in ids)
      {
        if (id.IsErased)
          continue;
        using (Transaction tr = id.Database.TransactionManager.StartTransaction())
        {
          tr.GetObject(id, OpenMode.ForWrite).Erase();
          tr.Commit();
        }
      }
    }

    /// <summary>Hides the clouds drawn, or shows them again.</summary>
    private unsafe void HideRevCloudsClicked(object sender, PnPDMToolStripEventArgs args)
    {
      m_bHidden = !m_bHidden;
      if (m_pPnPRevCloudManager == null)
        return;
      foreach (List<ObjectId> ids in CloudsOf(m_pPnPRevCloudManager).Values)
      {
        foreach (ObjectId id in ids)
        {
          using (Transaction tr = id.Database.TransactionManager.StartTransaction())
          {
            ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Visible = !m_bHidden;
            tr.Commit();
          }
        }
      }
    }

    /// <summary>
    /// Half-circle arcs bulging outward along each side of the extents grown by a tenth of their larger side (at
    /// least 1), about four arcs to the shorter side.
    /// </summary>
    private static List<ObjectId> DrawCloud(Database db, Extents3d extents, bool visible)
    {
      double margin = Math.Max(1.0, 0.1 * Math.Max(extents.MaxPoint.X - extents.MinPoint.X, extents.MaxPoint.Y - extents.MinPoint.Y));
      Point3d min = new Point3d(extents.MinPoint.X - margin, extents.MinPoint.Y - margin, extents.MinPoint.Z);
      Point3d max = new Point3d(extents.MaxPoint.X + margin, extents.MaxPoint.Y + margin, extents.MinPoint.Z);
      double arc = Math.Min(max.X - min.X, max.Y - min.Y) / 4;
      Point3d[] corners = { min, new Point3d(max.X, min.Y, min.Z), max, new Point3d(min.X, max.Y, min.Z) };
      double[] outward = { -Math.PI / 2, 0, Math.PI / 2, Math.PI };
      List<ObjectId> ids = new List<ObjectId>();
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
        for (int side = 0; side < 4; side++)
        {
          Point3d from = corners[side];
          Vector3d along = corners[(side + 1) % 4] - from;
          int count = Math.Max(1, (int)Math.Round(along.Length / arc));
          for (int i = 0; i < count; i++)
          {
            Point3d center = from + along * ((i + 0.5) / count);
            Arc cloudArc = new Arc(center, along.Length / count / 2, outward[side] - Math.PI / 2, outward[side] + Math.PI / 2);
            cloudArc.SetDatabaseDefaults(db);
            cloudArc.Visible = visible;
            ids.Add(space.AppendEntity(cloudArc));
            tr.AddNewlyCreatedDBObject(cloudArc, true);
          }
        }
        tr.Commit();
      }
      return ids;
    }
  }
}
