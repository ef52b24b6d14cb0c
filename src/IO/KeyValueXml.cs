/*
 * Keeps a case-insensitive string dictionary and saves or loads it as XML key elements, each with
 * a name attribute, under a root element, optionally passing the file's bytes through DataConvert
 * encryption with a key code. The same key code must be set before loading as was used when
 * saving, since loading decrypts only while encryption is on. Values are trimmed on set and on
 * load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
	/// <summary>
	/// 以XML形式存储字典对象的类。
	/// </summary>
	[CodeHistory("2009-10-1", "张三", "增加了静态构造函数,利用AssemblyLock.Check()检查程序集锁。")]
	[CodeHistory("2006-9-28", "张三", "对于将数组和字典对象替换为相对应的泛型对象，有利于提高性能。")]
	[CodeHistory("2006-7-14", "张三", "以2.0的编码规则，重新修改了该类。")]
	[CodeHistory("2005-3-1", "张三")]
	public class KeyValueXml
	{
		/// <summary>
		/// Runs AssemblyWork.Check once, before the type is first used.
		/// </summary>
		static KeyValueXml()
		{
			AssemblyWork.Check();
		}

		private Dictionary<string, string> keyValues;//建立可以根据关键字返回数值的散列表。
		private bool isEncrypt;//是否加密。
		private string encryptKeyCode = "";//Key编码。这个随便指定，只要解密一致就行。
		
		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="isEncrypt">是否加密。</param>
		public KeyValueXml(bool isEncrypt)
		{
			// Keys ignore case, so "Port" and "PORT" share one entry and the later write wins.
			keyValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); //建立可以根据关键字返回数值的散列表。
			this.isEncrypt = isEncrypt;
		}

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="encryptKeyCode">加密码。</param>
		public KeyValueXml(string encryptKeyCode)
			: this()
		{
			SetEncryptKeyCode(encryptKeyCode);
		}
		/// <summary>
		/// 默认的构造函数。
		/// </summary>
		public KeyValueXml()
			: this(false)
		{ }

		/// <summary>
		/// 设置加密码。
		/// </summary>
		/// <param name="encryptKeyCode">加密码。</param>
		public void SetEncryptKeyCode(string encryptKeyCode)
		{
			// A non-empty code switches encryption on and an empty one switches it off, overriding
			// the flag passed to the bool constructor.
			this.encryptKeyCode = encryptKeyCode;
			if (this.encryptKeyCode != "")
			{
				isEncrypt = true;
			}
			else
			{
				isEncrypt = false;
			}
		}

		/// <summary>
		/// 从一个以XML形式存储的文件中装入。
		/// 先判断KeyValue文件是否存在（不存在则返回1），再从该文件读取KeyValue值（读取失败返回2）。
		/// </summary>
		/// <param name="keyValueXmlFile"></param>
		public int LoadFromXmlFile(string keyValueXmlFile)
		{
			//判断文件是否存在。
			if (!File.Exists(keyValueXmlFile))
			{
				return 1; //文件不存在返回1。
			}

			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver the parser does not fetch external DTDs or entities.
			xmlDoc.XmlResolver = null;
			try
			{
				FileStream fs = new FileStream(keyValueXmlFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				BinaryReader binReader = new BinaryReader(fs, Encoding.Default);
				//初始化数据数组。
				byte[] keyValueBytes;
				keyValueBytes = binReader.ReadBytes((int)fs.Length);
				binReader.Close();
				fs.Close();
				//验证关键字即解密过程。
				if (isEncrypt)
				{
					// Bytes are decrypted before being decoded as text, reversing the order used
					// when saving.
					keyValueBytes = DataConvert.ToNormalData(keyValueBytes, encryptKeyCode);
				}
				string xmlText = Encoding.Default.GetString(keyValueBytes);
				xmlDoc.LoadXml(xmlText);
			}
			catch
			{
				// Any read, decrypt or parse failure returns 2 before the dictionary is touched.
				return 2;
			}

			XmlNode root = xmlDoc.SelectSingleNode("root");
			foreach (XmlNode keyNode in root.ChildNodes)
			{
				if (keyNode.NodeType != XmlNodeType.Comment)
				{
					// Comment nodes, like the one written on save, are skipped; loaded keys
					// overwrite existing ones and other keys stay, so a load merges rather than
					// replaces.
					keyValues[keyNode.Attributes["name"].Value] = keyNode.InnerText.Trim();
				}
			}

			return 0; //文件读取成功。
		}

		/// <summary>
		/// 以XML格式保存到指定文件。
		/// </summary>
		/// <param name="keyValueXmlFile">XML格式文件。</param>
		public void SaveToXmlFile(string keyValueXmlFile)
		{
			MemoryStream ms = new MemoryStream();
			XmlTextWriter xmlDoc = new XmlTextWriter(ms, Encoding.Default);
			xmlDoc.Formatting = Formatting.Indented;
			xmlDoc.WriteStartDocument();

			xmlDoc.WriteStartElement("root");
			xmlDoc.WriteComment("System Parameters");
			//写建立关键字的Value。
			string[] ks = new string[keyValues.Keys.Count];
			keyValues.Keys.CopyTo(ks, 0);
			for (int i = 0; i < ks.Length; i++)
			{
				xmlDoc.WriteStartElement("key");
				xmlDoc.WriteAttributeString("name", ks[i]);
				xmlDoc.WriteString(keyValues[ks[i]]);
				xmlDoc.WriteEndElement();
			}
			xmlDoc.WriteEndElement();

			xmlDoc.WriteComment("AlmeNix");
			xmlDoc.WriteEndDocument();
			// Closing the writer flushes the XML into the memory stream, which must happen before
			// ToArray reads it.
			xmlDoc.Close();//将流写入内存。

			byte[] xmlBytes = ms.ToArray();//将流转换为数组。
			ms.Close();

			if (isEncrypt)
			{
				xmlBytes = DataConvert.ToEncryptData(xmlBytes, encryptKeyCode);
			}

			if (File.Exists(keyValueXmlFile))
			{
				DirectoryFile.HardDeleteFile(keyValueXmlFile);//硬删除
			}
			FileStream fileStrm = new FileStream(keyValueXmlFile, FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter binStrm = new BinaryWriter(fileStrm, Encoding.Default);
			binStrm.Write(xmlBytes);//写入文件。
			binStrm.Close();
			fileStrm.Close();
		}

		/// <summary>
		/// 获得关键字和符合其关键字的Value。
		/// </summary>
		public string this[string key]
		{
			get
			{
				string v;
				if (keyValues.TryGetValue(key, out v))
				{
					return v;
				}
				else
				{
					// A missing key reads as an empty string, not an exception; ContainsKey tells
					// it apart from a stored empty value.
					return "";
				}
			}
			set
			{
				if(!keyValues.ContainsKey(key))
				{
					keyValues.Add(key, value.Trim());
				}
				else
				{
					keyValues[key] = value.Trim();
				}
			}
		}

		/// <summary>
		/// 判断是否存在key关键字
		/// </summary>
		/// <param name="key">关键字</param>
		/// <returns>存在返回 ture, 不存在返回 false</returns>
		public bool ContainsKey(string key)
		{
			return keyValues.ContainsKey(key);
		}
	}
}
