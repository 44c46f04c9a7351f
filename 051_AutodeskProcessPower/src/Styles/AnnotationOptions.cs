namespace Autodesk.ProcessPower.Styles;

// How an annotation style's annotations are placed (the values 047's import sets).

/// <summary>Whether an annotation is inserted with its object.</summary>
public enum AnnotationAutoInsertOptions
{
    NoAutoInsert = 0
}

/// <summary>Whether an annotation draws a leader to its object.</summary>
public enum AnnotationLeaderOptions
{
    NoLeader = 0
}

/// <summary>How an annotation is turned.</summary>
public enum AnnotationOrientationOptions
{
    Horizontal = 0
}
