/*
 * Holds a licence of a SoftDogId and password plus three parallel lists of system codes, expiry
 * day counts and maximum unit counts, and converts it to a comma-separated byte form and an
 * encrypted hex string. GetEncryptString encrypts GetBytes and hex-encodes the result;
 * SetEncryptString reverses both steps and passes the bytes to SetLicence, which rebuilds the
 * lists. Lookups by code go through GetSystemIndex.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LORDELIX.Reflection;

namespace LORDELIX.Licence
{
	/// <summary>
	/// 软件运行许可。
	/// </summary>
	[CodeHistory("2010-3-31", "张三")]
	public class RunLicence
	{
		/// <summary>
		/// 演示版的软件锁定。
		/// </summary>
		public const string TestVersionSoftDogId = "TestVersion-JalreTo";
		/// <summary>
		/// Entry i of each list describes the same system, so every add, load or clear touches all
		/// three together.
		/// </summary>
		private List<string> systemCodes = new List<string>();
		private List<int> systemUsefulLifes = new List<int>();
		private List<int> systemCorpMaxNums = new List<int>();
		/// <summary>
		/// 初始日期。
		/// </summary>
		private readonly DateTime BaseDateTime = new DateTime(2000, 01, 01, 0, 0, 0);
		private string softDogId = "";
		private string softDogPass = "";

		/// <summary>
		/// 默认的构造函数。
		/// </summary>
		public RunLicence()
		{

		}

		/// <summary>
		/// 设置软件锁信息。
		/// </summary>
		/// <param name="softDogId">软件锁号。</param>
		/// <param name="softDogPass">软件锁密码。</param>
		public void SetSoftDogInfo(string softDogId, string softDogPass)
		{
			this.softDogId = softDogId;
			this.softDogPass = softDogPass;
		}

		/// <summary>
		/// 添加系统许可。
		/// </summary>
		/// <param name="systemCode">系统编码。</param>
		/// <param name="usefulLifeDate">有效日期。</param>
		/// <param name="corpMaxNum">最大使用单位数。若0则不限。</param>
		public void AddSystemLicence(string systemCode, DateTime usefulLifeDate, int corpMaxNum)
		{
			systemCodes.Add(systemCode);
			if (OSMethod.IsEmptyDateTime(usefulLifeDate))
			{
				systemUsefulLifes.Add(0);
			}
			else
			{
				TimeSpan ts = usefulLifeDate - BaseDateTime;
				// Dates are kept as whole days after BaseDateTime; the cast drops the time of day,
				// so BaseDateTime plus 10 days and 18 hours is stored as 10 and read back as that
				// day's midnight.
				systemUsefulLifes.Add((int)ts.TotalDays);
			}
			systemCorpMaxNums.Add(corpMaxNum);
		}

		/// <summary>
		/// 判断是否是有效的软件锁号。
		/// </summary>
		/// <param name="softDogId"></param>
		/// <returns></returns>
		public bool IsValidSoftDogId(string softDogId)
		{
			return this.softDogId == softDogId;
		}

		/// <summary>
		/// 获取软件锁号。
		/// </summary>
		public string SoftDogId
		{
			get
			{
				return softDogId;
			}
		}

		/// <summary>
		/// 获取软件锁密码。
		/// </summary>
		public string SoftDogPass
		{
			get
			{
				return softDogPass;
			}
		}

		/// <summary>
		/// 清除许可。
		/// </summary>
		public void ClearSystemLicence()
		{
			systemCodes.Clear();
			systemUsefulLifes.Clear();
			systemCorpMaxNums.Clear();
		}

		/// <summary>
		/// 判断许可中是否含有相应的系统编码。
		/// </summary>
		/// <param name="systemCode">系统编码。</param>
		/// <returns></returns>
		public bool IsExistent(string systemCode)
		{
			return systemCodes.Contains(systemCode);
		}

		/// <summary>
		/// 获得有效的系统编码。
		/// </summary>
		/// <returns></returns>
		public string[] GetLicenceSystemIds()
		{
			return systemCodes.ToArray();
		}

		/// <summary>
		/// 指定系统是否有效。
		/// </summary>
		/// <param name="systemCode">系统编码。</param>
		public bool IsUsefulLife(string systemCode)
		{
			if (!IsExistent(systemCode))
			{
				return false;
			}
			DateTime dt = GetUsefulLife(systemCode);
			// An empty date means no limit; otherwise the system stays valid only while its date
			// is later than the current local time.
			if (OSMethod.IsEmptyDateTime(dt))
			{
				return true;
			}
			if (dt > DateTime.Now)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 返回制定系统编码的位置。
		/// </summary>
		/// <param name="systemCode"></param>
		/// <returns></returns>
		private int GetSystemIndex(string systemCode)
		{
			for (int i = 0; i < systemCodes.Count; i++)
			{
				// When a code was added more than once, the first entry is returned; the
				// comparison is case-sensitive.
				if (String.Compare(systemCodes[i], systemCode) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 获得系统的使用期限。
		/// </summary>
		/// <param name="systemCode"></param>
		/// <returns></returns>
		public DateTime GetUsefulLife(string systemCode)
		{
			int index = GetSystemIndex(systemCode);
			if (index >= 0)
			{
				// Only positive counts become a date again; 0, the stored form of an empty date,
				// and any negative count come back as EmptyDateTime.
				if (systemUsefulLifes[index] > 0)
				{
					return BaseDateTime.AddDays(systemUsefulLifes[index]);
				}
				else
				{
					return OSMethod.EmptyDateTime;
				}
			}
			else
			{
				throw new SoftException("没有相应的许可信息！");
			}
		}

		/// <summary>
		/// 获得使用单位的最大个数。
		/// </summary>
		/// <param name="systemCode"></param>
		/// <returns></returns>
		public int GetCorpMaxNum(string systemCode)
		{
			int index = GetSystemIndex(systemCode);
			if (index >= 0)
			{
				// Zero and negative counts both come back as 0, which AddSystemLicence documents
				// as no limit.
				if (systemCorpMaxNums[index] > 0)
				{
					return systemCorpMaxNums[index];
				}
				else
				{
					return 0;
				}
			}
			else
			{
				throw new SoftException("没有相应的许可信息！");
			}
		}

		/// <summary>
		/// 检验指定的系统是否都有效。
		/// </summary>
		/// <param name="systemIds">系统编码集合。</param>
		/// <returns></returns>
		public bool Validate(string[] systemIds)
		{
			// An empty list fails rather than passing vacuously.
			if (systemIds.Length <= 0)
			{
				return false;
			}

			foreach (string systemId in systemIds)
			{
				if (!IsExistent(systemId))
				{
					return false;
				}
				if (!IsUsefulLife(systemId))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 获得许可信息字节数组。
		/// </summary>
		/// <returns></returns>
		public byte[] GetBytes()
		{
			// Fields are joined by commas and SetLicence splits on every comma, so a value
			// containing a comma would shift the fields read back.
			StringBuilder str = new StringBuilder();
			str.Append(softDogId);
			str.Append(",");
			str.Append(softDogPass);
			//"SoftDogId","SoftDogPass","systemCode","usefulLife","corpMaxNum",......
			for (int i = 0; i < systemCodes.Count; i++)
			{
				str.Append(",");
				str.Append(systemCodes[i]);
				str.Append(",");
				str.Append(systemUsefulLifes[i].ToString());
				str.Append(",");
				str.Append(systemCorpMaxNums[i].ToString());
			}
			return Encoding.Default.GetBytes(str.ToString());
		}

		/// <summary>
		/// 获得许可的解释性的字符串。
		/// </summary>
		/// <returns></returns>
		public string GetLicenceExplanation()
		{
			StringBuilder str = new StringBuilder();
			str.Append("Example Software Ltd.");
			str.AppendLine();
			// Any id other than TestVersionSoftDogId is labelled as a formal licence, the rest as
			// a trial.
			if (SoftDogId != RunLicence.TestVersionSoftDogId)
			{
				str.Append("<正式许可>");
			}
			else
			{
				str.Append("<试用许可>");
			}
			str.AppendLine();
			for (int i = 0; i < systemCodes.Count; i++)
			{
				str.Append(systemCodes[i]);
				str.Append(GetUsefulLife(systemCodes[i]).ToString("yyyyMMdd"));
				str.Append(systemCorpMaxNums[i].ToString());
				str.AppendLine();
			}
			return str.ToString();
		}

		/// <summary>
		/// 设置许可。
		/// </summary>
		/// <param name="bytes">许可的字节数组。</param>
		public void SetLicence(byte[] bytes)
		{
			string s = Encoding.Default.GetString(bytes);
			string[] b = s.Split(new char[] { ',' });
			// The split must give two header fields and then whole triples: "A,P,S1,3650,5" gives
			// 5 parts and (5-2)%3 is 0, while "A,P" alone is rejected.
			if (b.GetLength(0) <= 2 || (b.GetLength(0) - 2) % 3 != 0)
			{
				ClearSystemLicence();
				throw new SoftException("非法的许可信息！");
			}

			// Existing systems are cleared first, so a load replaces them rather than merging.
			ClearSystemLicence();
			try
			{
				softDogId = b[0].Trim();
				softDogPass = b[1].Trim();

				for (int i = 2; i < b.GetLength(0); i++)
				{
					systemCodes.Add(b[i].Trim());
					// The index also advances inside the body, so each pass consumes a code, a day
					// count and a maximum count.
					i++;
					systemUsefulLifes.Add(int.Parse(b[i]));
					i++;
					systemCorpMaxNums.Add(int.Parse(b[i]));
				}
			}
			catch
			{
				// Clearing on a parse failure keeps the three lists from being left partly filled.
				ClearSystemLicence();
				throw new SoftException("非法的许可信息！");
			}
		}

		/// <summary>
		/// 获得对象的加密字符串。
		/// </summary>
		/// <returns></returns>
		public string GetEncryptString()
		{
			// A fixed key string is used here and by SetEncryptString, so the two must stay the
			// same.
			byte[] enBytes = DataConvert.ToEncryptData(GetBytes(), "LICENCE_KEY_PLACEHOLDER");
			StringBuilder str = new StringBuilder();
			string s;
			for (int i = 0; i < enBytes.GetLength(0); i++)
			{
				// Convert.ToString gives one hex digit below 16, so 0x0A becomes "a" and is padded
				// to "0a", keeping two digits per byte.
				s = Convert.ToString(enBytes[i], 16);
				if (s.Length == 1)
				{
					s = "0" + s;
				}
				str.Append(s);
			}
			return str.ToString();
		}

		/// <summary>
		/// 设置对象的加密字符串。
		/// </summary>
		/// <param name="encryptString"></param>
		public void SetEncryptString(string encryptString)
		{
			try
			{
				List<byte> enBytes = new List<byte>();
				string s;
				for (int i = 0; i < encryptString.Length; i++)
				{
					// Two characters are read per pass, the extra i++ skipping the second; an odd
					// length makes Substring throw, which like any decrypt or parse error surfaces
					// as SoftException.
					s = encryptString.Substring(i, 2);
					i++;
					enBytes.Add(Convert.ToByte(s, 16));
				}
				byte[] bs = enBytes.ToArray();
				bs = DataConvert.ToNormalData(bs, "LICENCE_KEY_PLACEHOLDER");
				SetLicence(bs);
			}
			catch
			{
				throw new SoftException("非法的许可信息！");
			}
		}

		/// <summary>
		/// 将对象转换为字符串。
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return GetLicenceExplanation();
		}
	}
}
