/*
 * Rewrites property names inside text using a key-to-value map that Init loads from an XML file.
 * Init deserializes the map, skips empty keys and keys that repeat an earlier one ignoring case,
 * and builds one compiled case-insensitive regex per kept entry; Terminate clears them again.
 * Translate replaces every whole-word occurrence of each key with its value. When no map is
 * loaded, Translate returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Core.Service;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso
{
    public class PropertyTranslator : ControlledService
    {
        /// <summary>
        /// One compiled pattern per kept map entry; an empty dictionary makes Translate pass its
        /// input through unchanged.
        /// </summary>
        private Dictionary<IsoProperty, Regex> _regExpressions;

        public string PropTranslationMapFile = "PropertyTranslationMapping.xml";

        public PropertyTranslator(Controller controller)
            : base(controller)
        {
            _regExpressions = new Dictionary<IsoProperty, Regex>();
        }

        public override void Init()
        {
            base.Init();

            string propMapFile = PropTranslationMapFile;
            try
            {
                _regExpressions.Clear();

                // Grab the property translation map.
                propMapFile = Controller.Config.Settings.Files.PropertyNameMap;
                // The configured PropertyNameMap file is used when set, and the default file name
                // only when it is empty.
                if (string.IsNullOrEmpty(propMapFile))
                    propMapFile = PropTranslationMapFile;
                _log.MessageFormat(LogLevel.Debug, "Loading property map: '{0}'.",
                    propMapFile);

                // Grab properies.
                IsoPropertyMap propMap = Util.Deserialize<IsoPropertyMap>(propMapFile);
                // A map with no Property elements leaves the dictionary empty.
                if (null == propMap.PropertyMap)
                    return;

                // Make sure there are no duplicate key names.
                List<string> foundKeys = new List<string>();
                foreach (IsoProperty prop in propMap.PropertyMap.Where(
                    prop => !String.IsNullOrEmpty(prop.Key)))
                {
                    string key = prop.Key;

                    // The first entry wins: a later key that differs only in case is skipped,
                    // since the case-insensitive regex would match the same text.
                    if (foundKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
                        continue;
                    foundKeys.Add(key);

                    // The \P alternative is needed because \b finds no boundary between P and a
                    // key starting with a word character, so text such as \PLEN would otherwise
                    // not match LEN.
                    string expression = @"(\b|\\P)" + key + @"\b";

                    _regExpressions.Add(prop,
                        new Regex(expression, RegexOptions.IgnoreCase |
                        RegexOptions.Multiline | RegexOptions.Compiled |
                        RegexOptions.CultureInvariant));
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading leaves no partial map behind and marks the controller
                // as having hit errors.
                _regExpressions.Clear();

                Controller.ErrorsEncountered = true;
                _log.MessageFormat(LogLevel.Error,
                    Resources.MissingOrCorruptFile, propMapFile);
                _log.Message(LogLevel.Debug, "Failed to load property map.", ex);
            }
        }

        public override void Terminate()
        {
            _regExpressions.Clear();
            base.Terminate();
        }

        /// <summary>
        /// Converts the specified string to the one specified in the translator configuration.
        /// </summary>
        public string Translate(string translate)
        {
            VerifyInitialized();

            if (_regExpressions.Count == 0 || string.IsNullOrEmpty(translate))
                return translate;

            foreach (KeyValuePair<IsoProperty, Regex> kvp in _regExpressions)
            {
                IsoProperty prop = kvp.Key;
                Regex regex = kvp.Value;

                Match m = regex.Match(translate);
                int propLength = prop.Key.Length;
                // The key length locates the key inside the match: for key LEN matching \PLEN at
                // index 10, the match is 5 long, so index = 10 + (5 - 3) = 12, and the \P prefix
                // stays in place.
                while (m.Success)
                {
                    // Find the index.
                    int index = m.Index + (m.Value.Length - propLength);

                    // Remove the property and re-add the new ones
                    translate = translate.Remove(index, propLength);
                    // A null Value deletes the key from the text.
                    translate = translate.Insert(index, prop.Value ?? string.Empty);

                    // Move on to the next one.
                    m = regex.Match(translate, index + (prop.Value ?? string.Empty).Length);
                }
            }

            return translate;
        }
    }
}
