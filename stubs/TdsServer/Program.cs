// Stand-in for SQL Server, which can't be had here: a TDS server on 127.0.0.1 that answers what
// System.Data.SqlClient sends (pre-login without encryption, login, SQL batches) and hands each
// batch to SQLite (Mono.Data.Sqlite), answering with SQLite's result sets, row count or error.
// Columns go out as bigint, float or nvarchar, as their values need. A UNIQUE or PRIMARY KEY
// violation is error 2627, a FOREIGN KEY violation 547, any other error 50000.
// Usage: TdsServer.exe PORT DATABASE_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace TdsServer
{
    public static class Program
    {
        const byte IntN = 0x26, FltN = 0x6D, NVarChar = 0xE7;

        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("TDS stand-in listening on 127.0.0.1," + args[0] + ", database " + args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, args[1])) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client, string file)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (SqliteConnection db = new SqliteConnection("Data Source=" + file))
            {
                db.Open();
                new SqliteCommand("PRAGMA foreign_keys = ON", db).ExecuteNonQuery();
                byte type;
                byte[] message;
                // Message types other than 0x12, 0x10 and 0x01 get no answer at all. SQL Server,
                // unlike this stub, answers remote procedure calls such as the sp_executesql that
                // SqlCommand sends for parameterized commands, so a client that sends one here
                // waits for a reply that never comes.
                while ((message = Read(stream, out type)) != null)
                {
                    if (type == 0x12)
                    {
                        // Pre-login: version 11.0, encryption not supported.
                        Send(stream, new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
                    }
                    else if (type == 0x10)
                    {
                        // This stub accepts any login without reading the user name, password or
                        // database. SQL Server checks them and answers a bad login with an error.
                        Send(stream, LoginAck());
                    }
                    else if (type == 0x01)
                    {
                        Send(stream, Batch(db, message));
                    }
                }
            }
        }

        // One message, put together from its packets; null when the client has gone.
        static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, data))
                {
                    return null;
                }
                message.Write(data, 0, data.Length);
            } while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (int done = 0, n; done < buffer.Length; done += n)
            {
                if ((n = stream.Read(buffer, done, buffer.Length - done)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        // Tabular result packets of at most 4096 bytes, the last one marked end of message.
        static void Send(Stream stream, byte[] message)
        {
            int offset = 0;
            do
            {
                int size = Math.Min(4088, message.Length - offset);
                bool last = offset + size == message.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 }, 0, 8);
                stream.Write(message, offset, size);
                offset += size;
            } while (offset < message.Length);
        }

        static byte[] LoginAck()
        {
            MemoryStream o = new MemoryStream();
            BinaryWriter w = new BinaryWriter(o);
            byte[] name = Encoding.Unicode.GetBytes("TdsServer");
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + name.Length));
            // Interface, TDS 7.4, program name and version.
            w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
            w.Write(name);
            w.Write(new byte[] { 11, 0, 0, 0 });
            Done(w, 0, 0);
            return o.ToArray();
        }

        static byte[] Batch(SqliteConnection db, byte[] message)
        {
            // The text follows the ALL_HEADERS block, whose first four bytes give its length.
            int skip = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, skip, message.Length - skip);
            MemoryStream o = new MemoryStream();
            BinaryWriter w = new BinaryWriter(o);
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, db))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    bool rows = false;
                    do
                    {
                        if (reader.FieldCount > 0)
                        {
                            ResultSet(w, reader);
                            rows = true;
                        }
                    } while (reader.NextResult());
                    Done(w, (ushort)(rows ? 0 : 0x10), Math.Max(reader.RecordsAffected, 0));
                }
            }
            catch (Exception e)
            {
                o.SetLength(0);
                string text = e.Message.Replace("\r", "").Replace('\n', ' ');
                int number = text.Contains("UNIQUE constraint") || text.Contains("PRIMARY KEY") ? 2627
                    : text.Contains("FOREIGN KEY constraint") ? 547 : 50000;
                byte[] bytes = Encoding.Unicode.GetBytes(text);
                byte[] server = Encoding.Unicode.GetBytes("TdsServer");
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + bytes.Length + 1 + server.Length + 1 + 4));
                w.Write(number);
                w.Write((byte)1);
                // Every error goes out here with severity 16. SQL Server reports each error's own
                // severity, such as 14 for error 2627.
                w.Write((byte)16);
                w.Write((ushort)text.Length);
                w.Write(bytes);
                w.Write((byte)(server.Length / 2));
                w.Write(server);
                w.Write((byte)0);
                w.Write(1);
                Done(w, 0x02, 0);
            }
            return o.ToArray();
        }

        static void ResultSet(BinaryWriter w, SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            List<object[]> rows = new List<object[]>();
            byte[] types = new byte[count];
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = Normalize(reader.GetValue(i));
                }
                rows.Add(row);
            }
            // A column is bigint when all its values are whole numbers, float when all are
            // numbers, and nvarchar otherwise; NULL fits all three.
            for (int i = 0; i < count; i++)
            {
                // A column with no rows, or with only NULLs, goes out as bigint. SQL Server
                // instead describes each column by its declared type, whatever the rows hold.
                types[i] = IntN;
                foreach (object[] row in rows)
                {
                    if (row[i] is string)
                    {
                        types[i] = NVarChar;
                    }
                    else if (row[i] is double && types[i] == IntN)
                    {
                        types[i] = FltN;
                    }
                }
            }
            w.Write((byte)0x81);
            w.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                w.Write(0);
                w.Write((ushort)1);
                w.Write(types[i]);
                if (types[i] == NVarChar)
                {
                    // Up to 4000 characters, collation Latin1_General (LCID 1033).
                    w.Write(new byte[] { 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                }
                else
                {
                    w.Write((byte)8);
                }
                string name = reader.GetName(i);
                w.Write((byte)name.Length);
                w.Write(Encoding.Unicode.GetBytes(name));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < count; i++)
                {
                    if (types[i] == NVarChar)
                    {
                        byte[] text = row[i] == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                        w.Write((ushort)(text == null ? 0xFFFF : text.Length));
                        w.Write(text ?? new byte[0]);
                    }
                    else if (row[i] == null)
                    {
                        w.Write((byte)0);
                    }
                    else
                    {
                        w.Write((byte)8);
                        if (types[i] == IntN)
                        {
                            w.Write((long)row[i]);
                        }
                        else
                        {
                            w.Write(Convert.ToDouble(row[i]));
                        }
                    }
                }
            }
            // Done, more to come.
            Done(w, 0x11, rows.Count);
        }

        // Integers as long, other numbers as double, NULL as null, anything else as text.
        static object Normalize(object value)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.DBNull:
                case TypeCode.Empty:
                    return null;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return Convert.ToDouble(value);
                case TypeCode.String:
                case TypeCode.Char:
                case TypeCode.DateTime:
                case TypeCode.Object:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToInt64(value);
            }
        }

        static void Done(BinaryWriter w, ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }
    }
}
