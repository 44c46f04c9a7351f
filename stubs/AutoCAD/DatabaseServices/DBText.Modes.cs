// Stand-in for the CAD host's text justification (Autodesk.AutoCAD.DatabaseServices.TextHorizontalMode /
// TextVerticalMode, DBText.Oblique/AdjustAlignment, AttributeReference.MTextAttribute).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }

    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    public partial class DBText
    {
        public double Oblique { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public TextHorizontalMode Justify { get => HorizontalMode; set => HorizontalMode = value; }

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
