/*
 * Writes one key's value into a section of an INI file through the Windows
 * WritePrivateProfileString call in kernel32, ignoring its return value.
 */
using System.Runtime.InteropServices;
namespace ZenneRo
{
	public static class IniWriter
	{
		[DllImport("kernel32")]
		private static extern int WritePrivateProfileString(string iniSection, string iniKey, string iniValue, string iniFilePath);

		public static void WriteValue(string iniSection, string iniKey, string iniValue, string iniFilePath)
		{
			WritePrivateProfileString(iniSection, iniKey, iniValue, iniFilePath);
		}
	}
}
