using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Scanalyzer
{
	/// <summary>
	/// Sections map names to key/value pairs; a line with one token opens a section, two or more
	/// add a pair to the current section. Pairs before the first section are skipped.
	/// </summary>
	public class INIClass : Dictionary<string, Dictionary<string, string>>
	{

		public INIClass(Stream file)
		{
			StreamReader sr = new StreamReader(file);
		
			string[] delimiters = {"=", "\t", " "};
			bool end_of_file = false;
			
			string current_section_name = null;
			
			while(end_of_file == false)
			{
				string line = sr.ReadLine();
				if (line != null)
				{
					string[] parts = line.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 1)
					{
						string section = parts[0];
						section = section.Replace("[","");
						section = section.Replace("]","");
						
						current_section_name = section;
						
						if (!this.ContainsKey(current_section_name))
						{
							this.Add(current_section_name, new Dictionary<string, string>());
						}
					}
					else if (parts.Length >= 2 && current_section_name != null)
					{
						// Only the first two tokens are used, so a value containing spaces, tabs
						// or "=" is cut short.
						string key = parts[0].Replace("0x", "");
						string value = parts[1];
						
						int i = -1;
						if (int.TryParse(key, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out i))
						{
							// Single-digit hex keys are padded so "0xA" and "0A" both store as
							// "0A".
							if (key.Length == 1)
							{
								key = "0" + key;
							}
						}
						
						// The first value for a key wins; later duplicates are ignored.
						if (!this[current_section_name].ContainsKey(key))
						{
							this[current_section_name].Add(key, value);
						}
					}
				}
				else
				{
					end_of_file = true;
				}
			}
		}
	}
}
