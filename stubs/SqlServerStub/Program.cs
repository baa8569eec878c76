// 代替実装（スタブ）: 名刺管理データベースの SQL Server（既定のインスタンス名 Webmeishi）の代わり。
// ループバックの TCP（IPv4 / IPv6）で TDS 7.4 を話し、受け取った SQL バッチを SQLite（Microsoft.Data.Sqlite）に渡して
// 結果を列メタデータ・行・DONE・エラーのトークンで返す。UDP 1434 で SQL Server Browser のインスタンス問い合わせにも答える。
// clsSelect002 の T-SQL（DECLARE・テーブル変数・sys.columns・sp_executesql）は SQLite で動かないため、同じ処理をここで行う。
// 起動: dotnet run -c Release --project stubs/SqlServerStub -- [--port 1433] [--instance Webmeishi] [--script sample.sql]
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

static class Program
{
    static readonly object dbLock = new object();
    static SqliteConnection db;
    static string instance = "Webmeishi";
    static int port = 1433;

    static void Main(string[] args)
    {
        string script = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--instance": instance = args[i + 1]; break;
                case "--script": script = args[i + 1]; break;
                default: throw new ArgumentException("不明な引数: " + args[i]);
            }
        }

        // All data lives in one in-memory SQLite connection that is filled only from the --script
        // file, so it is lost when the process ends, whereas a real SQL Server keeps its databases
        // on disk.
        db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        if (script != null)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = File.ReadAllText(script);
                cmd.ExecuteNonQuery();
            }
        }

        var v4 = new TcpListener(IPAddress.Loopback, port);
        v4.Start();
        port = ((IPEndPoint)v4.LocalEndpoint).Port;
        var listeners = new List<TcpListener> { v4 };
        try
        {
            var v6 = new TcpListener(IPAddress.IPv6Loopback, port);
            v6.Start();
            listeners.Add(v6);
        }
        catch (SocketException) { }
        foreach (var address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
        {
            try
            {
                var udp = new UdpClient(new IPEndPoint(address, 1434));
                new Thread(() => Browser(udp)) { IsBackground = true }.Start();
            }
            catch (SocketException e)
            {
                Console.WriteLine("SQL Server Browser (UDP 1434, " + address + ") を開始できません: " + e.Message);
            }
        }
        foreach (var listener in listeners)
        {
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
        Console.WriteLine("listening port=" + port + " instance=" + instance);
        Thread.Sleep(Timeout.Infinite);
    }

    // SQL Server Browser: CLNT_UCAST_INST（0x04 + インスタンス名）と CLNT_BCAST_EX / CLNT_UCAST_EX（0x02 / 0x03）に SVR_RESP で答える
    static void Browser(UdpClient udp)
    {
        while (true)
        {
            IPEndPoint from = null;
            byte[] request = udp.Receive(ref from);
            if (request.Length == 0) continue;
            string name = Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0');
            if (request[0] == 0x04 && !string.Equals(name, instance, StringComparison.OrdinalIgnoreCase)) continue;
            if (request[0] != 0x02 && request[0] != 0x03 && request[0] != 0x04) continue;
            // The reply always gives this fixed version and the stub's own TCP port, whatever is
            // asked. A real SQL Server Browser reports the actual values of its installed
            // instances.
            byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + instance
                + ";IsClustered;No;Version;15.0.2000.5;tcp;" + port + ";;");
            var response = new byte[text.Length + 3];
            response[0] = 0x05;
            BitConverter.GetBytes((ushort)text.Length).CopyTo(response, 1);
            text.CopyTo(response, 3);
            udp.Send(response, response.Length, from);
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(stream, out type);
                    if (message == null) return;
                    var w = new Tds();
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10: Login(w); break;
                        case 0x01: Batch(w, message); break;
                        case 0x06: w.Done(0x0020, 0, 0); break; // attention の確認
                        // Any other request type, such as a remote procedure call, only gets an
                        // error here, whereas SQL Server executes it. The connection stays open
                        // for the next message.
                        default: w.Error(50000, 16, "このスタブは TDS メッセージ種別 0x" + type.ToString("X2") + " に対応していません。"); w.Done(0x0002, 0, 0); break;
                    }
                    Send(stream, w.ToArray());
                }
            }
            catch (IOException) { }
        }
    }

    // パケット（8 バイトのヘッダ + データ）を EOM まで読み、メッセージのデータを返す
    static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFully(stream, header, 8)) return null;
            type = header[0];
            var data = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFully(stream, data, data.Length)) return null;
            message.Write(data, 0, data.Length);
            if ((header[1] & 0x01) != 0) return message.ToArray();
        }
    }

    static bool ReadFully(Stream stream, byte[] buffer, int count)
    {
        for (int read = 0, n; read < count; read += n)
        {
            n = stream.Read(buffer, read, count - read);
            if (n <= 0) return false;
        }
        return true;
    }

    // 応答（表形式の結果 0x04）を 4096 バイト以下のパケットに分けて送る
    static void Send(Stream stream, byte[] data)
    {
        const int size = 4096 - 8;
        byte id = 1;
        int offset = 0;
        do
        {
            int n = Math.Min(size, data.Length - offset);
            bool last = offset + n >= data.Length;
            var packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[5] = 0x33;
            packet[6] = id++;
            Array.Copy(data, offset, packet, 8, n);
            stream.Write(packet, 0, packet.Length);
            offset += n;
        } while (offset < data.Length);
        stream.Flush();
    }

    // PRELOGIN 応答: VERSION, ENCRYPTION=NOT_SUP（暗号化なし）, INSTOPT, MARS=なし
    static void Prelogin(Tds w)
    {
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, null, new byte[] { 0 } };
        int offset = 4 * 5 + 1;
        for (byte token = 0; token < options.Length; token++)
        {
            if (options[token] == null) continue;
            w.Byte(token).Byte((byte)(offset >> 8)).Byte((byte)offset).Byte(0).Byte((byte)options[token].Length);
            offset += options[token].Length;
        }
        w.Byte(0xFF);
        foreach (var option in options)
        {
            if (option != null) w.Bytes(option);
        }
    }

    // LOGIN7 はどのログインも受け付ける: ENVCHANGE（データベース・照合順序）, LOGINACK, DONE
    static void Login(Tds w)
    {
        // Whatever database the login asks for, the session always reports MEISHI here, whereas
        // SQL Server switches to the named database or fails the login.
        w.Token(0xE3, t => t.Byte(1).BVarchar("MEISHI").BVarchar("master"));
        w.Token(0xE3, t => t.Byte(7).Byte(5).Bytes(Tds.Collation).Byte(0));
        w.Token(0xAD, t => t.Byte(1).Bytes(new byte[] { 0x74, 0, 0, 0x04 }).BVarchar("Microsoft SQL Server").Bytes(new byte[] { 15, 0, 0x07, 0xD0 }));
        w.Done(0, 0, 0);
    }

    static void Batch(Tds w, byte[] message)
    {
        // ALL_HEADERS（先頭 4 バイトが全長）を飛ばし、残りが UCS-2 の SQL 文
        int headers = BitConverter.ToInt32(message, 0);
        string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
        // The single lock makes batches from all connections run one at a time against the same
        // tables, unlike SQL Server, which runs sessions concurrently.
        lock (dbLock)
        {
            try
            {
                using (var cmd = db.CreateCommand())
                {
                    if (!Select002(cmd, sql, w)) return;
                    using (var reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0) Result(w, reader);
                        } while (reader.NextResult());
                        w.Done(reader.RecordsAffected >= 0 ? 0x0010 : 0, 0xC1, Math.Max(0, reader.RecordsAffected));
                    }
                }
            }
            catch (SqliteException e)
            {
                // Every SQLite failure is reported with number 50000, severity 16 and SQLite's own
                // message text, so a client never sees SQL Server's specific error numbers or
                // wording.
                w.Error(50000, 16, e.Message);
                w.Done(0x0002, 0, 0);
            }
        }
    }

    // clsSelect002 のバッチ: CARDINFO の希望列（無い列は '' AS 列名）と、@include_extras = '1' ならその他の列を
    // USER_ID / KIGYOU_ID（テーブルにあれば）で絞り MEISHI_ID 順に返す SELECT に置き換える。
    // 置き換えたら true、テーブルが無ければ RAISERROR と同じエラーを書いて false を返す。それ以外のバッチはそのまま true。
    static bool Select002(SqliteCommand cmd, string sql, Tds w)
    {
        cmd.CommandText = sql;
        if (!sql.Contains("@Wanted") || !sql.Contains("sp_executesql")) return true;
        string schema = Variable(sql, "schema"), table = Variable(sql, "table");
        var wanted = Regex.Matches(sql, @"\(N'\[([^\]]+)\]'\)").Select(m => m.Groups[1].Value).ToList();

        var columns = new List<(string Name, string Type)>();
        using (var info = db.CreateCommand())
        {
            info.CommandText = "PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")";
            using (var reader = info.ExecuteReader())
            {
                while (reader.Read()) columns.Add((reader.GetString(1), reader.GetString(2)));
            }
        }
        if (columns.Count == 0)
        {
            w.Error(50000, 16, "テーブル " + schema + "." + table + " が見つかりません。");
            w.Done(0x0002, 0, 0);
            return false;
        }
        (string Name, string Type) Column(string name) => columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        var select = wanted.Select(name => Column(name).Name != null ? "[" + name + "]" : "'' AS [" + name + "]").ToList();
        if (Variable(sql, "include_extras") == "1")
        {
            select.AddRange(columns.Where(c => !wanted.Contains(c.Name, StringComparer.OrdinalIgnoreCase)).Select(c => "[" + c.Name + "]"));
        }
        var where = new List<string>();
        foreach (var (column, variable) in new[] { ("USER_ID", "user_id"), ("KIGYOU_ID", "kigyou_id") })
        {
            if (Column(column).Name == null) continue;
            // SQL Server は nvarchar の値を整数列と比べるとき整数に変換する（'' は 0）
            bool integer = Column(column).Type.ToUpperInvariant().Contains("INT");
            where.Add("[" + column + "] = " + (integer ? "CAST(@" + variable + " AS INTEGER)" : "@" + variable));
            cmd.Parameters.AddWithValue("@" + variable, Variable(sql, variable));
        }
        cmd.CommandText = "SELECT " + string.Join(", ", select) + " FROM [" + table + "]"
            + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
            + (Column("MEISHI_ID").Name != null ? " ORDER BY [MEISHI_ID]" : "");
        return true;
    }

    // DECLARE の @name ... = N'値' を取り出す
    static string Variable(string sql, string name)
    {
        var m = Regex.Match(sql, "@" + name + @"\s+\w+(?:\(\d+\))?\s*=\s*N'((?:[^']|'')*)'");
        return m.Groups[1].Value.Replace("''", "'");
    }

    // 1 つの結果セット: 列の型は値から決める（int に収まる整数は int、文字列は nvarchar(max)、BLOB は varbinary(max)）
    static void Result(Tds w, SqliteDataReader reader)
    {
        int n = reader.FieldCount;
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var values = new object[n];
            reader.GetValues(values);
            rows.Add(values);
        }
        var kinds = new char[n];
        w.Byte(0x81).UShort(n);
        for (int i = 0; i < n; i++)
        {
            var values = rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList();
            string declared = (reader.GetDataTypeName(i) ?? "").ToUpperInvariant();
            // Because types come from the returned values, the same column can change type between
            // queries. Integers that fit in int give a 4-byte int, but a single value outside that
            // range makes the whole column 8 bytes. SQL Server takes column types from the table
            // definition instead.
            kinds[i] = values.Any(v => v is byte[]) ? 'B'
                : values.Any(v => v is string) ? 'S'
                : values.Any(v => v is double) ? 'F'
                : values.Count > 0 ? (values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 'I' : 'L')
                : declared.Contains("INT") ? 'I' : declared.Contains("BLOB") ? 'B' : declared.Contains("REAL") ? 'F' : 'S';
            w.UInt(0).UShort(0x0001);
            switch (kinds[i])
            {
                case 'I': w.Byte(0x26).Byte(4); break;
                case 'L': w.Byte(0x26).Byte(8); break;
                case 'F': w.Byte(0x6D).Byte(8); break;
                case 'B': w.Byte(0xA5).UShort(0xFFFF); break;
                default: w.Byte(0xE7).UShort(0xFFFF).Bytes(Tds.Collation); break;
            }
            w.BVarchar(reader.GetName(i));
        }
        foreach (var row in rows)
        {
            w.Byte(0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = row[i];
                switch (kinds[i])
                {
                    case 'I': if (v is DBNull) w.Byte(0); else w.Byte(4).UInt((uint)Convert.ToInt32(v)); break;
                    case 'L': if (v is DBNull) w.Byte(0); else w.Byte(8).ULong((ulong)Convert.ToInt64(v)); break;
                    case 'F': if (v is DBNull) w.Byte(0); else w.Byte(8).ULong((ulong)BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
                    case 'B': w.Plp(v as byte[]); break;
                    default: w.Plp(v is DBNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture))); break;
                }
            }
        }
        w.Done(0x0011, 0xC1, rows.Count);
    }
}

// TDS のトークンを組み立てる（整数はリトルエンディアン）
class Tds
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream buffer = new MemoryStream();

    public byte[] ToArray() => buffer.ToArray();
    public Tds Byte(byte b) { buffer.WriteByte(b); return this; }
    public Tds Bytes(byte[] b) { buffer.Write(b, 0, b.Length); return this; }
    public Tds UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
    public Tds UInt(uint v) => Bytes(BitConverter.GetBytes(v));
    public Tds ULong(ulong v) => Bytes(BitConverter.GetBytes(v));
    public Tds BVarchar(string s) => Byte((byte)s.Length).Bytes(Encoding.Unicode.GetBytes(s));
    public Tds USVarchar(string s) => UShort(s.Length).Bytes(Encoding.Unicode.GetBytes(s));

    // 長さ 2 バイトを前に付けるトークン（ENVCHANGE, LOGINACK, ERROR）
    public Tds Token(byte token, Action<Tds> body)
    {
        var t = new Tds();
        body(t);
        return Byte(token).UShort((int)t.buffer.Length).Bytes(t.ToArray());
    }

    public Tds Done(int status, int command, long rows) => Byte(0xFD).UShort(status).UShort(command).ULong((ulong)rows);

    public Tds Error(int number, byte severity, string message) =>
        Token(0xAA, t => t.UInt((uint)number).Byte(1).Byte(severity).USVarchar(message).BVarchar("SqlServerStub").BVarchar("").UInt(1));

    // PLP（長さ 8 バイト + チャンク + 終端 0）: nvarchar(max) / varbinary(max) の値
    public Tds Plp(byte[] data)
    {
        if (data == null) return ULong(ulong.MaxValue);
        ULong((ulong)data.Length);
        if (data.Length > 0) UInt((uint)data.Length).Bytes(data);
        return UInt(0);
    }
}
