/*
 * Declares enumerations for numbered option slots, unit systems, configuration kinds and setting
 * groups; they hold no logic, and each except UnitType ends with a None member.
 */
namespace Autodesk.ProcessPower.IsoConfigurator
{
    public enum Option
    {
        Option1 = 0,
        Option2,
        Option3,
        Option4,
        Option5,
        Option6,
        Option7,
        Option8,
        Option9,
        Option10,
        /// <summary>
        /// None follows Option10, which is 9, so None takes the value 10 and sorts after every
        /// numbered option.
        /// </summary>
        None,
    }

    public enum UnitType
    {
        Imperial,
        Metric,
        Both
    }

    public enum ConfigType
    {
        Dimension,
        DefaultPipingStyle,
        FittingToFittingPipingStyle,
        SmallBorePipingStyle,
        Annotation,
        TitleBlock,
        Text,
        None
    }

    public enum SettingGroupType
    {
        RibbonPlaneGroup,
        DefaultPipingGroup,
        FittingToFittingPipingGroup,
        SmallBorePipingGroup,
        AnnotationGroup,
        TitleBlockGroup,
        TextGroup,
        None

    }


}
