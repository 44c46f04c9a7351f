/*
 * Static helpers for custom part authoring: cached end-condition names and unit choices, a
 * repeatable GUID built from a part type string, block info read from an XML file beside a
 * drawing, and conversion between a dictionary and a comma-separated key=value string. The caches
 * are static fields shared by all callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dPipeRoutingUI
{
	public class CustomPartsHelper
	{
		private static StringCollection m_endTypes = new StringCollection();

		private static ArrayList m_Units = null;

		private static readonly string PreDefinedStr = "AutoCADPlant3DRe";

		/// <summary>
		/// Empties the cache so the next EndTypes read reloads names from the end-conditions
		/// configuration.
		/// </summary>
		public static void CleanEndTypes()
		{
			m_endTypes.Clear();
		}

		public static IEnumerable EndTypes
		{
			get
			{
				// Loads only while empty; if the configuration instance is null the list stays
				// empty and loading is tried again on the next read.
				if (m_endTypes.Count == 0)
				{
					P3dEndConditionsConfiguration p3dEndConditionsConfiguration = P3dEndConditionsUtils.Instance;
					if (p3dEndConditionsConfiguration != null)
					{
						foreach (P3dEndCondition endCondition in p3dEndConditionsConfiguration.EndConditions)
						{
							m_endTypes.Add(endCondition.Name);
						}
					}
				}
				return m_endTypes;
			}
		}

		public static ArrayList Units4CustomParts
		{
			get
			{
				if (m_Units == null)
				{
					m_Units = new ArrayList(new string[2] { "in", "mm" });
				}
				return m_Units;
			}
		}

		public static string GetGuidFromParyType(string partType)
		{
			if (partType == null)
			{
				partType = string.Empty;
			}
			// Names over 16 characters are cut to 16. The fixed seed picks the same two positions
			// (each 0 to 14) on every call, and both get '0', the first digit of a two-digit hex
			// value below 15.
			if (partType.Length > 16)
			{
				Random random = new Random(new Random(15).Next());
				int first = random.Next(15);
				int second = random.Next(15);
				char[] chars = partType.ToCharArray();
				chars[first] = ConvertToHex(first).ToCharArray()[0];
				chars[second] = ConvertToHex(second).ToCharArray()[0];
				partType = new string(chars, 0, 16);
			}
			// Shorter names are padded in front from the prefix, e.g. 'Elbow' takes 11 prefix
			// characters; the 16 characters become 32 hex digits for the Guid constructor.
			return new Guid(ConvertToHex(PreDefinedStr.Substring(0, 16 - partType.Length) + partType)).ToString();
		}

		public static string ConvertToHex(int iValue)
		{
			return $"{iValue:x2}";
		}

		public static string ConvertToHex(string asciiString)
		{
			StringBuilder stringBuilder = new StringBuilder(50);
			foreach (char c in asciiString)
			{
				int iValue = c;
				stringBuilder.Append(ConvertToHex(iValue));
			}
			return stringBuilder.ToString();
		}

		public static BlockInfoCollection GetBlockInfoCollection(string dwgPath)
		{
			BlockInfoCollection result = null;
			try
			{
				string xmlPath = dwgPath + ".xml";
				// A missing file or any read error gives an empty collection, never null.
				if (File.Exists(xmlPath))
				{
					result = BlockInfoCollection.FromXml(xmlPath);
				}
				else
				{
					result = new BlockInfoCollection();
				}
			}
			catch (Exception)
			{
				result = new BlockInfoCollection();
			}
			return result;
		}

		public static Dictionary<string, string> ParseGeoDefinition(string definition)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(definition))
			{
				return dictionary;
			}
			string[] parts = definition.Split(',');
			foreach (string part in parts)
			{
				// Pieces without exactly one '=' are skipped; 'a=1, b=2' gives a→1, b→2, and a
				// repeated key makes Add throw.
				string[] keyValue = part.Trim().Split('=');
				if (2 == keyValue.Length)
				{
					dictionary.Add(keyValue[0].Trim(), keyValue[1].Trim());
				}
			}
			return dictionary;
		}

		public static string ToDefinitionString(Dictionary<string, string> dictDefinition)
		{
			if (dictDefinition == null)
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, string> item in dictDefinition)
			{
				stringBuilder.Append(item.Key);
				stringBuilder.Append("=");
				stringBuilder.Append(item.Value);
				stringBuilder.Append(",");
			}
			// Drops the trailing comma so ParseGeoDefinition splits the output back the same way.
			if (stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] == ',')
			{
				stringBuilder.Remove(stringBuilder.Length - 1, 1);
			}
			return stringBuilder.ToString();
		}
	}
}
