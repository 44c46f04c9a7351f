/*
 * Reads a JSON file once when constructed; GetSection then converts the value under a top-level
 * key into an object of the requested type.
 */
using Newtonsoft.Json;
using System.IO;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class P360CloudConfig
    {
        private dynamic m_config;

        public P360CloudConfig(string config)
        {
            var json = File.ReadAllText(config);
            m_config = JsonConvert.DeserializeObject(json);
        }

        public T GetSection<T>(string name)
        {
            return m_config[name].ToObject<T>();
        }
    }
}
