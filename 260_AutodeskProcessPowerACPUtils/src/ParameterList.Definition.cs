using System.Linq;

namespace Autodesk.ProcessPower.ACPUtils
{
    /// <summary>A part's geometry parameters as its spec keeps them: "L=150,D=114.3" (name=value, comma separated).</summary>
    public partial class ParameterList
    {
        /// <summary>The parameters of a definition, in its order; empty words and words without '=' are skipped.</summary>
        public static ParameterList FromDefinition(string definition)
        {
            ParameterList list = new ParameterList();
            foreach (string word in (definition ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = word.IndexOf('=');
                if (equals > 0)
                    list.Add(new ParameterInfo(word.Substring(0, equals).Trim(), null, word.Substring(equals + 1).Trim()));
            }
            return list;
        }

        /// <summary>The definition the parameters make ("L=150,D=114.3").</summary>
        public override string ToString()
        {
            return string.Join(",", this.Select(p => p.Name + "=" + p.Value));
        }
    }
}
