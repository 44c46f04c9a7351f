using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.Styles;

/// <summary>
/// Zero prompts for a flag, so a default-initialised value prompts.
/// </summary>
[Wrapper("AcPpLineStyle::FlagType")]
public enum FlagType
{
    PromptToInsertFlag = 0,
    NoFlag = 1,
    // 047's name (LineStyle.FlagType stores it as NoFlag): the line shows its flow arrows and prompts for no flag.
    flowArrow = 100
}
