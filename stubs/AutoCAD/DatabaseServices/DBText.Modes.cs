// Stand-in for the CAD host's text justification (Autodesk.AutoCAD.DatabaseServices.TextHorizontalMode /
// TextVerticalMode, DBText.Oblique/AdjustAlignment, AttributeReference.MTextAttribute).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }

    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    public partial class DBText
    {
        public double Oblique { get; set; }
        public double Thickness { get; set; }
        public bool IsMirroredInX { get; set; }
        public bool IsMirroredInY { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        /// <summary>The justification as one attachment point: the vertical and horizontal modes together.</summary>
        public AttachmentPoint Justify
        {
            get
            {
                // Align, Fit and Mid are not kept apart here. Align and Fit read back in the left
                // column and Mid in the center, where the host gives BaseAlign, BaseFit and
                // BaseMid, and the setter turns 13 to 15 into left.
                int column = HorizontalMode == TextHorizontalMode.TextRight ? 2 : HorizontalMode == TextHorizontalMode.TextCenter || HorizontalMode == TextHorizontalMode.TextMid ? 1 : 0;
                switch (VerticalMode)
                {
                    case TextVerticalMode.TextTop: return (AttachmentPoint)(1 + column);
                    case TextVerticalMode.TextVerticalMid: return (AttachmentPoint)(4 + column);
                    case TextVerticalMode.TextBottom: return (AttachmentPoint)(7 + column);
                    default: return (AttachmentPoint)(10 + column);
                }
            }
            set
            {
                int point = (int)value;
                int column = point >= 10 ? point - 10 : (point - 1) % 3;
                HorizontalMode = column == 2 ? TextHorizontalMode.TextRight : column == 1 ? TextHorizontalMode.TextCenter : TextHorizontalMode.TextLeft;
                VerticalMode = point >= 10 ? TextVerticalMode.TextBase : point <= 3 ? TextVerticalMode.TextTop : point <= 6 ? TextVerticalMode.TextVerticalMid : TextVerticalMode.TextBottom;
            }
        }

        /// <summary>Justification is kept on the position here, so there is nothing to recompute.</summary>
        public void AdjustAlignment(Database database) { }
    }

    public partial class AttributeReference
    {
        /// <summary>The attribute as multiline text, at its position, height and rotation.</summary>
        public MText MTextAttribute
        {
            get => new MText { Contents = TextString, Location = Position, TextHeight = Height, Rotation = Rotation, Normal = Normal, TextStyleId = TextStyleId };
            set => TextString = value?.Contents ?? string.Empty;
        }
    }
}
