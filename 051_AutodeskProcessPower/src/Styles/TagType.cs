namespace Autodesk.ProcessPower.Styles;

/// <summary>The tag a style's objects take: none, a displayed tag, a smart (line-following) tag, or an annotation's.</summary>
public enum TagType
{
    none = 0,
    display = 1,
    smart = 2,
    Annotation = 3
}
