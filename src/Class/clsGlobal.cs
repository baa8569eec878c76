/*
 * Holds the program's shared settings and helpers: message texts, working folders, database
 * settings read from an INI file, a connection-string builder, SQL value quoting, image-type
 * detection by leading bytes, and the card CSV header. Everything is static, so the class
 * initialises when it is first used. Field initializers run in the order they are written, so the
 * INI path must be set before the database fields that read it. GetSessionString depends on those
 * fields and on the "string" template entry. Detect chains DetectKind and ToExtMime to turn raw
 * bytes into a type, extension and MIME type.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows;

namespace MeishiOPDBExport
{
	#region Message
	/// <summary>
	/// Texts that the rest of the program shows or logs. The fields are static and writable rather
	/// than const, so any code can replace a text at run time.
	/// </summary>
	public static class clsMessage
	{
		public static String N00000 = "メッセージ";
		public static String N00001 = "キャンセル";

		public static String N00100 = "[エクスポート]=";
		public static String N00200 = "[インポート]=";

		public static String N10001 = "ユーザー一覧取得";

		public static String N20000 = "エクスポート処理開始";
		public static String N20100 = "テキストファイル出力";
		public static String N20200 = "画像ファイル出力";
		public static String N20900 = "エクスポート処理完了";
		public static String N20901 = "エクスポート処理をキャンセルしました";
		public static String N30000 = "インポート処理開始";
		public static String N30100 = "CSVファイルを読み込んで";

		public static String E00000 = "エラーメッセージ";
		public static String E00001 = "フォルダーが選択されていません";
		public static String E00002 = "データベースを開けませんでした。接続先が正しいか、DBインスタンス名が合っているか確認してください";
		public static String E00003 = "名刺をエクスポートしたいユーザーにチェックを入れてください";
		public static String E00004 = "処理対象件数の確認で失敗しました。データベースにアクセス可能か確認してください";
		public static String E00005 = "処理対象件数の確認で失敗しました。データベースにアクセス可能か確認してください";
		public static String E00006 = "接続先サーバーが記入されていません";


		public static String E10001 = "ユーザー取得処理で失敗しました";

		public static String E20001 = "エクスポート処理で失敗しました。フォルダアクセス権限等が問題無いか確認してください";
		public static String E20004 = "出力先フォルダの作成に失敗しました。パス長が260文字を超えていないか、フォルダアクセス権限等が問題無いか確認してください";

		public static String E90001 = "処理に失敗しました";
		public static String E90002 = "名刺件数の取得に失敗しました";
		public static String E90003 = "画像ファイル件数の取得に失敗しました";
	}
	#endregion

	internal class common
	{
		#region メイン
		/// <summary>
		/// All three folders take the process's current directory when the class initialises, not
		/// the executable's folder. Launching from another working directory moves where the INI
		/// file is looked for.
		/// </summary>
		public static String RootFolder = System.Environment.CurrentDirectory;
		public static String IniFolder = System.Environment.CurrentDirectory;
		public static String LogFolder = System.Environment.CurrentDirectory;
		/// <summary>
		/// This must stay above the DB_* fields. Static initializers run top to bottom, and moving
		/// it below them would pass null as the INI path.
		/// </summary>
		public static String SystemIniFile = Path.Combine(IniFolder, "名刺データ一括エクスポートツール.ini");
		public static int logsize = 10;

		//インポート用
		public static string EMPTY_KIGYOU_ID = "（企業ID未設定）";
		public static string EMPTY_SOSIKI_ID = "削除済みユーザー";
		public static string EMPTY_USER_NAME = "（削除済み）";

		#region DBコネクションストリング

		//DBデフォルト設定
		public static String DB_NAME = FENTEREX.Common.comIniCtrl.GetIniString(SystemIniFile, "DataBase", "DB_NAME", "MEISHI");
		/// <summary>
		/// Each value comes from the DataBase section of the INI file. The given fallback is used
		/// when the key or the file is missing.
		/// </summary>
		public static String DB_USER_ID = FENTEREX.Common.comIniCtrl.GetIniString(SystemIniFile, "DataBase", "DB_USER_ID", "Webmeishi");
		public static String DB_PASSWORD = FENTEREX.Common.comIniCtrl.GetIniString(SystemIniFile, "DataBase", "DB_PASSWORD", "<DB_PASSWORD>");

		public static String DB_SERVER_DEFAULT = "localhost\\Webmeishi";
		/// <summary>
		/// This uses DB_SERVER_DEFAULT from the line above, so the same declaration-order rule as
		/// SystemIniFile applies.
		/// </summary>
		public static String DB_SERVER = FENTEREX.Common.comIniCtrl.GetIniString(SystemIniFile, "DataBase", "SERVER", DB_SERVER_DEFAULT);
		/// <summary>
		/// This calls the overload without a default, so a missing "string" key yields an empty
		/// template. GetSessionString would then return an empty connection string even when a
		/// server is set.
		/// </summary>
		public static String Base_SessionString = FENTEREX.Common.comIniCtrl.GetIniString(SystemIniFile, "DataBase", "string");
		#endregion

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
		/// O'Neil becomes O''Neil. When pNull_Flg is true, an empty result becomes null. A null
		/// input throws inside Replace, and the catch turns that into null.
		/// </summary>
		public static string SQL_Field(String pField_data, Boolean pNull_Flg)
		{
			try
			{
				//エスケープ
				String W_Field_data = pField_data.Replace("'", "''");
				if (pNull_Flg == true)
				{
					if (W_Field_data == "")
					{
						return null;
					}
				}
				return W_Field_data;
			}
			catch
			{
				return null;
			}
		}

		#region ファイル形式検出用

		/// <summary>
		/// Unknown is the result whenever no signature matches, and ToExtMime maps it to .bin.
		/// </summary>
		public enum ImageKind
		{
			Png,
			Jpeg,
			Gif,
			Bmp,
			Tiff,
			Webp,
			Heif,
			Ico,
			Jpeg2000,
			Svg,
			Unknown
		}

		public sealed class ImageDetectResult
		{
			public ImageKind Kind { get; set; }
			public string Extension { get; set; }
			public string MimeType { get; set; }
		}

		/// <summary>
		/// Gathers both lookups into one result object, so callers can name and label a file from
		/// its bytes alone.
		/// </summary>
		public static ImageDetectResult Detect(byte[] data)
		{
			var kind = DetectKind(data);
			var extMime = ToExtMime(kind);
			return new ImageDetectResult { Kind = kind, Extension = extMime.Item1, MimeType = extMime.Item2 };
		}

		/// <summary>
		/// Signatures are tested in sequence and the first match wins. Anything shorter than 4
		/// bytes is Unknown, which keeps the unguarded reads of data[0] to data[3] below within
		/// range.
		/// </summary>
		public static ImageKind DetectKind(byte[] data)
		{
			// 最低限のサイズチェック
			if (data == null || data.Length < 4)
				return ImageKind.Unknown;

			// PNG: 89 50 4E 47 0D 0A 1A 0A
			byte[] png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (StartsWith(data, png)) return ImageKind.Png;

			// JPEG: FF D8 FF
			if (data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF) return ImageKind.Jpeg;

			// GIF: "GIF87a" or "GIF89a"
			if (data.Length >= 6 && data[0] == (byte)'G' && data[1] == (byte)'I' && data[2] == (byte)'F' && data[3] == (byte)'8' &&
				(data[4] == (byte)'7' || data[4] == (byte)'9') && data[5] == (byte)'a') return ImageKind.Gif;

			// BMP: "BM"
			if (data[0] == (byte)'B' && data[1] == (byte)'M') return ImageKind.Bmp;

			// TIFF: "II*\0" or "MM\0*"
			if ((data[0] == 0x49 && data[1] == 0x49 && data[2] == 0x2A && data[3] == 0x00) ||
				(data[0] == 0x4D && data[1] == 0x4D && data[2] == 0x00 && data[3] == 0x2A)) return ImageKind.Tiff;

			// WEBP: "RIFF" + size(4) + "WEBP"
			if (data.Length >= 12 &&
				data[0] == (byte)'R' && data[1] == (byte)'I' && data[2] == (byte)'F' && data[3] == (byte)'F' &&
				data[8] == (byte)'W' && data[9] == (byte)'E' && data[10] == (byte)'B' && data[11] == (byte)'P') return ImageKind.Webp;

			// HEIF/AVIF (ISO BMFF): "ftyp" + major brand (hei?/mif1/msf1...)
			// data[4..7] が 'ftyp', data[8..11] がメジャーブランド
			if (data.Length >= 12 && data[4] == (byte)'f' && data[5] == (byte)'t' && data[6] == (byte)'y' && data[7] == (byte)'p')
			{
				// SafeAscii turns non-printable bytes into '?'. A binary brand therefore fails the
				// comparisons instead of matching by accident.
				string brand = SafeAscii(data, 8, 4);
				// ざっくり判定
				if (brand.StartsWith("hei") || brand == "mif1" || brand == "msf1") return ImageKind.Heif;
			}

			// JPEG2000: "\x00\x00\x00\x0C jP  " (JP2) / ストリーム単体は FF4F FF51 が先頭のことも
			byte[] jp2head = new byte[] { 0x00, 0x00, 0x00, 0x0C, (byte)'j', (byte)'P', 0x20, 0x20 };
			if (StartsWith(data, jp2head)) return ImageKind.Jpeg2000;
			// This catches a bare codestream with no JP2 container, which the 8-byte header check
			// above would miss.
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0x4F && data[2] == 0xFF && data[3] == 0x51)
				return ImageKind.Jpeg2000;

			// ICO: 00 00 01 00
			if (data.Length >= 4 && data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x01 && data[3] == 0x00)
				return ImageKind.Ico;

			// SVG: テキストベース（"<svg" があるか）
			try
			{
				// Only the first 256 bytes, or fewer, are decoded. An "<svg" tag that starts
				// further in is not found and the data falls through to Unknown.
				int n = Math.Min(256, data.Length);
				string head = System.Text.Encoding.UTF8.GetString(data, 0, n);
				if (head.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0) return ImageKind.Svg;
			}
			catch { }

			// Reached when every signature check fails, or when decoding the SVG head throws.
			return ImageKind.Unknown;
		}

		/// <summary>
		/// Returns the extension with its leading dot in Item1 and the MIME type in Item2. The
		/// default branch covers Unknown and any value added to ImageKind later.
		/// </summary>
		public static Tuple<string, string> ToExtMime(ImageKind kind)
		{
			switch (kind)
			{
				case ImageKind.Png: return Tuple.Create(".png", "image/png");
				case ImageKind.Jpeg: return Tuple.Create(".jpg", "image/jpeg");
				case ImageKind.Gif: return Tuple.Create(".gif", "image/gif");
				case ImageKind.Bmp: return Tuple.Create(".bmp", "image/bmp");
				case ImageKind.Tiff: return Tuple.Create(".tif", "image/tiff");
				case ImageKind.Webp: return Tuple.Create(".webp", "image/webp");
				case ImageKind.Heif: return Tuple.Create(".heic", "image/heic");
				case ImageKind.Ico: return Tuple.Create(".ico", "image/x-icon");
				case ImageKind.Jpeg2000: return Tuple.Create(".jp2", "image/jp2");
				case ImageKind.Svg: return Tuple.Create(".svg", "image/svg+xml");
				default: return Tuple.Create(".bin", "application/octet-stream");
			}
		}

		/// <summary>
		/// This is a prefix comparison. A 5-byte array tested against the 8-byte PNG signature
		/// returns false before any byte is compared.
		/// </summary>
		private static bool StartsWith(byte[] data, byte[] sig)
		{
			if (data == null || sig == null) return false;
			if (data.Length < sig.Length) return false;
			for (int i = 0; i < sig.Length; i++)
				if (data[i] != sig[i]) return false;
			return true;
		}

		/// <summary>
		/// Returns an empty string when the requested range does not fit inside data. Bytes outside
		/// 0x20 to 0x7E become '?', so 'm','i','f','1' gives "mif1".
		/// </summary>
		private static string SafeAscii(byte[] data, int index, int count)
		{
			if (data == null || index < 0 || count <= 0 || index + count > data.Length) return string.Empty;
			var sb = new System.Text.StringBuilder(count);
			for (int i = 0; i < count; i++)
			{
				byte b = data[index + i];
				if (b >= 0x20 && b <= 0x7E) sb.Append((char)b);
				else sb.Append('?');
			}
			return sb.ToString();
		}
		#endregion

		#region DB情報取得フォルダ名取得
		/// <summary>
		/// Fills the INI template by plain text replacement of [&amp;DBSERVER], [&amp;USER_ID],
		/// [&amp;PASSWORD] and [&amp;DATABASE]. For example, with the template
		/// "Server=[&amp;DBSERVER];Database=[&amp;DATABASE]" and the defaults, it gives
		/// "Server=localhost\Webmeishi;Database=MEISHI". An empty DB_SERVER, or an exception such
		/// as a null template, returns "".
		/// </summary>
		public static String GetSessionString()
		{
			String W_MSSQL_CONNECT_SESSION = "";
			try
			{
				if (DB_SERVER == "")
				{
					W_MSSQL_CONNECT_SESSION = "";
				}
				else
				{
					W_MSSQL_CONNECT_SESSION = Base_SessionString;
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&DBSERVER]", DB_SERVER);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&USER_ID]", DB_USER_ID);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&PASSWORD]", DB_PASSWORD);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&DATABASE]", DB_NAME);
				}
			}
			catch
			{
				W_MSSQL_CONNECT_SESSION = "";
			}
			return W_MSSQL_CONNECT_SESSION;
		}

		/// <summary>
		/// Same as the parameterless overload, but the server comes from the caller instead of the
		/// INI file. Only an exactly empty string short-circuits to "".
		/// </summary>
		public static String GetSessionString(String pDBServer)
		{
			String W_MSSQL_CONNECT_SESSION = "";
			try
			{
				if (pDBServer == "")
				{
					W_MSSQL_CONNECT_SESSION = "";
				}
				else
				{
					W_MSSQL_CONNECT_SESSION = Base_SessionString;
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&DBSERVER]", pDBServer);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&USER_ID]", DB_USER_ID);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&PASSWORD]", DB_PASSWORD);
					W_MSSQL_CONNECT_SESSION = W_MSSQL_CONNECT_SESSION.Replace("[&DATABASE]", DB_NAME);
				}
			}
			catch
			{
				W_MSSQL_CONNECT_SESSION = "";
			}
			return W_MSSQL_CONNECT_SESSION;
		}

		//*Function GetSystemPath
		//*機能			：システムフォルダーの絶対パスを取得
		//*Create Date	：2020/10/08
		public static String GetSystemPath(String pSystem_Folder)
		{
			String W_Return_path = "";
			try
			{
				// Finds the last "\folder\" in the executable path, ignoring case, and cuts the
				// path just after that folder's closing backslash. With C:\App\Tools\Bin\x.exe and
				// "Tools", the match is at 6, and Substring(0, 6+5+2) gives "C:\App\Tools\".
				String W_Path = System.Windows.Forms.Application.ExecutablePath;

				// A folder name that is not a whole path segment never matches, so the method
				// returns "". Any exception also leaves the result "".
				if (W_Path.ToUpper().LastIndexOf("\\" + pSystem_Folder.ToUpper() + "\\") == -1)
				{
					return "";
				}
				else
				{
					W_Return_path = W_Path.Substring(0, W_Path.ToUpper().LastIndexOf("\\" + pSystem_Folder.ToUpper() + "\\") + pSystem_Folder.Length + 2);
				}
			}
			catch
			{
			}
			return W_Return_path;

		}
		#endregion

		#endregion

		#region エクスポート用
		//*CSV ヘッダ管理
		private System.Collections.Generic.Dictionary<String, String> CSV_HEADER_LIST = new System.Collections.Generic.Dictionary<String, String>();
		//*CSV ヘッダリスト
		internal static string[] CSV_HEADER_CARDINFO = new string[] { "名刺ID", "企業ID", "氏名", "氏名読み", "社名", "社名読み", "部署", "役職", "グループ", "郵便番号（A）", "国名（A）", "住所１（A）", "住所２（A）", "事業所（A）", "TEL（A）", "TEL２（A）", "FAX（A）", "携帯（A）", "内線（A）", "Email（A）", "URL（A）", "郵便番号（B）", "国名（B）", "住所１（B）", "住所２（B）", "事業所（B）", "TEL（B）", "TEL２（B）", "FAX（B）", "携帯（B）", "内線（B）", "Email（B）", "URL（B）", "面会日", "場所", "要件", "特記", "メモ", "登録者", "敬称", "名刺登録日時", "重要度フラグ", "SkypeID", "年賀マーク", "暑中マーク", "中元マーク", "歳暮マーク", "他１マーク", "他２マーク", "他３マーク", "他４マーク", "画像（表）ファイル名", "画像（裏）ファイル名", "非公開フラグ", "確認フラグ", "初期登録日時", "初期登録者_氏名", "初期登録者_組織", "ユーザー定義項目１", "ユーザー定義項目２", "ユーザー定義項目３", "ユーザー定義項目４", "ユーザー定義項目５", "ユーザー定義項目６", "ユーザー定義項目７", "ユーザー定義項目８", "ユーザー定義項目９", "ユーザー定義項目１０", "コメント", "サーバー登録日時", "ユーザーID（登録者）", "裏面・氏名", "裏面・氏名読み", "裏面・社名", "裏面・社名読み", "裏面・所属", "裏面・役職", "裏面・郵便番号（A）", "裏面・国名（A）", "裏面・住所1（A）", "裏面・住所2（A）", "裏面・事業所（A）", "裏面・TEL（A）", "裏面・TEL２（A）", "裏面・FAX（A）", "裏面・携帯（A）", "裏面・内線（A）", "裏面・Email（A）", "裏面・URL（A）", "裏面・郵便番号（B）", "裏面・国名（B）", "裏面・住所１（B）", "裏面・住所２（B）", "裏面・事業所（B）", "裏面・TEL（B）", "裏面・TEL２（B）", "裏面・FAX（B）", "裏面・携帯（B）", "裏面・内線（B）", "裏面・Email（B）", "裏面・URL（B）", "裏面・敬称", "裏面・SkypeID", "画像（表）回転フラグ", "画像（裏）回転フラグ", "自動登録履歴用登録日時", "訂正サービスステータス", "仮登録日時" };
		/// <summary>
		/// The same header texts, each in double quotes and joined by comma-space, so the header
		/// can be written as one line. This literal is separate from the array, so an edit to
		/// either must be repeated in the other to keep them matching.
		/// </summary>
		internal static string CSV_HEADER_CARDINFO_STR = @"""名刺ID"", ""企業ID"", ""氏名"", ""氏名読み"", ""社名"", ""社名読み"", ""部署"", ""役職"", ""グループ"", ""郵便番号（A）"", ""国名（A）"", ""住所１（A）"", ""住所２（A）"", ""事業所（A）"", ""TEL（A）"", ""TEL２（A）"", ""FAX（A）"", ""携帯（A）"", ""内線（A）"", ""Email（A）"", ""URL（A）"", ""郵便番号（B）"", ""国名（B）"", ""住所１（B）"", ""住所２（B）"", ""事業所（B）"", ""TEL（B）"", ""TEL２（B）"", ""FAX（B）"", ""携帯（B）"", ""内線（B）"", ""Email（B）"", ""URL（B）"", ""面会日"", ""場所"", ""要件"", ""特記"", ""メモ"", ""登録者"", ""敬称"", ""名刺登録日時"", ""重要度フラグ"", ""SkypeID"", ""年賀マーク"", ""暑中マーク"", ""中元マーク"", ""歳暮マーク"", ""他１マーク"", ""他２マーク"", ""他３マーク"", ""他４マーク"", ""画像（表）ファイル名"", ""画像（裏）ファイル名"", ""非公開フラグ"", ""確認フラグ"", ""初期登録日時"", ""初期登録者_氏名"", ""初期登録者_組織"", ""ユーザー定義項目１"", ""ユーザー定義項目２"", ""ユーザー定義項目３"", ""ユーザー定義項目４"", ""ユーザー定義項目５"", ""ユーザー定義項目６"", ""ユーザー定義項目７"", ""ユーザー定義項目８"", ""ユーザー定義項目９"", ""ユーザー定義項目１０"", ""コメント"", ""サーバー登録日時"", ""ユーザーID（登録者）"", ""裏面・氏名"", ""裏面・氏名読み"", ""裏面・社名"", ""裏面・社名読み"", ""裏面・所属"", ""裏面・役職"", ""裏面・郵便番号（A）"", ""裏面・国名（A）"", ""裏面・住所1（A）"", ""裏面・住所2（A）"", ""裏面・事業所（A）"", ""裏面・TEL（A）"", ""裏面・TEL２（A）"", ""裏面・FAX（A）"", ""裏面・携帯（A）"", ""裏面・内線（A）"", ""裏面・Email（A）"", ""裏面・URL（A）"", ""裏面・郵便番号（B）"", ""裏面・国名（B）"", ""裏面・住所１（B）"", ""裏面・住所２（B）"", ""裏面・事業所（B）"", ""裏面・TEL（B）"", ""裏面・TEL２（B）"", ""裏面・FAX（B）"", ""裏面・携帯（B）"", ""裏面・内線（B）"", ""裏面・Email（B）"", ""裏面・URL（B）"", ""裏面・敬称"", ""裏面・SkypeID"", ""画像（表）回転フラグ"", ""画像（裏）回転フラグ"", ""自動登録履歴用登録日時"", ""訂正サービスステータス"", ""仮登録日時""";
		#endregion


	}
}
