/*
 * Stores 2D drawing view definitions and named view configurations as rows in project database
 * tables, and walks arrays of sheet, view and configuration objects. DwgViewDef and
 * DwgViewConfiguration each either wrap an existing row or create a new one in their constructors.
 * Their properties read and write columns of that row by name, using the same static column-name
 * strings that CreateSchema uses to build the table. A view definition is linked one-to-one to a
 * query row, and DwgQuery, Erase and CollectRelatedRowIds all follow that link. The three
 * enumerator classes share one pattern: an index that starts before the first element and moves
 * forward over a caller-supplied array.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.ProcessPower.ExceptionServices;
using Autodesk.ProcessPower.DataServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using ExtUtils = Autodesk.ProcessPower.ExtendedUtilities;
using Autodesk.ProcessPower.PnPLogger;

namespace Autodesk.ProcessPower.Drawings2d
{
  /// <summary>
  /// A view definition holds a camera (eye point, direction and up vector), two clip distances, and
  /// a layout size and centre. It also holds an extent in the OC columns, from which HlrTrans
  /// derives a transform.
  /// </summary>
  internal class DwgViewDef : BusinessObject, IDwgViewDef
  {
    /// <summary>
    /// Builds an object with no row; CreateDatabaseSchema uses it just to reach GetOrCreateTable.
    /// </summary>
    protected DwgViewDef()
    {
    }

    /// <summary>
    /// Wraps a row that already exists. If InitializeFromRow throws, the finally block disposes the
    /// half-built object as the exception leaves the constructor.
    /// </summary>
    public DwgViewDef(
      DwgSheetDefs sheetDefs,
      PnPRow       row )
    {
      // Clearing the cache flag makes the first read of HlrTrans compute the matrix from this
      // row's OC values.
      m_bHlrTransCalculated = false;
      bool bCompletionStatus = false;
      try
      {
        InitializeFromRow( sheetDefs, row );
        bCompletionStatus = true;
      }
      finally
      {
        if (false == bCompletionStatus)
          base.Dispose( true );
      }
    }

    /// <summary>
    /// Creates a new row and fills it from viewParams. Each setter reports bad input by returning
    /// false, which becomes ArgumentException. The finally block then disposes the object, although
    /// values written by earlier, successful setters have already gone into the new row.
    /// </summary>
    public DwgViewDef(
      DwgSheetDefs             sheetDefs,
      string                   viewName,
      ref IDwgViewDef.ViewParams viewParams )
    {
      m_bHlrTransCalculated = false;
      bool bCompletionStatus = false;
      try
      {
        // The row has to exist before any property is set, because every setter writes into it.
        NewRow( sheetDefs, GetOrCreateTable( sheetDefs.ProjectDatabase ) );
        ViewName = viewName;

        if (false == SetOrientation(ref viewParams.m_eyePoint, ref viewParams.m_viewDirection, ref  viewParams.m_upVector))
          throw new ArgumentException();
        if (false == SetClippingPlanes(viewParams.m_frontClip, viewParams.m_backClip))
          throw new ArgumentException();
        if (false == SetLayout(viewParams.m_width, viewParams.m_height, ref viewParams.m_centerPoint))
          throw new ArgumentException();

        bCompletionStatus = true;
      }
      finally
      {
        if (false == bCompletionStatus)
          base.Dispose( true );
      }
    }

    #region Table Data

    /// <summary>
    /// CreateSchema builds the columns from these strings, and every property accessor finds its
    /// column by them, so a name here must match the stored table.
    /// </summary>
    internal static string m_DwgViewDefTBLNAME     = "PnPDwg2d_ViewDef";
    internal static string m_ViewNameCOLNAME       = "ViewName";
    internal static string m_EyePointCOLNAME       = "EyePoint";
    internal static string m_ViewDirectionCOLNAME  = "ViewDirection";
    internal static string m_UpVectorCOLNAME       = "UpVector";
    internal static string m_FrontClipCOLNAME      = "FrontClip";
    internal static string m_BackClipCOLNAME       = "BackClip";
    internal static string m_ViewWidthCOLNAME      = "ViewWidth";
    internal static string m_ViewHeightCOLNAME     = "ViewHeight";
    internal static string m_CenterPointCOLNAME    = "CenterPoint";
    internal static string m_OCCenterPointCOLNAME  = "OCCenterPoint";
    internal static string m_OCLengthCOLNAME       = "OCLength";
    internal static string m_OCWidthCOLNAME        = "OCWidth";
    internal static string m_OCHeightCOLNAME       = "OCHeight";
    internal static string m_ViewTypeCOLNAME       = "ViewType";
    internal static string m_ViewScaleCOLNAME      = "ViewScale";
    internal static string m_ViewCreationTimeCOLNAME = "CreationTime";

    #endregion

    #region Relationship Data

    /// <summary>
    /// Every call that follows the view-to-query link passes these three names in this same order,
    /// as does the relationship schema in CreateSchema.
    /// </summary>
    internal static string m_ViewDefToQueryRELNAME    = "PnPDwg2d_ViewDefToQuery";
    internal static string m_STQ_o_ViewDefROLENAME    = "STQ_o_ViewDef";
    internal static string m_STQ_d_QueryROLENAME      = "STQ_d_Query";

    #endregion

    protected override String GetTableName()
    {
      String tablename = (String)m_DwgViewDefTBLNAME.Clone();
      GC.KeepAlive( this );
      return tablename;
    }


    protected override PnPTable CreateSchema(PnPDatabase db)
    {
      // Builds the table column by column from the name fields above. It then registers the
      // view-to-query relationship with cardinality One on both roles.
      PnPTable table = NewTable( db, m_DwgViewDefTBLNAME );
      CreateStringSchema( table, m_ViewNameCOLNAME, 255 );
      CreatePoint3dSchema( table, m_EyePointCOLNAME );
      CreatePoint3dSchema( table, m_ViewDirectionCOLNAME );
      CreatePoint3dSchema( table, m_UpVectorCOLNAME );
      CreateDoubleSchema( table, m_FrontClipCOLNAME );
      CreateDoubleSchema( table, m_BackClipCOLNAME );
      CreateDoubleSchema( table, m_ViewWidthCOLNAME );
      CreateDoubleSchema( table, m_ViewHeightCOLNAME );
      CreatePoint3dSchema( table, m_CenterPointCOLNAME );
      CreatePoint3dSchema( table, m_OCCenterPointCOLNAME );
      CreateDoubleSchema( table, m_OCLengthCOLNAME );
      CreateDoubleSchema( table, m_OCWidthCOLNAME );
      CreateDoubleSchema( table, m_OCHeightCOLNAME );
      CreateStringSchema( table, m_ViewTypeCOLNAME, 255 );
      CreateDoubleSchema( table, m_ViewScaleCOLNAME );
      CreateStringSchema( table, m_ViewCreationTimeCOLNAME, 255 );

      CreateRelationshipSchema( db, m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, RoleCardinality.One,
                                                  m_STQ_d_QueryROLENAME, RoleCardinality.One );
      GC.KeepAlive( this );
      return table;
    }

    /// <summary>
    /// Accepts only an object whose runtime type is exactly DwgViewDef, so a subclass instance also
    /// throws ArgumentException, and a null obj fails at GetType. The result compares the other
    /// name with this one: with this = "A" and obj = "B", "B".CompareTo("A") gives a positive
    /// value.
    /// </summary>
    public virtual int CompareTo(Object obj)
    {
      if (obj.GetType() != typeof(DwgViewDef))
        throw new ArgumentException("object is not a ViewDef");
      DwgViewDef objViewDef = obj as DwgViewDef;
      int nCompRes = objViewDef.ViewName.CompareTo(ViewName);
      GC.KeepAlive( this );
      return nCompRes;
    }

    public virtual IDwgQuery DwgQuery
    {
      // Reads the connected row at index 0 and wraps it in a new DwgQueryByBox on every read;
      // returns null when no query is connected.
      get
      {
        DwgQueryByBox rval = null;
        PnPRow query = GetConnected( m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, m_STQ_d_QueryROLENAME, 0 );
        if (null != query)
          rval = new DwgQueryByBox( SheetDefs, query );
        return rval;
      }
      set
      {
        // The new query must be a BusinessObject whose row already exists (row id not -1);
        // anything else, including null, throws ArgumentException. A currently connected query row
        // is removed with DeleteConnected before the new row is connected, in keeping with the One
        // cardinality set in CreateSchema.
        BusinessObject queryObj = value as BusinessObject;
        if (null != queryObj && -1 != queryObj.GetRowId())
        {
          PnPRow row = GetConnected( m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, m_STQ_d_QueryROLENAME, 0 );
          if (null != row)
            DeleteConnected( m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, m_STQ_d_QueryROLENAME, row );
          Connect(   m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, m_STQ_d_QueryROLENAME, queryObj.GetRow() );
          GC.KeepAlive( this );
        }
        else
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Stores the eye point and view direction exactly as given; only the up vector is adjusted,
    /// made perpendicular to the direction and scaled to unit length.
    /// </summary>
    public virtual bool SetOrientation( ref Point3d eyePoint, ref Vector3d viewDirection, ref Vector3d upVector )
    {
      bool bRes = false;
      // A view direction and up vector that point the same way give no usable view plane, so the
      // orientation is rejected and nothing is stored. An opposite-pointing up vector is also
      // rejected by this test.
      if (false == viewDirection.IsParallelTo( upVector ))
      {
        Vector3d newUpVector = upVector;
        // A tilted up vector is projected onto the plane perpendicular to viewDirection by two
        // cross products, dir × (up × dir). Example: dir (0,0,1) and up (0,1,1) give up × dir =
        // (1,0,0), then dir × (1,0,0) = (0,1,0).
        if (false == viewDirection.IsPerpendicularTo( upVector ))
        {
          Vector3d vectorA = upVector.CrossProduct( viewDirection );
          newUpVector = viewDirection.CrossProduct( vectorA );
        }
        // Normalizing gives a unit up vector even when the input or the cross-product result is
        // longer. Example: up (0,2,0) with dir (0,0,1) is already perpendicular, skips the
        // projection, and is stored as (0,1,0).
        double length = newUpVector.Length;
        newUpVector = newUpVector / length;
        SetPoint3dProperty( m_EyePointCOLNAME,      ref eyePoint );
        SetVector3dProperty( m_ViewDirectionCOLNAME, ref viewDirection );
        SetVector3dProperty( m_UpVectorCOLNAME,      ref newUpVector );
        bRes = true;
      }
      return bRes;
    }

    /// <summary>
    /// Only requires the two clip values to differ by more than 0.001; either may be the larger.
    /// Example: 5.0 and 5.0005 differ by 0.0005, so they are rejected and both columns stay
    /// unchanged.
    /// </summary>
    public virtual bool SetClippingPlanes( double frontClip, double backClip )
    {
      bool bRes = false;
      if (0.001 < Math.Abs(frontClip - backClip))
      {
        SetDoubleProperty( m_FrontClipCOLNAME, frontClip );
        SetDoubleProperty( m_BackClipCOLNAME,  backClip );
        bRes = true;
      }
      return bRes;
    }

    /// <summary>
    /// Width and height must both be strictly positive; a zero or negative size returns false and
    /// writes nothing. The centre point itself is not checked.
    /// </summary>
    public virtual bool SetLayout( double width, double height, ref Point3d centerPoint )
    {
      bool bRes = false;
      if (width > 0 && height > 0)
      {
        SetDoubleProperty(  m_ViewWidthCOLNAME,  width );
        SetDoubleProperty(  m_ViewHeightCOLNAME, height );
        SetPoint3dProperty( m_CenterPointCOLNAME, ref centerPoint );
        bRes = true;
      }
      return bRes;
    }

    public virtual String ViewName
    {
      get
      {
        return GetStringProperty( m_ViewNameCOLNAME );
      }

      set
      {
        // A null or empty name throws InvalidOperationException before anything is written.
        if (String.IsNullOrEmpty(value))
          throw new InvalidOperationException();
        SetStringProperty( m_ViewNameCOLNAME, value );
      }
    }

    /// <summary>
    /// The orientation, clip and layout properties are read-only here. They change only through
    /// SetOrientation, SetClippingPlanes and SetLayout, which check their input.
    /// </summary>
    public virtual Point3d EyePoint
    {
      get
      {
        Point3d eyePoint = new Point3d();
        GetPoint3dProperty( m_EyePointCOLNAME, ref eyePoint );
        return eyePoint;
      }
    }

    public virtual Vector3d ViewDirection
    {
      get
      {
        Vector3d viewDirection = new Vector3d();
        GetVector3dProperty( m_ViewDirectionCOLNAME, ref viewDirection );
        return viewDirection;
      }
    }

    public virtual Vector3d UpVector
    {
      get
      {
        Vector3d upVector = new Vector3d();
        GetVector3dProperty( m_UpVectorCOLNAME, ref upVector );
        return upVector;
      }
    }

    public virtual double FrontClip
    {
      get
      {
        return GetDoubleProperty( m_FrontClipCOLNAME );
      }
    }

    public virtual double BackClip
    {
      get
      {
        return  GetDoubleProperty( m_BackClipCOLNAME );
      }
    }


    public virtual double ViewWidth
    {
      get
      {
        return GetDoubleProperty( m_ViewWidthCOLNAME );
      }
    }

    public virtual double ViewHeight
    {
      get
      {
        return GetDoubleProperty( m_ViewHeightCOLNAME );
      }
    }

    public virtual Point3d CenterPoint
    {
      get
      {
        Point3d centerPoint = Point3d.Origin;
        GetPoint3dProperty( m_CenterPointCOLNAME, ref centerPoint );
        return centerPoint;
      }
    }

    /// <summary>
    /// The OC centre, length, width and height are written without checks, and HlrTrans reads them.
    /// </summary>
    public virtual Point3d OCCenterPoint
    {
      get
      {
        Point3d c = new Point3d();
        GetPoint3dProperty( m_OCCenterPointCOLNAME, ref c );
        return c;
      }      

      set
      {
        SetPoint3dProperty( m_OCCenterPointCOLNAME, ref value );
      }
    }


      public virtual double OCHeight
      {
        get
        {
          return GetDoubleProperty(m_OCHeightCOLNAME);
      }

        set
        {
          SetDoubleProperty(m_OCHeightCOLNAME, value);
      }
    }
    public virtual double OCWidth
    {
      get
      {
        return GetDoubleProperty( m_OCWidthCOLNAME );
      }

      set
      {
        SetDoubleProperty( m_OCWidthCOLNAME, value );
      }

    }
    
    public virtual double OCLength
    {
      get
      {
        return GetDoubleProperty( m_OCLengthCOLNAME );
      }

      set
      {
        SetDoubleProperty( m_OCLengthCOLNAME, value );
      }
    }

    /// <summary>
    /// Cache for HlrTrans. The flag is set on the first read and is not cleared anywhere in this
    /// class, so changing the OC properties later does not alter a matrix already computed.
    /// </summary>
    private bool        m_bHlrTransCalculated;
    private Matrix3d    m_HlrTrans;

    /// <summary>
    /// Starts from identity. It adds a uniform scale about the OC centre when the extent's diagonal
    /// exceeds 1,000,000, and a move to the origin when the OC centre lies more than 1,000,000 away
    /// from it.
    /// </summary>
    public virtual Matrix3d HlrTrans
    {
      get
      {
        if (false == m_bHlrTransCalculated)
        {
          m_bHlrTransCalculated = true;
          m_HlrTrans = Matrix3d.Identity;

          double dx = OCLength;
          double dy = OCWidth;
          double dz = OCHeight;
          Vector3d diagVec = new Vector3d(dx, dy, dz);
          // The diagonal is the length of (OCLength, OCWidth, OCHeight). Example: (2,000,000, 0,
          // 0) has length 2,000,000, giving a factor of 10000 / 2,000,000 = 0.005, so the diagonal
          // becomes 10,000. Scaling about the OC centre leaves that centre in place.
          if (diagVec.Length > 1000000)
          {
            // scale the view down if too big.
            Point3d ptOrigin = OCCenterPoint;
            Matrix3d scaleMat = Matrix3d.Scaling(10000/diagVec.Length, ptOrigin);
            m_HlrTrans = scaleMat;
          }

          Point3d ptCenter = OCCenterPoint;
          Point3d ptOrg = new Point3d(0, 0, 0);
          // dv runs from the OC centre to the origin. Because the scale kept the centre fixed,
          // this displacement still carries the centre to the origin after scaling.
          Vector3d dv = ptOrg - ptCenter;
          if (dv.Length > 1000000)
          {
            // move the view if too far from origin
            Matrix3d transMat = Matrix3d.Displacement(dv);
            // PreMultiplyBy puts the displacement after the scale, so points are scaled first and
            // then moved. Example: a centre at (2,000,000, 0, 0) gives dv = (-2,000,000, 0, 0),
            // whose length passes the test, and the centre maps to the origin.
            Matrix3d t1 = m_HlrTrans.PreMultiplyBy(transMat);
            m_HlrTrans = t1;
          }

        }
        GC.KeepAlive( this );
        return m_HlrTrans;
      }
    }

    public virtual double ViewScale
    {
      get
      {
        return GetDoubleProperty( m_ViewScaleCOLNAME );
      }

      set
      {
        SetDoubleProperty( m_ViewScaleCOLNAME, value ); 
      }
    }

    public virtual String ViewType
    {
      get
      {
        return GetStringProperty( m_ViewTypeCOLNAME );
      }

      set
      {
        if (String.IsNullOrEmpty(value))
          throw new InvalidOperationException();
        SetStringProperty( m_ViewTypeCOLNAME, value );
      }
    }

    /// <summary>
    /// Unlike ViewName and ViewType, the creation time setter accepts any value, including null or
    /// empty.
    /// </summary>
    public virtual string ViewCreationTime
    {
      get
      {
        return GetStringProperty(m_ViewCreationTimeCOLNAME);
      }

      set
      {
        SetStringProperty(m_ViewCreationTimeCOLNAME, value );
      }
    }

    /// <summary>
    /// Removes the link first and then erases the connected query, if any. This object's own row is
    /// deleted last, and it is deleted even when no query is connected.
    /// </summary>
    public virtual void Erase()
    {
      IDwgQuery query = DwgQuery;
      if (null != query)
      {
        DisconnectAll( m_ViewDefToQueryRELNAME, m_STQ_o_ViewDefROLENAME, m_STQ_d_QueryROLENAME );
        query.Erase();
      }
      Delete();
    }

    /// <summary>
    /// Adds the query's row id before the ids that the query collects itself. Only a connected
    /// query that is a DwgQuery contributes anything.
    /// </summary>
    public override void CollectRelatedRowIds( PnPRowIdArray rowids )
    {
      DwgQuery query = DwgQuery as DwgQuery;
      if (null != query)
      {
        rowids.AddLast( query.GetRowId() );
        query.CollectRelatedRowIds( rowids );
      }
      GC.KeepAlive( this );
    }

    /// <summary>
    /// Ensures the table and relationship schema exist in db, using a row-less instance.
    /// </summary>
    public static void CreateDatabaseSchema( Autodesk.ProcessPower.DataObjects.PnPDatabase db )
    {
      DwgViewDef viewdef = new DwgViewDef();
      viewdef.GetOrCreateTable( db );
    }

  } // end of class DwgViewDef

  /// <summary>
  /// A named view configuration holds an ortho view name, a lower-left corner with length, width
  /// and height, and a scale kept as text. It has no relationships.
  /// </summary>
  internal class DwgViewConfiguration : BusinessObject, IDwgViewConfiguration
  {
    protected DwgViewConfiguration()
    {
    }

    public DwgViewConfiguration(
	    DwgSheetDefs               sheetDefs,
	    PnPRow                     row )
    {
      bool bCompletionStatus = false;
      try
      {
	      InitializeFromRow( sheetDefs, row );
        bCompletionStatus = true;
      }
      finally
      {
        if (false == bCompletionStatus)
          base.Dispose( true );
      }
    }

    public DwgViewConfiguration(
      DwgSheetDefs               sheetDefs,
      string                     name )
    {
      bool bCompletionStatus = false;
      try
      {
        // The duplicate check runs before NewRow, so a repeated name throws without creating a
        // row, and the finally block disposes the object.
        if (sheetDefs.ViewConfigurations.Contains( name ))
          throw new Exception( string.Format( "Duplicate view configuration name {0}", name ) );
	      NewRow( sheetDefs, GetOrCreateTable( sheetDefs.ProjectDatabase ) );
	      ViewConfigurationName = name;
        bCompletionStatus = true;
      }
      finally
      {
        if (false == bCompletionStatus)
          base.Dispose( true );
      }
    }

    #region Table Data
    internal static string s_DwgViewConfTBLNAME      = "PnPDwg2d_ViewConf";
    internal static string s_ViewConfNameCOLNAME     = "ConfName";
    internal static string s_OrthoViewNameCOLNAME    = "OrthoViewName";
    internal static string s_LowerLeftCOLNAME        = "LowerLeft";
    internal static string s_LengthCOLNAME           = "Length";
    internal static string s_WidthCOLNAME            = "Width";
    internal static string s_HeightCOLNAME           = "Height";
    internal static string s_ScaleCOLNAME            = "Scale";
    #endregion

    protected override String GetTableName()
    {
      return s_DwgViewConfTBLNAME;
    }

    protected override PnPTable CreateSchema(PnPDatabase db)
    {
      PnPTable table = NewTable( db, s_DwgViewConfTBLNAME );
      CreateStringSchema( table, s_ViewConfNameCOLNAME,  255, true );
      CreateStringSchema( table, s_OrthoViewNameCOLNAME, 255 );
      CreatePoint3dSchema( table, s_LowerLeftCOLNAME );
      CreateDoubleSchema( table, s_LengthCOLNAME );
      CreateDoubleSchema( table, s_WidthCOLNAME );
      CreateDoubleSchema( table, s_HeightCOLNAME );
      CreateStringSchema( table, s_ScaleCOLNAME, 255 );
      GC.KeepAlive( this );
      return table;
    }

    /// <summary>
    /// Same exact-type rule and operand order as DwgViewDef.CompareTo, applied to
    /// ViewConfigurationName.
    /// </summary>
    public virtual int CompareTo(Object obj)
    {
      if (obj.GetType() != typeof(DwgViewConfiguration))
        throw new ArgumentException("object is not a ViewDef");
      DwgViewConfiguration objViewConf = obj as DwgViewConfiguration;
      int nCompRes = objViewConf.ViewConfigurationName.CompareTo(ViewConfigurationName);
      GC.KeepAlive( this );
      return nCompRes;
    }

	  public virtual String ViewConfigurationName
	  {
	    get
	    {
 		    return GetStringProperty( s_ViewConfNameCOLNAME );
	    }
      // The setter is internal and has no empty check; the name constructor sets it once, after
      // the duplicate check.
      internal set
      {
        SetStringProperty( s_ViewConfNameCOLNAME, value );
      }
	  }

	  public virtual String OrthoView
	  {
	    get
	    {
		    return GetStringProperty( s_OrthoViewNameCOLNAME );
	    }
	    set
	    {
		    SetStringProperty( s_OrthoViewNameCOLNAME, value );
	    }
	  }

	  public virtual Point3d LowerLeft
	  {
	    get
	    {
		    Point3d coordinate = new Point3d();
		    GetPoint3dProperty( s_LowerLeftCOLNAME, ref coordinate );
		    return coordinate;
	    }
	    set
	    {
		    SetPoint3dProperty( s_LowerLeftCOLNAME, ref value );
	    }
	  }

	  public virtual double Length
	  {
	    get
	    {
		    return GetDoubleProperty( s_LengthCOLNAME );
	    }
	    set
	    {
		    SetDoubleProperty( s_LengthCOLNAME, value );
	    }
	  }

	  public virtual double Width
	  {
	    get
	    {
		    return GetDoubleProperty( s_WidthCOLNAME );
	    }
	    set
	    {
		    SetDoubleProperty( s_WidthCOLNAME, value );
	    }
	  }

	  public virtual double Height
	  {
	    get
	    {
		    return GetDoubleProperty( s_HeightCOLNAME );
	    }
	    set
	    {
		    SetDoubleProperty( s_HeightCOLNAME, value );
	    }
	  }

	  /// <summary>
	  /// Scale is stored as a string here, while DwgViewDef.ViewScale is a double column.
	  /// </summary>
	  public virtual String Scale
	  {
	    get
	    {
		    return GetStringProperty( s_ScaleCOLNAME );
	    }
	    set
	    {
		    SetStringProperty( s_ScaleCOLNAME, value );
	    }
	  }

	  /// <summary>
	  /// Deletes only this row, since a configuration has no related rows to clean up.
	  /// </summary>
	  public virtual void Erase()
	  {
      Delete();
	  }

      public override void CollectRelatedRowIds( PnPRowIdArray rowids )
      {
      }

      public static void CreateDatabaseSchema( Autodesk.ProcessPower.DataObjects.PnPDatabase db )
      {
	      DwgViewConfiguration viewconf = new DwgViewConfiguration();
	      viewconf.GetOrCreateTable( db );
      }
    }

  /// <summary>
  /// Walks the array reference it was given, not a copy, so changes made to that array's elements
  /// during enumeration show up in Current.
  /// </summary>
  public class DwgSheetDefEnumerator : IEnumerator<IDwgSheetDef>
  {
    internal DwgSheetDefEnumerator( IDwgSheetDef[] enumeratingType )
    {
      m_enumeratingType = enumeratingType;
      m_index = -1;
    }

    #region IEnumerator<IDwgSheetDef>

    public virtual IDwgSheetDef Current
    {
      get
      {
        // Valid only after MoveNext has returned true, when the index lies in 0..Length-1. Before
        // the first MoveNext (index -1), or past the end, it throws InvalidOperationException.
        int nCurIndex = m_index;
        if (-1 < nCurIndex && nCurIndex < m_enumeratingType.Length)
          return m_enumeratingType[nCurIndex];
        InvalidOperationException e = new InvalidOperationException();
        throw e;
      }
    }
    public virtual Boolean MoveNext()
    {
      // Increments first, then tests. For a two-element array the calls give 0 → true, 1 → true, 2
      // → false; further calls keep raising m_index and keep returning false.
      int nNewIndex = ++m_index;
      return nNewIndex < m_enumeratingType.Length;
    }

    public virtual void Reset()
    {
      m_index = -1;
    }

    Object System.Collections.IEnumerator.Current
    { get { return this.Current; } }

    #endregion

    #region IDisposable

    /// <summary>
    /// Holds no resources, so there is nothing to release.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion

    /// <summary>
    /// Public fields: code that changes m_index or m_enumeratingType directly moves or replaces
    /// what Current returns.
    /// </summary>
    public IDwgSheetDef[]   m_enumeratingType;
    public int              m_index;
  }

  /// <summary>
  /// Same pattern as DwgSheetDefEnumerator, over view configurations. Its Current test 0 &lt;=
  /// index admits the same range as -1 &lt; index.
  /// </summary>
  public class DwgViewConfigurationEnumerator : IEnumerator<IDwgViewConfiguration>
  {
    internal DwgViewConfigurationEnumerator( IDwgViewConfiguration[] enumeratingType )
    {
      m_enumeratingType = enumeratingType;
      m_index = -1;
    }

    #region IEnumerator<IDwgViewConfiguration>

    public virtual IDwgViewConfiguration Current
    {
      get
      {
        int nCurIndex = m_index;
        if (0 <= nCurIndex && nCurIndex < m_enumeratingType.Length)
          return m_enumeratingType[nCurIndex];
        InvalidOperationException e = new InvalidOperationException();
        throw e;
      }
    }
    public virtual Boolean MoveNext()
    {
      int nNewIndex = ++m_index;
      return nNewIndex < m_enumeratingType.Length;
    }

    public virtual void Reset()
    {
      m_index = -1;
    }

    Object System.Collections.IEnumerator.Current
    { get { return this.Current; } }

    #endregion

    #region IDisposable

    protected virtual void Dispose( bool disposing )
    {
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion



    public IDwgViewConfiguration[]   m_enumeratingType;
    public int                       m_index;
  }

  /// <summary>
  /// Same pattern again, over view definitions, with identical index rules.
  /// </summary>
  public class DwgViewDefEnumerator : IEnumerator<IDwgViewDef>
  {
    internal DwgViewDefEnumerator( IDwgViewDef[] enumeratingType )
    {
      m_enumeratingType = enumeratingType;
      m_index = -1;
    }

    #region IEnumerator<IDwgViewDef>

    public virtual IDwgViewDef Current
    {
      get
      {
        int nCurIndex = m_index;
        if (0 <= nCurIndex && nCurIndex < m_enumeratingType.Length)
          return m_enumeratingType[nCurIndex];
        InvalidOperationException e = new InvalidOperationException();
        throw e;
      }
    }
    public virtual Boolean MoveNext()
    {
      int nNewIndex = ++m_index;
      return nNewIndex < m_enumeratingType.Length;
    }

    public virtual void Reset()
    {
      m_index = -1;
    }

    Object System.Collections.IEnumerator.Current
    { get { return this.Current; } }

    #endregion

    #region IDisposable

    protected virtual void Dispose( bool disposing )
    {
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    #endregion



    public IDwgViewDef[]    m_enumeratingType;
    public int              m_index;
  }

}
