/*
 * Holds entities together with their transforms, geometry uses and output curves, and each
 * holder's Close disposes the entities it references. Dwg2dEntity pairs an entity with a transform
 * and orders such pairs. EntityData owns a list of GeomUse objects and closes each in turn.
 * DwgHlcCurve keeps one curve with its visibility and cached extents.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.ProcessPower.Drawings2d
{
  public struct Dwg2dEntity : IComparable< Dwg2dEntity >
  {
    private Entity m_entity;
    private Matrix3d  m_xform;

    public Dwg2dEntity( Entity entity, Matrix3d xform )
    {
      m_entity      = entity;
      m_xform       = xform;
    }

    /// <summary>
    /// XOR of both hashes; a null entity throws here, while CompareTo accepts null.
    /// </summary>
    public override int GetHashCode()
    {
      int entityHash = m_entity.GetHashCode();
      return m_xform.GetHashCode() ^ entityHash;
    }

    /// <summary>
    /// Any entity sorts before a null one, and a null entity sorts first. Equal entities with
    /// different transforms are ordered by comparing their transform elements in turn.
    /// </summary>
    public int CompareTo( Dwg2dEntity other )
    {
      int result;
      if ( null == other.m_entity )
      {
        result = 1;
      }
      else if ( null == m_entity )
      {
        result = -1;
      }
      else
      {
        result = m_entity.CompareTo( other.m_entity );
        // Entity comparison alone would rank one entity under two transforms as equal, so the
        // first unequal element of the two 16-element arrays decides; arrays differing only at
        // index 3 are ordered by element 3.
        if ( 0 == result && !other.m_xform.Equals(m_xform) )
        {
          double[] mine = m_xform.ToArray();
          double[] theirs = other.m_xform.ToArray();
          for ( int i = 0; 0 == result && i < mine.Length; ++i )
            result = mine[i].CompareTo( theirs[i] );
        }
      }
      return result;
    }

    [return : System.Runtime.InteropServices.MarshalAsAttribute( System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool op_Equality( ref Dwg2dEntity a )
    {
      return ( a.m_entity == m_entity  &&  a.m_xform == m_xform )? true : false;
    }

    [return : System.Runtime.InteropServices.MarshalAsAttribute( System.Runtime.InteropServices.UnmanagedType.U1)]
    [System.Runtime.CompilerServices.SpecialName]
    public bool op_Inequality( ref Dwg2dEntity a )
    {
      return ( ( a.m_entity != m_entity ) || ( a.m_xform != m_xform ) )? true : false;
    }

    public Entity BaseEntity
    {
      get{ return m_entity; }      
      set{ m_entity = value; }
    }

    /// <summary>
    /// An entity with a null ObjectId, such as one not yet added to a database, also reads as null
    /// even though BaseEntity is set.
    /// </summary>
    public bool IsNull
    {
      [return : System.Runtime.InteropServices.MarshalAsAttribute( System.Runtime.InteropServices.UnmanagedType.U1)]
      get{ return m_entity == null || m_entity.ObjectId.IsNull; }
    }

    public Matrix3d Xform
    {
      get{ return m_xform; }      
      set{ m_xform = value; }
    }
  };


  internal class GeomUse
  {
    public uint                   m_geomStatus;
    public Entity                 m_geometry;
    public List<Entity>           m_substitutes;
    public object                 m_info;

    public GeomUse()
    {
      m_geomStatus  = 0;
      m_geometry    = null;
      m_substitutes = null;
      m_info        = null;
    }

    /// <summary>
    /// Disposes the geometry and each non-null substitute, drops the list and resets the status to
    /// 0, but leaves m_info as it is.
    /// </summary>
    public void Close()
    {
      if ( null != m_geometry )
      {
        m_geometry.Dispose();
      }
      m_geometry = null;

      if ( null != m_substitutes )
      {
        foreach( Entity e in m_substitutes )
        {
          if ( null != e )
          {
            e.Dispose();
          }
        }
        IDisposable disposable = m_substitutes as IDisposable;
        if ( null != disposable )
        {
          disposable.Dispose();
        }
        m_substitutes = null;
      }

      m_geomStatus  = 0;
    }
  };

  internal class EntityData
  {
    public MdObjectId           m_mdObjectId;
    public List<GeomUse>        m_geomUses;

    public EntityData()
    {
      m_geomUses = null;
    }

    /// <summary>
    /// Each GeomUse.Close disposes that use's entities; m_mdObjectId is left unchanged.
    /// </summary>
    public void Close()
    {
      if ( null != m_geomUses )
      {
        foreach( GeomUse iUse in m_geomUses )
        {
          iUse.Close();
        }
        IDisposable disposable = m_geomUses as IDisposable;
        if ( null != disposable )
        {
          disposable.Dispose();
        }
        m_geomUses = null;
      }
    }
  };

  public struct DwgHlcCurve
  {
    private Entity      m_curve2d;
    /// <summary>
    /// Cleared whenever Curve2d is set, marking m_extentsInDwgView as no longer matching the curve.
    /// </summary>
    private bool        m_validExtents;
    private Extents3d   m_extentsInDwgView;
    public CurveVisibility
                          m_visibility;
    public object         m_info;
    public Entity         m_SourceEntity;

    public Entity Curve2d
    {
      get{ return m_curve2d; }     
      set{ m_curve2d = value; m_validExtents = false;}
    }

    public void Close()
    {
      if ( null != m_curve2d )
      {
        m_curve2d.Dispose();
        m_curve2d = null;
      }
    }

    /// <summary>
    /// Disposes the old curve first, so any other reference to it must not be used afterwards.
    /// </summary>
    public void Replace( Entity curve2d )
    {
      Close();
      m_curve2d = curve2d;
    }
  };
}
