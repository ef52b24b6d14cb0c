/*
 * Reads and rewrites a line-based settings file whose entries have the form "name = value    //
 * remark", optionally with every line encrypted and decrypted through DataConvert. Names are
 * matched after trimming and ignoring case, and a line counts as an entry only when its "=" is
 * past the first character. Each call opens, uses and closes the file with Encoding.Default. The
 * two modifying methods read all lines into memory and rewrite the whole file.
 */
using System.Text;
using System.IO;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
	/// <summary>
	/// 程序配置文件类
	/// </summary>
	[CodeHistory("2006-9-28", "王明", "对于将数组和字典对象替换为相对应的泛型对象，有利于提高性能。")]
	[CodeHistory("2005-3-1", "王明")]
	[CodeHistory("2006-7-14", "王明", "以2.0的编码规则，重新修改了该类。")]
	public class SimpleConfigFile
	{
		/// <summary>
		/// Set only through the constructor; when true, every line is decrypted on read and
		/// encrypted on write.
		/// </summary>
		private bool isEncrypt;
		private string configFileFullName="";

		public SimpleConfigFile()
		{
		}

		public SimpleConfigFile(string configFileFullName)
		{
			this.configFileFullName = configFileFullName;
		}

		public SimpleConfigFile(string configFileFullName,bool isEncrypt)
		{
			this.configFileFullName = configFileFullName;
			this.isEncrypt = isEncrypt;
		}

		/// <summary>
		/// 配置文件名
		/// </summary>
		public string ConfigFileFullName
		{
			get
			{
				return configFileFullName;
			}
			set
			{
				configFileFullName = value;
			}
		}

		public bool IsEncrypt
		{
			get
			{
				return isEncrypt;
			}
		}

		public void DelParameter(string itemName)
		{
			// Removes every line whose name matches, not just the first; a missing file is left as
			// it is.
			if (!File.Exists(configFileFullName)) return;

			StreamReader input;
			System.Collections.Generic.IList<string> arr=new System.Collections.Generic.List<string>();
			input = new StreamReader(configFileFullName, Encoding.Default);
			while (input.Peek() >= 0)
			{
				if (isEncrypt)
				{
					arr.Add( DataConvert.GetDecryptString(input.ReadLine()));
				}
				else
				{
					arr.Add( input.ReadLine());
				}
			}
			input.Close();

			string oneItem;
			string name;
			int pos;
			for (int i = 0; i < arr.Count; i++)
			{
				oneItem = arr[i];
				pos = oneItem.IndexOf("=", 0);
				if (pos > 0)
				{
					name = oneItem.Substring(0, pos).Trim();
					if (itemName.Trim().ToLower() == name.ToLower())
					{
						arr.RemoveAt(i);
						// Stepping back after RemoveAt re-checks index i, which now holds the next
						// line, so adjacent matching lines are all removed.
						i--;
					}
				}
			}

			StreamWriter output = new StreamWriter(configFileFullName,false,Encoding.Default);
			for (int i = 0; i < arr.Count; i++)
			{
				oneItem = arr[i];
				if (isEncrypt)
				{
					oneItem = DataConvert.GetEncryptString(oneItem);
				}
				output.WriteLine(oneItem);
			}
			output.Flush();
			output.Close();
		}

		public void SetParameter(string itemName, string itemValue,string itemRemark)
		{
			StreamWriter output;
			// A missing file is created holding just this one entry.
			if (!File.Exists(configFileFullName))
			{
				output = new StreamWriter(configFileFullName, true,Encoding.Default);
				if (isEncrypt)
				{
					output.WriteLine(DataConvert.GetEncryptString(itemName.Trim() + " = " + itemValue.Trim() + "    // " + itemRemark.Trim()));
				}
				else
				{
					output.WriteLine(itemName.Trim() + " = " + itemValue.Trim() + "    // " + itemRemark.Trim());
				}
				output.Flush();
				output.Close();
				return;
			}
			
			StreamReader input;
			System.Collections.Generic.List<string> arr=new System.Collections.Generic.List<string>();
			input = new StreamReader(configFileFullName, Encoding.Default);
			while (input.Peek() >= 0)
			{
				if (isEncrypt)
				{
					arr.Add( DataConvert.GetDecryptString(input.ReadLine()));
				}
				else
				{
					arr.Add( input.ReadLine());
				}
			}
			input.Close();

			string oneItem;
			string name;
			int pos;
			bool isFind = false;
			for (int i = 0; i < arr.Count; i++)
			{
				oneItem = arr[i];
				pos=oneItem.IndexOf("=",0);
				if (pos > 0)
				{
					name = oneItem.Substring(0, pos).Trim();
					if (itemName.Trim().ToLower() == name.ToLower())
					{
						// Every matching line is replaced, so duplicates all get the new value and
						// remark; the entry is appended only when no line matched.
						arr[i]=itemName.Trim() + " = " + itemValue.Trim() + "    // " + itemRemark.Trim();
						isFind=true;
					}
				}
			}
			if (!isFind)
			{
				arr.Add(itemName.Trim() + " = " + itemValue.Trim() + "    // " + itemRemark.Trim());
			}

			output = new StreamWriter(configFileFullName,false,Encoding.Default);
			for (int i = 0; i < arr.Count; i++)
			{
				oneItem=arr[i];
				if (isEncrypt)
				{
					oneItem = DataConvert.GetEncryptString(oneItem);
				}
				output.WriteLine(oneItem);
			}
			output.Flush();
			output.Close();
		}

		public string GetParameterValue(string itemName)
		{
			// A missing file or name yields an empty string, so an absent entry looks the same as
			// an empty value.
			if (!File.Exists(configFileFullName)) return "";
			StreamReader input;
			input = new StreamReader(configFileFullName, Encoding.Default);
			while (input.Peek() >= 0)
			{
				string oneItem=input.ReadLine();
				if (isEncrypt)
				{
					oneItem= DataConvert.GetDecryptString(oneItem);
				}
				// Lines starting with "//" are skipped. The value lies between "=" and the first
				// "//" after it, e.g. "Port = 80    // web port" gives "80", and a line without
				// "//" gives everything after "=".
				if (oneItem.Length < 2 || !(oneItem.Substring(0, 2) == "//"))
				{
					string name,value;
					int pos = oneItem.IndexOf("=", 0);
					if (pos > 0)
					{
						name = oneItem.Substring(0, pos).Trim();
						if (itemName.Trim().ToLower() == name.ToLower())
						{
							int p = oneItem.IndexOf("//", pos);
							if (p > pos)
							{
								value=oneItem.Substring(pos + 1, p - pos - 1).Trim();
								input.Close();
								return value;
							}
							else
							{
								value=oneItem.Substring(pos + 1).Trim();
								input.Close();
								return value;
							}
						}
					}
				}
			}
			input.Close();
			return "";
		}
		
		public string GetParameterRemark(string itemName)
		{
			// Unlike GetParameterValue, this does not skip lines starting with "//"; a missing
			// file or name gives an empty string.
			if (!File.Exists(configFileFullName)) return "";
			StreamReader input;
			input = new StreamReader(configFileFullName, Encoding.Default);
			while (input.Peek() >= 0)
			{
				string oneItem;
				oneItem = input.ReadLine();
				if (isEncrypt)
				{
					oneItem = DataConvert.GetDecryptString(oneItem);
				}
				string name, remark;
				int pos = oneItem.IndexOf("=", 0);
				if (pos > 0)
				{
					name = oneItem.Substring(0, pos).Trim();
					if (itemName.Trim().ToLower() == name.ToLower())
					{
						// The remark is everything after the first "//" that follows "=", e.g.
						// "Port = 80    // web port" gives "web port"; an entry without "//" gives
						// an empty string.
						int p = oneItem.IndexOf("//", pos);
						if (p > pos)
						{
							remark=oneItem.Substring(p+2).Trim();
							input.Close();
							return remark;
						}
						else
						{
							input.Close();
							return "";
						}
					}
				}
			}
			input.Close();
			return "";
		}
	}
}
