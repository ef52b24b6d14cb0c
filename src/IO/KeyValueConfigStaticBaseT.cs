/*
 * Base for configuration types that name themselves as T; both static methods pass typeof(T), the
 * file name and the key on to KeyValueConfig.
 */
using LORDELIX.Reflection;

namespace LORDELIX.IO
{
	[CodeHistory("2006-11-2", "王明")]
	public class KeyValueConfigStaticBaseT<T> where T : KeyValueConfigStaticBaseT<T>
	{
		public static bool LoadFromFile(string configFileFullName, string encryptKeyCode)
		{
			return KeyValueConfig.LoadFromFile(configFileFullName, typeof(T), encryptKeyCode);
		}

		public static bool SaveToFile(string configFileFullName, string encryptKeyCode)
		{
			return KeyValueConfig.SaveToFile(configFileFullName, typeof(T), encryptKeyCode);
		}
	}
}
