namespace Autodesk.ProcessPower.PnPHIGControls
{
    /// <summary>
    /// The style of the button on the top right of a CollapsiblePanel: Plus (+), Editor or
    /// Property. Default, the value of an unset RightButtonStyle, gets the converter's DefaultStyle.
    /// </summary>
    public enum CollapsiblePanelRightButtonStyle
    {
        Default,
        Plus,
        Editor,
        Property,
    }
}
