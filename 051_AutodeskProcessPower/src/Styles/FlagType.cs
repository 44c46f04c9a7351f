using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles;

/// <summary>
/// Zero prompts for a flag, so a default-initialised value prompts.
/// </summary>
[Wrapper("AcPpLineStyle::FlagType")]
public enum FlagType
{
    PromptToInsertFlag = 0,
    NoFlag = 1
}
