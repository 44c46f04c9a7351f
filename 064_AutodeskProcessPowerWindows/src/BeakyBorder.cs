namespace Autodesk.ProcessPower.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// Specifies place of triangular beak.
/// </summary>
public enum BeakPlacement
{
    None,
    Left,
    Right
}
/// <summary>
/// A bordered container with beak.
/// </summary>
public class BeakyBorder : Border
{
    /// <summary>
    /// Holds the beak placement.
    /// </summary>
    public static readonly DependencyProperty BeakProperty
        = DependencyProperty.Register(
            "Beak", typeof(BeakPlacement), typeof(BeakyBorder),
            new FrameworkPropertyMetadata(BeakPlacement.Left,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsMeasure));
    /// <summary>
    /// Holds the beak Y position.
    /// </summary>
    public static readonly DependencyProperty BeakYProperty
        = DependencyProperty.Register(
            "BeakY", typeof(double), typeof(BeakyBorder),
            new FrameworkPropertyMetadata(150.0, FrameworkPropertyMetadataOptions.AffectsRender));
    /// <summary>
    /// Holds the beak width.
    /// </summary>
    public static readonly DependencyProperty BeakWidthProperty
        = DependencyProperty.Register("BeakWidth", typeof(double), typeof(BeakyBorder),
        new FrameworkPropertyMetadata(30.0,
            FrameworkPropertyMetadataOptions.AffectsRender
                                                 | FrameworkPropertyMetadataOptions.AffectsArrange
                                                 | FrameworkPropertyMetadataOptions.AffectsMeasure));
    /// <summary>
    /// Holds the beak height.
    /// </summary>
    public static readonly DependencyProperty BeakHeightProperty
        = DependencyProperty.Register("BeakHeight", typeof(double), typeof(BeakyBorder),
            new FrameworkPropertyMetadata(40.0, FrameworkPropertyMetadataOptions.AffectsRender));
    /// <summary>
    /// Cached outline of the border and beak, rebuilt in OnRender when null; every input to the
    /// shape must clear it.
    /// </summary>
    private PathGeometry? m_geom;
    /// <summary>
    /// Horizontal size of the beak
    /// </summary>
    public double BeakWidth
    {
        get => (double)GetValue(BeakWidthProperty);
        set
        {
            // Clears the cache before SetValue, because the property also affects render and
            // OnRender reuses any cached geometry.
            m_geom = null;
            SetValue(BeakWidthProperty, value);
        }
    }
    /// <summary>
    /// Vertical size of the beak
    /// </summary>
    public double BeakHeight
    {
        get => (double)GetValue(BeakHeightProperty);
        set
        {
            m_geom = null;
            SetValue(BeakHeightProperty, value);
        }
    }
    /// <summary>
    /// Vertical coordinate of the beak's center height.
    /// </summary>
    public double BeakY
    {
        get => (double)GetValue(BeakYProperty);
        set
        {
            m_geom = null;
            SetValue(BeakYProperty, value);
        }
    }
    /// <summary>
    /// Side of the beak
    /// </summary>
    public BeakPlacement Beak
    {
        get => (BeakPlacement)GetValue(BeakProperty);
        set
        {
            m_geom = null;
            SetValue(BeakProperty, value);
        }
    }

    /// <summary>
    /// Standard override
    /// </summary>
    /// <param name="sizeInfo"></param>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        // The outline depends on ActualWidth and ActualHeight, so a size change must force a
        // rebuild.
        m_geom = null;
        base.OnRenderSizeChanged(sizeInfo);
    }
    /// <inheritdoc />
    protected override Size MeasureOverride(Size constraint)
    {
        //compensate for rounding corners
        var roundingCompensation = CornerRadius.BottomLeft * (1 - Math.Sin(Math.PI / 4));
        // An empty border measures as zero-sized content; only the bottom-left corner
        // radius sizes the compensation.
        Child?.Measure(constraint);
        var childSize = Child?.DesiredSize ?? default(Size);
        var result = new Size(childSize.Width + 2 * roundingCompensation
                                               + Padding.Left + Padding.Right,
            childSize.Height + 2 * roundingCompensation
                             + Padding.Top + Padding.Bottom);
        // The beak takes horizontal room on either side, adding BeakWidth once; None adds nothing.
        if (Beak != BeakPlacement.None)
        {
            result.Width += BeakWidth;
        }

        return result;
    }
    /// <inheritdoc />
    protected override Size ArrangeOverride(Size finalSize)
    {
        // Arrange can change ActualWidth, so the cached outline is dropped here too.
        m_geom = null;
        //compensate for rounding corners
        var roundingCompensation = CornerRadius.BottomLeft * (1 - Math.Sin(Math.PI / 4));
        // Inset from the straight edge by how far a 45-degree corner point sits inside it: radius
        // 10 gives 10 * (1 - 0.707), about 2.93.
        var childX = roundingCompensation + Padding.Left;
        if (Beak == BeakPlacement.Left)
        {
            // A left beak occupies the first BeakWidth of the width, so the child moves right past
            // it.
            childX += BeakWidth;
        }

        var childY = roundingCompensation + Padding.Top;
        // The child gets its desired size, not the final size, so extra space from the parent is
        // left empty.
        Child?.Arrange(new Rect(new Point(childX, childY), Child.DesiredSize));
        return finalSize;
    }
    protected override void OnRender(DrawingContext drawingContext)
    {
        // BeakY and BeakHeight only affect render, so their setters clear the cache before
        // rendering runs again.
        if (m_geom is null)
        {
            m_geom = new PathGeometry();
            var rounding = CornerRadius;
            // All four corners use the bottom-left radius, so other CornerRadius values are not
            // drawn.
            var x0 = rounding.BottomLeft;
            var y0 = rounding.BottomLeft;
            // w is the right edge of the body; a right beak sits between w and ActualWidth.
            var w = ActualWidth
                    - (Beak == BeakPlacement.Right ? BeakWidth : 0);
            // beak is the left edge of the body; a left beak's tip reaches x = 0.
            var beak = Beak == BeakPlacement.Left ? BeakWidth : 0;
            var h = ActualHeight;
            var corner = new Size(rounding.BottomLeft, rounding.BottomLeft);
            var figure = new PathFigure();
            var data = figure.Segments;
            // The path runs clockwise from the left edge below the top-left arc, so each beak is
            // inserted on the edge it crosses.
            figure.StartPoint = new Point(beak, y0);
            figure.IsClosed = true;
            // 2 - arc - left up corner
            data.Add(new ArcSegment(new Point(beak + x0, 0), corner,
                0, false, SweepDirection.Clockwise, true));
            // 3 - line - top edge
            data.Add(new LineSegment(new Point(w - x0, 0), true));
            // 4 - arc = right up corner
            data.Add(new ArcSegment(new Point(w, y0),
                corner,
                0, false, SweepDirection.Clockwise, true));
            // The right beak is placed going down the right edge, top point first, with BeakY as
            // its centre.
            if (Beak == BeakPlacement.Right)
            {
                // 5 - line to 'top of the beak' 
                data.Add(new LineSegment(new Point(w, BeakY - BeakHeight / 2), true));
                // 6 - beak head itself
                data.Add(new LineSegment(new Point(w + BeakWidth, BeakY), true));
                // 7 - back count down
                data.Add(new LineSegment(new Point(w, BeakY + BeakHeight / 2), true));
            }

            // 5 - right edge
            data.Add(new LineSegment(new Point(w, h - y0), true));
            // 6 - arc - right bottom corner
            data.Add(new ArcSegment(new Point(w - x0, h),
                corner,
                0, false, SweepDirection.Clockwise, true));
            // 7 - line bottom edge
            data.Add(new LineSegment(new Point(beak + x0, h), true));
            // 8 - arc = left bottom corner
            data.Add(new ArcSegment(new Point(beak, h - y0),
                corner,
                0, false, SweepDirection.Clockwise, true));
            // The left beak is placed going up the left edge, bottom point first; closing the
            // figure joins the last point to the start.
            if (Beak == BeakPlacement.Left)
            { // 9 - to beak left bottom corner
                data.Add(new LineSegment(new Point(beak, BeakY + (BeakHeight / 2)), true));
                // 10 - head of the beak
                data.Add(new LineSegment(new Point(
                    beak - BeakWidth, BeakY), true));
                // 11 - to beak left end
                data.Add(new LineSegment(new Point(beak, BeakY - (BeakHeight / 2)), true));
            }

            // The geometry is kept, so later renders reuse it until an input clears m_geom.
            m_geom.Figures.Add(figure);
        }

        // Only the left border thickness is used, so all sides draw at one width.
        Pen borderPen = new(BorderBrush, BorderThickness.Left);
        drawingContext.DrawGeometry(Background, borderPen, m_geom);
    }
}
