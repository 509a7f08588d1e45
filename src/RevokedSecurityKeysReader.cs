/*
 * Reads an XML stream and adds the text of each "key" element to a static list shared by all
 * instances, skipping duplicates, so keys from several streams build up together.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Scanalyzer
{
	public class RevokedSecurityKeysReader
	{
		public RevokedSecurityKeysReader(Stream redactedSecurityKeysStream)
		{
			XmlReaderSettings settings = new XmlReaderSettings();

			settings.IgnoreWhitespace = true;

			XmlReader reader = XmlReader.Create(redactedSecurityKeysStream, settings);

			while(reader.Read())
			{
				if (reader.Name == "key")
				{
					string key = reader.ReadString();
				
					if(!RevokedKeys.Contains(key))
					{
						RevokedKeys.Add(key);
					}
				}
			}
		}

		/// <summary>
		/// Static, so it is filled by constructing a reader and keeps its keys until the process
		/// ends.
		/// </summary>
		public static List<string> RevokedKeys = new List<string>();
	}
}
