using System.Runtime.InteropServices;
using System.Text;

namespace FENTEREX.Common
{
	//*Class comIniCtrl
	//*クラス説明	：Iniファイルの操作ファンクション
	//*Note			：Like Iniイメージ
	//*Create Date	：2003/11/03
	//*Update Date	：2003/12/18 OK
	public static class comIniCtrl
	{
		//*GetPrivateProfileString
		//*Create Date	：2003/11/03
		//*Update Date	：2003/11/03 OK
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
		static extern uint GetPrivateProfileString(string lpApplicationName, string lpKeyName, string lpDefault,
												   StringBuilder lpReturnedString, uint nSize, string lpFileName);

		/// <summary>
		/// The ANSI entry point fills a byte buffer, which lets GetIniEntries read the
		/// null-separated key list that a StringBuilder would cut at the first null.
		/// </summary>
		[DllImport("kernel32.DLL", EntryPoint = "GetPrivateProfileStringA")]
		static extern uint GetPrivateProfileStringByByteArray(string lpAppName, string lpKeyName, string lpDefault,
															  byte[] lpReturnedString, uint nSize, string lpFileName);

		//*WritePrivateProfileString
		//*Create Date	：2003/11/03
		//*Update Date	：2003/11/03 OK
		[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
		static extern uint WritePrivateProfileString(string lpApplicationName, string lpEntryName,
													 string lpEntryString, string lpFileName);

		//*Const BUFF_LEN = 1024
		//*Create Date	：2003/11/03
		//*Update Date	：2003/11/03 OK
		const int BUFF_LEN = 1024;

		//*Function GetIniString(def あり)
		//*機能			：iniファイルからStringの読込(仮引数pDefaultのあり)
		//*Create Date	：2003/11/03
		//*Update Date	：2019/09/25
		public static string GetIniString(string pFileName, string pSection, string pEntry, string pDefault)
		{
			// Values longer than 1023 characters are cut off. A missing key or file yields
			// pDefault.
			StringBuilder sReturnedString = new StringBuilder(BUFF_LEN);
			GetPrivateProfileString(pSection, pEntry, pDefault, sReturnedString, System.Convert.ToUInt32(sReturnedString.Capacity), pFileName);
			return sReturnedString.ToString();
		}

		//*Function GetIniString(def なし)
		//*機能			：iniファイルからStringの読込(仮引数pDefaultのなし)
		//*Create Date	：2003/11/03
		//*Update Date	：2019/09/25
		public static string GetIniString(string pFileName, string pSection, string pEntry)
		{
			StringBuilder sReturnedString = new StringBuilder(BUFF_LEN);
			// With a null default, a missing key or file yields an empty string.
			GetPrivateProfileString(pSection, pEntry, null, sReturnedString, System.Convert.ToUInt32(sReturnedString.Capacity), pFileName);
			return sReturnedString.ToString();
		}

		//*Function GetIniEntries
		//*機能			：Iniファイルからセクションのエントリー取得
		//*Create Date	：2004/01/04
		//*Update Date	：2004/01/09
		public static string[] GetIniEntries(string pFileName, string pSection)
		{
			byte[] allEntries = new byte[65536];

			// A null key asks for every key name in the section, each ending in a null, with an
			// extra null at the end. The returned count leaves out that final null, and lists
			// beyond the 65536-byte buffer are cut short.
			uint wReturn = GetPrivateProfileStringByByteArray(pSection, null, null, allEntries, (uint)allEntries.Length, pFileName);

			if (wReturn == 0)
			{
				return null;
			}
			else
			{
				// Dropping one more byte removes the last key's null before splitting. For
				// example, "A\0B\0\0" returns 4, decodes to "A\0B" and splits into A and B. A
				// missing or empty section returns null.
				string s = System.Text.Encoding.Default.GetString(allEntries, 0, (int)wReturn - 1);
				string[] rtn = s.Split(System.Convert.ToChar("\0"));
				return rtn;
			}
		}

		//*Function SetIniString
		//*機能			：iniファイルへstringの書き込み
		//*Create Date	：2003/11/03
		//*Update Date	：2004/01/09
		public static bool SetIniString(string pFileName, string pSection, string pEntry, string pString)
		{
			// A nonzero return from WritePrivateProfileString means the write succeeded.
			uint wReturn = WritePrivateProfileString(pSection, pEntry, pString, pFileName);
			if (wReturn > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
