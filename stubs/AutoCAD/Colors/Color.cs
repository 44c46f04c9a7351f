// Stand-in for the CAD host's colours (Autodesk.AutoCAD.Colors): a colour is by layer, by block, an index (1..255)
// or a true RGB colour; EntityColor is its compact value form.
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod : byte
    {
        ByLayer = 0xC0,
        ByBlock = 0xC1,
        ByColor = 0xC2,
        ByAci = 0xC3,
        ByPen = 0xC4,
        Foreground = 0xC5,
        LayerOff = 0xC6,
        LayerFrozen = 0xC7,
        None = 0xC8,
    }

    public sealed class Color : IEquatable<Color>
    {
        private Color(ColorMethod method, short colorIndex, byte red, byte green, byte blue)
        {
            ColorMethod = method;
            ColorIndex = colorIndex;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>A color by layer, until it is read in (SetFrom, for the product's color serializer).</summary>
        public Color() : this(ColorMethod.ByLayer, 256, 0, 0, 0)
        {
        }

        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        /// <summary>Reads the color's values in, as the native color's dwgIn does.</summary>
        internal void SetFrom(ColorMethod method, short colorIndex, byte red, byte green, byte blue)
        {
            ColorMethod = method;
            ColorIndex = colorIndex;
            Red = red;
            Green = green;
            Blue = blue;
        }

        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;
        public bool IsNone => ColorMethod == ColorMethod.None;

        public EntityColor EntityColor => ColorMethod == ColorMethod.ByColor ? new EntityColor(Red, Green, Blue) : new EntityColor(ColorMethod, ColorIndex);

        public System.Drawing.Color ColorValue
        {
            get
            {
                if (ColorMethod == ColorMethod.ByColor)
                    return System.Drawing.Color.FromArgb(Red, Green, Blue);
                return EntityColor.LookUpRgb(ColorIndex);
            }
        }

        public string ColorNameForDisplay => ColorMethod switch
        {
            ColorMethod.ByLayer => "ByLayer",
            ColorMethod.ByBlock => "ByBlock",
            ColorMethod.ByColor => $"{Red},{Green},{Blue}",
            _ => ColorIndex.ToString(),
        };

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer: return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
                case ColorMethod.ByBlock: return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
                case ColorMethod.None: return new Color(ColorMethod.None, 257, 0, 0, 0);
                default:
                    if (colorIndex == 256) return FromColorIndex(ColorMethod.ByLayer, 256);
                    if (colorIndex == 0) return FromColorIndex(ColorMethod.ByBlock, 0);
                    if (colorIndex < 0 || colorIndex > 257)
                        throw new ArgumentOutOfRangeException(nameof(colorIndex));
                    return new Color(ColorMethod.ByAci, colorIndex, 0, 0, 0);
            }
        }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);

        public static Color FromColor(System.Drawing.Color color) => FromRgb(color.R, color.G, color.B);

        public static Color FromEntityColor(EntityColor color) =>
            color.ColorMethod == ColorMethod.ByColor ? FromRgb(color.Red, color.Green, color.Blue) : FromColorIndex(color.ColorMethod, color.ColorIndex);

        public bool Equals(Color other) => other is not null && ColorMethod == other.ColorMethod && ColorIndex == other.ColorIndex
            && Red == other.Red && Green == other.Green && Blue == other.Blue;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => ((int)ColorMethod << 24) ^ (ColorIndex << 16) ^ (Red << 8) ^ Green ^ (Blue << 4);
        public override string ToString() => ColorNameForDisplay;

        public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Color a, Color b) => !(a == b);
    }

    public struct EntityColor : IEquatable<EntityColor>
    {
        public EntityColor(ColorMethod method, short colorIndex)
        {
            ColorMethod = method;
            ColorIndex = method == ColorMethod.ByLayer ? (short)256 : method == ColorMethod.ByBlock ? (short)0 : colorIndex;
            Red = Green = Blue = 0;
        }

        public EntityColor(byte red, byte green, byte blue)
        {
            ColorMethod = ColorMethod.ByColor;
            ColorIndex = -1;
            Red = red;
            Green = green;
            Blue = blue;
        }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;

        /// <summary>RGB of the first nine index colours and a grey ramp beyond; enough for display names.</summary>
        public static System.Drawing.Color LookUpRgb(short colorIndex)
        {
            switch (colorIndex)
            {
                case 1: return System.Drawing.Color.FromArgb(255, 0, 0);
                case 2: return System.Drawing.Color.FromArgb(255, 255, 0);
                case 3: return System.Drawing.Color.FromArgb(0, 255, 0);
                case 4: return System.Drawing.Color.FromArgb(0, 255, 255);
                case 5: return System.Drawing.Color.FromArgb(0, 0, 255);
                case 6: return System.Drawing.Color.FromArgb(255, 0, 255);
                case 7: return System.Drawing.Color.FromArgb(255, 255, 255);
                case 8: return System.Drawing.Color.FromArgb(128, 128, 128);
                case 9: return System.Drawing.Color.FromArgb(192, 192, 192);
                default:
                    // Unlike the host's full index colour table, every index from 10 to 255 gives
                    // a grey whose three channels equal the index, so 40 gives (40,40,40); 256 is
                    // clamped to white and anything below 1 to black.
                    int grey = Math.Max(0, Math.Min(255, (int)colorIndex));
                    return System.Drawing.Color.FromArgb(grey, grey, grey);
            }
        }

        public bool Equals(EntityColor other) => ColorMethod == other.ColorMethod && ColorIndex == other.ColorIndex
            && Red == other.Red && Green == other.Green && Blue == other.Blue;
        public override bool Equals(object obj) => obj is EntityColor c && Equals(c);
        public override int GetHashCode() => Color.FromEntityColor(this).GetHashCode();
        public override string ToString() => Color.FromEntityColor(this).ToString();
        public static bool operator ==(EntityColor a, EntityColor b) => a.Equals(b);
        public static bool operator !=(EntityColor a, EntityColor b) => !a.Equals(b);
    }

    public enum TransparencyMethod
    {
        ByLayer = 0,
        ByBlock = 1,
        ByAlpha = 2,
        ErrorValue = 3,
    }

    /// <summary>Alpha 255 is opaque, 0 fully clear.</summary>
    public struct Transparency : IEquatable<Transparency>
    {
        public Transparency(byte alpha) { Alpha = alpha; TransparencyMethod = TransparencyMethod.ByAlpha; }
        public Transparency(TransparencyMethod method) { Alpha = 255; TransparencyMethod = method; }

        public byte Alpha { get; }
        public TransparencyMethod TransparencyMethod { get; }
        public bool IsByAlpha => TransparencyMethod == TransparencyMethod.ByAlpha;
        public bool IsByLayer => TransparencyMethod == TransparencyMethod.ByLayer;
        public bool IsByBlock => TransparencyMethod == TransparencyMethod.ByBlock;

        public bool Equals(Transparency other) => Alpha == other.Alpha && TransparencyMethod == other.TransparencyMethod;
        public override bool Equals(object obj) => obj is Transparency t && Equals(t);
        public override int GetHashCode() => Alpha ^ ((int)TransparencyMethod << 8);
        public override string ToString() => IsByAlpha ? $"alpha {Alpha}" : TransparencyMethod.ToString();
        public static bool operator ==(Transparency a, Transparency b) => a.Equals(b);
        public static bool operator !=(Transparency a, Transparency b) => !a.Equals(b);
    }
}
