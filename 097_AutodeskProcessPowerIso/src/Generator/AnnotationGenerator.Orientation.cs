using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Checker;
using Autodesk.ProcessPower.Iso.Core.Service;

using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Generator
{
    ///-<Summary>
    /// This class calls AnnotationGeneratorWorker(the main class
    /// to do all the work).
    ///<Summary>
    public partial class AnnotationGenerator: IsoModelFilter
    { 
        ///-<Summary>
        /// Workhorse for the AnnotationGenerator class. Provides the
        /// main interface for the AnnotationGenerator.
        ///<Summary>       
        public partial class AnnotationGeneratorWorker: IsoModelFilter
        {
            /// <summary>
            /// Extract a cached extension line
            /// </summary>
            /// <param name="comp"></param>
            /// <param name="point"></param>
            /// <returns></returns>
            private LineSegment3d GetExtensionLine( IsoComponent comp, Point3d point )
            {
                if ( comp == null )
                    throw new ArgumentNullException();

                // base line end equal to point
                LineSegment3d ret = null;
                // Only the first related dimension is used, and null comes back when none exists,
                // when it is not a Dimension, or when neither end matches the point.
                var refs = _isoModel.FindRelated( RelationType.DimensionsReferencingBaseLine, comp );
                if ( refs.Count( ) > 0 )
                {
                    // assume one-to-one relationship exists
                    IsoComponent related = refs.ElementAt( 0 );
                    var d = related.Representation as Dimension;
                    if ( d != null )
                    {
                        var lines = d.ExtensionLines;
                        // start points alignment 
                        if ( d.Start.Point.IsEqualTo( point ) &&
                             lines.Count() > 0 )
                        {
                            // lines[0] is returned when the dimension's start point equals the
                            // point; the matching extension line is assumed to be first in the
                            // list.
                            ret = lines[0];
                        }
                        else if ( d.End.Point.IsEqualTo( point ) &&
                                  lines.Count() > 1 )
                        {
                            // lines[1] pairs with the dimension's end point. Count() > 1 is
                            // checked, so a dimension with a single extension line gives null.
                            ret = lines[1];
                        }
                    }
                }

                return ret;
            }
            
            /// <summary>
            /// Layout branch annotations based on how much
            /// space we have.
            /// </summary>
            /// <param name="anno">AnnotationBlock to fulfill</param>
            /// <param name="cur">Current IsoComponent</param>
            /// <param name="prev">Previous IsoComponent</param>
            /// <param name="start">Previous AnnotationBlock (we need the first one for instance)</param>
            /// <param name="processed">Already processed Components</param>
            /// <returns>success or failure</returns>
            private bool EvaluateLimitOrientation(AnnotationBlock anno, 
                                                  IsoComponent cur, 
                                                  IsoComponent prev,
                                                  AnnotationBlock start,
                                                  List<IsoComponent> processed )
            {
                // IMPORTANT
                // we only handle pipe run end points, because annotations
                // are supposed to be placed only on pipe run end points
                if ( ( prev != null && !( prev.Representation is PipeRunComponent ) ) ||
                     ( cur != null && !( cur.Representation is PipeRunComponent ) ) ||
                     cur == null )
                    throw new ArgumentException( );
                
                // add view direction support
                Vector3d viewMat = _isoModel.ViewDirection;
                
                // cur is already non-null at this point because of the throw above, so this check
                // never returns false.
                if ( cur == null && prev == null )
                    return false;
                
                // find branch indirectly (we might be a terminal or an inline lateral component)
                IsoComponent descendants = null;
                // The parent found through ChildToParent may be a terminal or an inline lateral
                // instead of the branch itself. The branch type is confirmed further down.
                var comps = _isoModel.FindRelated( RelationType.ChildToParent, cur );
                if ( comps.Count( ) <= 0 )
                    return false;

                if ( prev != null )
                {
                    // find branch component that relates to previous as well
                    foreach ( IsoComponent d in comps )
                    {
                        // When a prev run is given, the parent must be shared by both runs. If
                        // several parents qualify, the last one in the loop wins.
                        var rels = _isoModel.FindRelations( RelationType.ChildToParent, d, prev );
                        if ( rels.Count( ) > 0 )
                        {
                            descendants = d;
                        }
                    }
                }
                else
                {
                    // With no prev, the first parent of cur is taken as the candidate branch.
                    descendants = comps.ElementAt( 0 );
                }
                
                if ( descendants == null ||
                     !( descendants.Representation is Branch ) )
                {
                    _log.MessageFormat( LogLevel.INFO,
                                        "Invalid Branch relation for AnnotationBlock: '{0}'",
                                         anno );
                    return false;
                }
                
                // at this point we have the 3 components, 2 pipe runs
                // and a branch
                Branch br = descendants.Representation as Branch;
                
                // A branch with a zero-length X axis gives no direction to orient the label, so
                // the block stays unset and false is returned.
                if ( Util.FuzzyZero( br.XAxis.Length ) )
                    return false;

                // evaluate limit orientation for start or end point
                PipeRunComponent cp = cur.Representation as PipeRunComponent;
                LineSegment3d line = null;
                Vector3d anVector = viewMat.GetPerpendicularVector( );
                Vector3d perpVector = viewMat;

                // find if cur belongs to prev
                if ( prev == null )
                {
                    // With no prev, cur must be the first or last run of the branch. A run in the
                    // middle of the branch has no single end point, so false is returned.
                    if ( br[0] == cp )
                    {
                        anno.Position = br.Start;
                        line = GetExtensionLine( cur, br.Start );
                        perpVector = br.NormalVector;
                        anVector = br.XAxis;
                    }
                    else if ( br[br.Count - 1] == cp )
                    {
                        anno.Position = br.End;
                        line = GetExtensionLine( cur, br.End );
                        perpVector = br.NormalVector;
                        anVector = br.XAxis;
                        // At the branch end the label is mirrored vertically so that it reads away
                        // from the end, as opposed to the start.
                        anno.FlipY = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // middle (e.g. node) 
                    PipeRunComponent prevrun = prev.Representation as PipeRunComponent;

                    // if we're evaluating an inner point we have to do a couple more steps
                    var intsec = prevrun.GetConnectionPoints( ).Intersect( cp.GetConnectionPoints( ),
                                                                           new Point3dComparer( ) );
                    
                    // Runs that share no connection point are not adjacent. No joint exists to
                    // annotate.
                    if ( intsec.Count( ) == 0 )
                        return false;
                    
                    // If the runs share more than one point, only the first shared point is used.
                    Point3d sharedPoint = intsec.ElementAt( 0 );
                    
                    // try altogether
                    line = GetExtensionLine( cur, sharedPoint );
                    // The extension line is looked up on cur first and then on prev, because the
                    // dimension may reference either run at the joint.
                    if ( line == null )
                    {
                        // need extension line
                        // cache current annotation block extension
                        // cache previous annotation block extension
                        line = GetExtensionLine( prev, sharedPoint );
                    }
                
                    anno.Position.Point = sharedPoint;
                    // because the other annotation is not the one on the branch
                    if ( start != null && start.FlipY == false )
                    {
                        // A joint label is flipped opposite to the branch label passed in as
                        // start, so the two do not overlap.
                        anno.FlipY = true;
                    }
                    
                    perpVector = br.NormalVector.GetNormal( );
                    anVector = br.XAxis.GetNormal( );
                
                    // If the run at the branch end was already processed, the joint is reached
                    // from the end side and the horizontal axis is reversed. If neither end run
                    // was processed, there is no reference side to orient against.
                    if ( processed.Exists( v => v.Representation == br[br.Count - 1] ) )
                    {
                        // flip horizontal axis (recall that half of this job is done in the outer method)
                        anVector = anVector.Negate( ); 
                    }
                    else if ( processed.Exists( v=> v.Representation == br[0] ) == false )
                    {
                        // neither the starting point or the end point parent is represented
                        // within the processed branches, bail out
                        if ( line != null )
                            line.Dispose( );
                        // The line came from GetExtensionLine and is disposed before this early
                        // return, just as it is after use at the end of the method.
                        return false;
                    }
                }

                // evaluate normal vector
                if ( perpVector.DotProduct( viewMat ) < 0 )
                    perpVector = perpVector.Negate( );
                // The normal is flipped to face the viewer, so a branch normal pointing away from
                // the view still gives a readable label.
                anno.NormalVector = perpVector.GetNormal( );

                // need to check for no horizontal axis because extension line might contradict 
                // perpendicular vector, or none in general
                // horizontal axis
                Vector3d normalTest = Vector3d.YAxis.TransformBy( Matrix3d.PlaneToWorld( viewMat ) );
                // The view's up vector (Y mapped through the view plane) decides the text
                // direction. If normal × direction points downward on screen, the direction is
                // reversed so the text is not upside down.
                Vector3d hAxis = ( ( perpVector.CrossProduct( anVector ) ).DotProduct( normalTest )<0 ) ? anVector.Negate( ) : anVector;
                anno.DirectionVector = hAxis;
        
                // test whether some contradiction exists between extension line
                // and current branch ux axis; that is, the reference point
                // doesn't account for base line that it's meant to be dimensioned
                // against
                if ( line != null )
                {
                    // Relative to the label, the extension line should run along normal × hAxis. A
                    // negative dot product means it runs the opposite way, so the label is
                    // mirrored horizontally.
                    Vector3d test = perpVector.CrossProduct( hAxis );
                    if ( test.DotProduct( line.Direction ) < 0 )
                    {
                        anno.FlipX = true;
                    }

                    // dispose line
                    line.Dispose( );
                }

                return true;
            }

            /// <summary>
            /// Evaluate prop breaker direction
            /// </summary>
            /// <param name="anno"></param>
            /// <param name="left"></param>
            /// <param name="right"></param>
            /// <returns></returns>
            private bool EvaluatePropBreakerDirection( Annotation anno, IsoComponent left, IsoComponent right )
            {
                if ( left == null || right == null )
                    throw new ArgumentNullException( );
                
                // add view direction support
                Vector3d viewMat = _isoModel.ViewDirection;
                var comps = _isoModel.FindRelated( RelationType.ChildToParent, left);
                // The breaker lies on a branch that is a common parent of both neighbours. When
                // there is none, an olet on one side means the other side's parents are used.
                var comps2 = comps.Intersect( _isoModel.FindRelated( RelationType.ChildToParent, right ) );
                if ( comps2.Count( ) <= 0 )
                {
                    if ( Util.IsOlet( left.Model ) )
                    {
                        comps2 = _isoModel.FindRelated( RelationType.ChildToParent, right);
                    }
                    else if ( Util.IsOlet( right.Model ) )
                    {
                        comps2 = _isoModel.FindRelated( RelationType.ChildToParent, left );
                    }
                    else
                    {
                        _log.Message( LogLevel.INFO, "Prop breaker direction evaluate failed" );
                        return false;
                    }
                }
                // Only the first candidate parent is used. It must be a Branch.
                IsoComponent icon = comps2.ElementAt( 0 );


                // the prop breaker direction will be fixed along the branch
                // orientation
                Branch br = icon.Representation as Branch;
                if ( br == null )
                {
                    _log.Message( LogLevel.INFO, "Prop breaker direction evaluate failed" );
                    return false;
                }
                Vector3d xAxis = br.XAxis;
                
                Vector3d nvector = br.NormalVector;

                // For a skewed branch the branch normal is replaced by the view direction, so the
                // marker faces the viewer flat.
                if ( !xAxis.IsZeroLength( ) && Util.IsSkewed( xAxis ) )
                    nvector = viewMat;

                if ( nvector.IsZeroLength( ) || xAxis.IsZeroLength( ) )
                {
                    _log.Message( LogLevel.INFO, "Prop breaker direction evaluate failed" );
                    return false;
                }
                
                // evaluate normal vector
                if ( nvector.DotProduct( viewMat ) < 0 )
                    nvector = nvector.Negate( );
                anno.NormalVector = nvector.GetNormal( );

                // vertical to horizontal axis conversion
                // pick whichever is vertical
                Vector2d axis = xAxis.Convert2d( _isoModel.ViewPlane );
                if ( axis.IsZeroLength( ) )
                {
                    _log.Message( LogLevel.INFO, "Prop breaker direction evaluate failed" );
                    return false;
                }
                // GetAngleTo returns an unsigned angle in the range 0..π. An angle above π/2 means
                // the projected axis points left, for example 3π/4 gives subs = π/4 > 0, and the
                // axis is reversed.
                double angleFromX = axis.GetAngleTo( Vector2d.XAxis );
                double subs = angleFromX - ( Math.PI / 2.0 );

                // A vector pointing straight down is exactly π/2 from X, so subs is 0. It is
                // caught separately and reversed to point up.
                if ( ( !Util.FuzzyZero( subs ) && subs > 0 ) ||
                        axis.IsCodirectionalTo( -Vector2d.YAxis ) )
                    xAxis = xAxis.Negate( );

                // The direction is normalized only after the possible negation, so its sign and
                // its unit length both hold.
                anno.DirectionVector = xAxis.GetNormal( );

                return true;
            }
            

            /// <summary>
            /// Automatically evaluate the position of the custom Annotation in the parameter list
            /// </summary>
            /// <param name="v1">Pipe run based component</param>
            /// <param name="v2">Custom one, where we're going to assign the position value to (block units)</param>
            /// <returns>true if the position is updated, false if not</returns>
            private bool EvaluatePosition( IsoComponent v1, IsoComponent v2 )
            {
                if ( v1 == null || v2 == null )
                    throw new ArgumentNullException( );
                
                if ( !( v1.Model is PipeRunComponent ) || !(v2.Model is Annotation) ||
                     !( v2.Representation is Annotation ) )
                    throw new ArgumentException( );

                PipeRunComponent aggregate = v1.Model as PipeRunComponent;
                Annotation anno = v2.Model as Annotation;
                // now find line it belongs to
                Point3d point = anno.Position;
                
                // flag
                bool found = false;
                Point3d pos = new Point3d( );

                // simple scenario, end points coincide
                var types = Util.GetEndPointType( aggregate, point );

                // If the position matches an end point of the run, it is snapped to that end point
                // as held by the representation.
                if ( types.Count( ) > 0 )
                    found = v1.Representation.TryGetEndPoint( types.ElementAt( 0 ), out pos );
                else // not zero length, find the stuff
                {
                    // snap to point on nearest segment
                    var segments = Util.GetComponentSegments( aggregate );
                    // Otherwise the first model segment that the point lies on is used. A point on
                    // no segment leaves the position unchanged.
                    var seg = segments.FirstOrDefault( l => Util.IsApproxOn( l, point ) );
                    // if seg is non-null, then we have a point on the component, so snap
                    if ( seg != null )
                    {
                        var begend = Util.GetEndPointType( aggregate, seg.StartPoint );
                        var endpnt = Util.GetEndPointType( aggregate, seg.EndPoint );
                        // The segment must join two different named end points, so the same
                        // segment can be rebuilt on the representation.
                        if ( begend.Count( ) > 0 && endpnt.Count( ) > 0 &&
                        begend.ElementAt( 0 ) != endpnt.ElementAt( 0 ) )
                        {
                            LinearEntity3d cache = Util.GetComponentSegment( v1.Representation, begend.ElementAt( 0 ), endpnt.ElementAt( 0 ) );
                            if ( cache != null )
                            {
                                found = true;
                                // get parameter of point and reevaluate coordinates using cache
                                pos = cache.EvaluatePoint( seg.GetParameterOf( point ) );
                                cache.Dispose( );
                            }
                        }
                    }
                }
                
                if ( found )
                {
                    // update
                    anno = v2.Representation as Annotation;
                    // The model annotation is read for the position. Only the representation
                    // annotation receives the snapped point.
                    anno.Position.Point = pos;
                }

                return found;
            }

            /// <summary>
            /// Toggle group lines manager
            /// </summary>
            public double GroupLinesSpacing
            {
                get
                {
                    return _wsmanager.GroupLinesSpacing;
                }
                set
                {
                    // The flag records that spacing was set explicitly. The getter reads
                    // _wsmanager without a null check.
                    m_bGrouplinesspacingset = true;
                    _wsmanager.GroupLinesSpacing = value;
                }
            }

            /// <summary>
            /// Get combined WSManager severity
            /// </summary>
            public int CombinedSeverity
            {
                get
                {
                    // if the wsmanager is free, then we're done!
                    if ( _wsmanager != null )
                        return _wsmanager.CombinedSeverity;
                    
                    // if null, on the other hand
                    // we can not distinguish which annotation belongs to which
                    // branch we just compute metadata for debugging purposes
                    return m_combinedSeverity;
                }
                // These backing values are returned only when no _wsmanager exists.
                internal set
                {
                    m_combinedSeverity = value;
                }
            }

            /// <summary>
            /// Get number of annotations
            /// </summary>
            public int AnnotationsPlaced
            {
                get
                {
                    if ( _wsmanager != null )
                        return _wsmanager.AnnotationsPlaced;
                    return m_annotationsPlaced;
                }
                internal set
                {
                    m_annotationsPlaced = value;
                }
            }

            /// <summary>
            /// Dim severity as returned by wsmanager estimations
            /// </summary>
            public int DimLayoutSeverity
            {
                get
                {
                    if ( _wsmanager != null )
                        return _wsmanager.DimLayoutSeverity;
                    // Without a _wsmanager no estimate exists, so 0 is reported.
                    return 0;
                }
            }

            /// <summary>
            /// Number of dimensions placed related to the layout severity estimation
            /// </summary>
            public int DimPlaced
            {
                get
                {
                    if ( _wsmanager != null )
                        return _wsmanager.DimPlaced;
                    return 0;
                }
            }

            /// <summary>
            /// debug annotations here
            /// </summary>
            public List<WSBranchStats> DimBranchStats
            {
                get
                {
                    // if the wsmanager is free, then we're done!
                    if ( _wsmanager != null )
                        return _wsmanager.DimBranchStats;
                    
                    // if null, on the other hand
                    // we can not distinguish which annotation belongs to which
                    // branch we just compute metadata for debugging purposes
                    return m_dimBranchStats;
                }
                internal set
                {
                    m_dimBranchStats = value;
                }
            }

            /// <summary>
            /// Get branch statistics
            /// </summary>
            /// <returns></returns>
            public List<WSBranchStats> GetBranchStatistics( )
            {
                return _wsmanager.GenerateBranchStatistics( );
            }

            /// <summary>
            /// WARNING:
            /// This function could accommodate the annotations
            /// based on detail routing configuration and process 
            /// line numbering of the branches (i.e. callback the
            /// linenumbering generator on the traversal)
            /// </summary>
            private void AnnotateComponents( AnnotationSchemeType schemeType  )
            {
                using ( new IsoTrace( Controller, System.Reflection.MethodBase.GetCurrentMethod( ) ) )
                {
                    foreach (var group in _isoModel.ComponentsByTheme )
                    {
                        IsoConfig key = group.Key;
                        if ( key == null )
                            continue;
                        
                        IsoAnnotationConfig anoConfig = key.Annotations;
                        if ( anoConfig == null || anoConfig.Enabled == false )
                            continue;
                        var schemes = anoConfig.AnnotationSchemes;
                        
                        IEnumerable<IsoComponent> comps = null;
                        IEnumerable<IsoAnnoScheme> groupschemes = null;
                        if ( schemeType == AnnotationSchemeType.PropBreakerScheme )
                        {
                            groupschemes = schemes.Where( s => s is IsoPropBreakerAnnoScheme );
                            comps = GetPropBreakerComponents( group );
						
							// Bends are matched by class name, ignoring case. Their BEND-RADIUS is
							// written before any scheme runs, even when no prop breaker scheme
							// applies.
							HashSet<IsoComponent> bends = new HashSet<IsoComponent>( comps.Where( c => string.Compare( c.Model.ClassName, "Bend", true ) == 0 ) );	
							UpdateBendsAnnotation( bends );

						    if ( groupschemes.Count( ) > 0 &&
								 comps.Count( ) > 0 )	
							{
                            	// Schemes run only when both schemes and components are present.
                            	ProcessSchemes( anoConfig, groupschemes, comps );
							}
                        }
                        else if ( AnnotationSchemeType.PulledPipeScheme != schemeType )
                        {
                            // select all pipe run components for that scheme
                            comps = new HashSet<IsoComponent>( group.Where( c => c.Model is PipeRunComponent ) );
                            // exclude reference dimension stuff
                            comps = comps.Where( c => Util.IsReferenceDimensionStuff( c.Model ) == false );

                            if ( comps.Count( ) > 0 )
                            {
                                if ( AnnotationSchemeType.ElevationScheme == schemeType )
                                {
                                    // select groupschemes
                                    groupschemes = schemes.Where( s => (s is IsoElevationAnnoScheme) );
                                }
                                else
                                {
                                    // select groupschemes
                                    groupschemes = schemes.Where( s => ( s is IsoPropBreakerAnnoScheme == false &&
                                                                         s is IsoElevationAnnoScheme == false &&
                                                                         s is IsoPulledPipeAnnoScheme == false ) );
                                }

								// update pull bend system here for mcm/imperial units 
								
								HashSet<IsoComponent> pulledPipeBends = new HashSet<IsoComponent>( group.Where( c => c.Model is IBendComponent ) );
								
							    // Bend radii are formatted only when some scheme will use them.
							    if ( groupschemes.Count( ) > 0 && pulledPipeBends.Count( ) > 0 )
								{
								    UpdateBendsAnnotation( pulledPipeBends );
								}
                                
                                if ( anoConfig.Grouping == false )
                                {
                                    ProcessSchemes( anoConfig, groupschemes, comps );
                                }
                                else
                                {
                                    List<IsoAnnoScheme> queue = new List<IsoAnnoScheme>( );
                                    List<IsoAnnoScheme> laterQueue = new List<IsoAnnoScheme>( );
                                    foreach ( var scheme in groupschemes )
                                    {
                                        if ( scheme.Grouping )
                                            queue.Add( scheme );
                                        else
                                            laterQueue.Add( scheme );
                                    }
                                    // Schemes without grouping run before grouped schemes, so
                                    // grouped layout sees the labels that were already placed.
                                    if ( laterQueue.Count() > 0 )	
                                    {
                                        ProcessSchemes( anoConfig, laterQueue, comps );
                                    }
                                    if ( queue.Count() > 0 )
                                    {
                                        ProcessGroupSchemes( anoConfig, queue, comps );
                                    }
                                }    
                            }
                        }
						
                    }
                }

                return;
            }
            

			/// <summary>
			/// Prepare array of bend insertions config - update first bend instert
            /// No sense to call it for groups for now
			/// </summary>
			void UpdateBendsAnnotation( HashSet<IsoComponent>  pulledPipeBends )
			{
				MeasurementSystems ms = _isoModel.Units;
				SymbolService symSrv = _isoModel.Controller.Symbol;
				IsoUnitsConfig units = _isoModel.Controller.Config.Settings.Units;
				// The GENERAL measurement unit for the model's system sets the units in which bend
				// radii are written.
				string measurement = units[MeasurementType.GENERAL, ms];
				bool isMetric = ms[MeasurementType.GENERAL].IsMetric;
				
				// update ASP: BEND-RADIUS attribtue
				foreach (IsoComponent component in pulledPipeBends  )
				{
					// only bends
					IBendComponent bend = component.Model as IBendComponent;	
					if (bend != null)
					{
						double radius = bend.Radius;
						// The radius is stored as a formatted string in the drawing's general
						// units. Components that are not bends are skipped.
						component.Model.Attributes[ "BEND-RADIUS" ] = Util.FormatMeasurement( radius, MeasurementType.GENERAL, units, ms, symSrv );
					}
				}
			}
        }
   }
}
