namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The units a piping project is set up in.</summary>
  public enum ProjectUnitsType
  {
    Imperial,
    Metric,
    ProjectUnitsType_Imperial = Imperial,
    ProjectUnitsType_Metric = Metric,
    US = Imperial,
    /// <summary>Metric sizes, model in millimetres.</summary>
    MetricMM = Metric,
    SAE = Imperial,
    English = Imperial,
    pum_Imperial = Imperial,
    pum_Metric = Metric,
    /// <summary>Imperial sizes, model in feet.</summary>
    ModelUnitsSAEFt = 2,
    /// <summary>Imperial sizes, model in metres.</summary>
    English_Meter = 3,
    /// <summary>Metric, model in centimetres.</summary>
    Centimeters = 4,
    // the model length units under the names the iso UI (030) reads them by
    Millimeter = Metric,
    METRIC = Metric,
    MetricUnits = Metric,
    Inch = Imperial,
    Inches = Imperial,
    Feet = ModelUnitsSAEFt,
    Centimeter = Centimeters,
    MetricImperial = English_Meter,
    /// <summary>Metric, model in metres.</summary>
    MetricMeter = 5,
    // the units under the names PCF import (075) reads them by: US customary, international metric, and imperial sizes
    // with a metric (metre) model
    ENGLISH = Imperial,
    METRIC_MILLIMETERS = Metric,
    METRIC_METER = MetricMeter,
    eUSCustomary = Imperial,
    eIntlMetric = Metric,
    eIntlFPS = English_Meter,
    // imperial under the name the 3D data manager (019) reads it by
    kFractionalInch = Imperial,
    // the names the project setup pages (074) read them by: metric with DN sizes, and a metric model with inch sizes
    IMPERIAL = Imperial,
    MetricDD = Metric,
    METRIC_INCHES = English_Meter,
    MetricM = English_Meter,
    // 074's iso pages: imperial, and imperial sizes with a metric model
    British = Imperial,
    ImpAndMetric = English_Meter,
    // the names 015's migrations read them by: imperial (inch sizes, feet model), metric with a metre model
    InchFeet = Imperial,
    MilimeterMeter = MetricMeter,
    MetricHcBd = MetricMeter
  }
}
