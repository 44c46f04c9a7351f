/*
 * Holds the defaults for a newly created annotation style: enclosure, placement, leader use and
 * look, grouping, multileader name and positioning. The static lookup deserializes a JSON
 * dictionary keyed by style name from the project manager settings on every call, so entries it
 * adds for missing names exist only in that call's dictionary.
 */
using Autodesk.ProcessPower.Iso.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class DefaultNewAnnotationStyleSetting
    {
        public AnnotationStyleEnum EnclosureStyle { get; set; }
        public Alignment Placement { get; set; }

        public LeaderConnectToComponentEnum LeaderConnectionToComponent { get; set; }

        public bool UseLeaderLanding { get; set; }

        public bool Grouping { get; set; }

        public bool GroupingPriority { get; set; }

        public LeaderLineStyleEnum LeaderLineStyle { get; set; } = LeaderLineStyleEnum.Always;

        public LeaderConnectionPointEnum LeaderConnectionPoint { get; set; } = LeaderConnectionPointEnum.AnnotationCenter;

        public string MLeader { get; set; } = "AdskIso";

        public Positioning Positioning { get; set; } = Positioning.Auto;

        public static DefaultNewAnnotationStyleSetting GetOrCreateCachedDefaultSetting(string styleName, string basedType = null)
        {
            var settings = JsonConvert.DeserializeObject<Dictionary<string, DefaultNewAnnotationStyleSetting>>(ProjectManagerSettings.Default.DefaultAnnotationSetting);

            if (settings == null) return new DefaultNewAnnotationStyleSetting();
            // For an unknown name, the base type's entry is used when basedType is given and
            // present; otherwise a fresh default is used.
            if (!settings.ContainsKey(styleName))
            {
                //Use the base type style setting
                if (string.IsNullOrEmpty(basedType))
                {
                    settings[styleName] = new DefaultNewAnnotationStyleSetting();
                }
                else if (settings.ContainsKey(basedType))
                {
                    // This assigns the same object, so the caller gets the base type's instance,
                    // not a copy.
                    settings[styleName] = settings[basedType];
                }
                else
                {
                    settings[styleName] = new DefaultNewAnnotationStyleSetting();
                }
            }
            return settings[styleName];
        }
    }
}
