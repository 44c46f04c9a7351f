// The interop module's names for classes of the interop assembly (027): its C++/CLI code calls the P&ID/3D
// helpers PnP3dInterop and the class mapping PnP3dInteropMapping; they are 027's PnPInterop and PnPInteropMapping.
global using PnP3dInterop = Autodesk.ProcessPower.Interop.PnPInterop;
global using PnP3dInteropMapping = Autodesk.ProcessPower.Interop.PnPInteropMapping;
// The project rule base the rules of the ValidationRules set-up derive from is 034's.
global using ProjectRule = Autodesk.ProcessPower.PnIDDwgValidation.ProjectRule;

// The COM type libraries of the rule set-up the rules' files import; no type of theirs is used.
namespace DPWRuleSetup { }
namespace RuleDefinitionsLib { }
