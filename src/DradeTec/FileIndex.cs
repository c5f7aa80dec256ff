using System.Collections;
using System.Collections.Specialized;
using System.Xml;

namespace DradeTec
{
	/// <summary>
	/// The index of a scenario collection's XML file: for each scenario ID, in the order added,
	/// the offset of its Scenario element and its header values. Stored beside the file as NAME.offsets.xml.
	/// </summary>
	public class FileIndex
	{
		protected ListDictionary items; // Dic with object of Type ScenarioInfo, key is scenario ID

		/// <summary>
		/// Initializes a new, empty index.
		/// </summary>
		public FileIndex()
		{
			items = new ListDictionary();
		}

		/// <summary>
		/// Keeps a copy of a scenario's entry under its ID.
		/// </summary>
		/// <param name="aID">Unique identifier of the scenario</param>
		/// <param name="info">Offset and header values of the scenario</param>
		public void AddItem(string aID, ScenarioInfo info)
		{
			// A duplicate ID throws, as ListDictionary.Add does.
			items.Add(aID, new ScenarioInfo(info));
		}

		/// <summary>
		/// Returns the offset of a scenario in the file, 0 if the index doesn't hold it.
		/// </summary>
		/// <param name="aID">Unique identifier of the scenario</param>
		public long GetOffset(string aID)
		{
			if (items.Contains(aID))
			{
				return ((ScenarioInfo)items[aID]).offset;
			}
			else
			{
				// Zero doubles as "not found". GetScenario treats an offset that isn't positive as
				// a missing scenario, which works because the header always comes before the first
				// scenario.
				return 0;
			}
		}

		/// <summary>
		/// Returns the scenario IDs in the order they were added.
		/// </summary>
		public ICollection IDs()
		{
			return items.Keys;
		}

		/// <summary>
		/// Writes every entry to an XML file.
		/// </summary>
		/// <param name="pathName">Path name of the offsets file</param>
		public void Write(string pathName)
		{
			// Creates the file or overwrites it.
			XmlTextWriter writer = new XmlTextWriter(pathName, System.Text.Encoding.UTF8);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("FileIndex");
			foreach (string id in items.Keys)
			{
				ScenarioInfo si = (ScenarioInfo)items[id];
				writer.WriteStartElement("Scenario");
				writer.WriteAttributeString("ID", id);
				// XmlConvert writes culture-independent text, which Read parses back with
				// XmlConvert.
				writer.WriteAttributeString("Offset", XmlConvert.ToString(si.offset));
				writer.WriteAttributeString("Weight", XmlConvert.ToString(si.Weight));
				writer.WriteAttributeString("Risk", si.Risk);
				writer.WriteAttributeString("Pattern", si.Pattern);
				writer.WriteAttributeString("Level", XmlConvert.ToString(si.Level));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
		}

		/// <summary>
		/// Replaces the entries with those of an XML file written by Write.
		/// </summary>
		/// <param name="pathName">Path name of the offsets file</param>
		public void Read(string pathName)
		{
			// Old entries are dropped before reading, so a failed read leaves only what was read
			// so far.
			items = new ListDictionary();
			XmlTextReader reader = new XmlTextReader(pathName);
			// External resources named in the file are not fetched.
			reader.XmlResolver = null;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "Scenario")
				{
					ScenarioInfo si = new ScenarioInfo();
					// A Scenario element lacking Offset, Weight or Level makes XmlConvert throw.
					si.offset = XmlConvert.ToInt64(reader.GetAttribute("Offset"));
					si.Weight = XmlConvert.ToDouble(reader.GetAttribute("Weight"));
					si.Risk = reader.GetAttribute("Risk");
					si.Pattern = reader.GetAttribute("Pattern");
					si.Level = XmlConvert.ToDouble(reader.GetAttribute("Level"));
					items.Add(reader.GetAttribute("ID"), si);
				}
			}
			reader.Close();
		}
	}
}
