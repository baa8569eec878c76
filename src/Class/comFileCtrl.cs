namespace FENTEREX.Common
{
	//*Class comFileCtrl
	//*クラス説明	：ファイル操作
	//*Note			：Like Iniイメージ
	//*Create Date	：2004/01/08
	//*Update Date	：2004/01/16 OK
	public static class comFileCtrl
	{
		//*Function FileWrite
		//*機能			：ファイルへの書込み
		//*Create Date	：2004/01/08
		//*Update Date	：2004/01/16
		public static bool FileWrite(string pFileName, string pLogString, int pSizeMB)
		{
			// Rotates the file when pSizeMB is not 0 and the file is over pSizeMB × 1,024,000
			// bytes (10 gives 10,240,000). app.log becomes app-BK.log, replacing any earlier
			// backup. The name drops its last four characters, so this fits three-letter
			// extensions.
			try
			{
				// サイズが0ではない、かつファイルが存在するならサイズを確認し、指定サイズ以上ならバックアップを作成
				if (pSizeMB != 0 && System.IO.File.Exists(pFileName) && new System.IO.FileInfo(pFileName).Length > pSizeMB * 1024 * 1000)
				{
					// 既存バックアップファイルがあったら削除
					System.IO.File.Delete(pFileName.Substring(0, pFileName.Length - 4) + "-BK" + System.IO.Path.GetExtension(pFileName));
					// ファイルを移動
					System.IO.File.Move(pFileName, pFileName.Substring(0, pFileName.Length - 4) + "-BK" + System.IO.Path.GetExtension(pFileName));
				}

				// ファイルに出力
				System.IO.StreamWriter st = new System.IO.StreamWriter(pFileName, true, System.Text.Encoding.Default);
				// Appends one line using the system default encoding. Any failure returns false
				// instead of throwing.
				st.WriteLine(pLogString);
				st.Close();
				st.Dispose();

				//正常終了
				return true;
			}
			catch
			{
				try
				{
					// ガベージコレクション
					System.GC.Collect();
				}
				catch
				{
				}

				//異常終了
				return false;
			}
		}

		//*Function TimeStampUpdate
		//*機能			：ファイルのタイムスタンプ(LastWriteTime)を更新
		//*Create Date	：2022/11/06
		public static bool TimeStampUpdate(string pFileName)
		{
			try
			{
				// A missing file is created empty, so a true result always leaves the file
				// present.
				if (System.IO.File.Exists(pFileName))
				{
					// ファイルが存在する場合、最新化
					System.IO.File.SetLastWriteTime(pFileName, System.DateTime.Now);
				}
				else
				{
					// --- 新規作成して閉じる ---
					using (var fs = System.IO.File.Create(pFileName)) { /* 作成直後に Close */ }
				}

				//正常終了
				return true;
			}
			catch
			{
				try
				{
					// ガベージコレクション
					System.GC.Collect();
				}
				catch
				{
				}

				//異常終了
				return false;
			}
		}
	}
}
