/*
 * Serves one client connection. Run uses Read to gather each whole message, joining packets until
 * the end-of-message bit is set, and picks a handler by the packet type. Login, Batch or Rpc each
 * call Server and fill a fresh Tokens reply, which Send splits into packets of at most PacketSize
 * bytes. Login sets user and database, which later RPCs pass on to Server, so RPCs rely on a
 * LOGIN7 that succeeded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServer
{
    /// <summary>One client's connection: TDS messages in, token streams out.</summary>
    class Session
    {
        const int PacketSize = 4096;
        readonly Stream stream;
        string user, loginDatabase, database;
        byte packetId;

        public Session(Stream stream)
        {
            this.stream = stream;
        }

        public void Run()
        {
            byte type, status;
            byte[] message;
            while ((message = Read(out type, out status)) != null)
            {
                if ((status & 0x08) != 0)
                    database = loginDatabase; // RESETCONNECTION: a pooled connection starts again
                var reply = new Tokens();
                switch (type)
                {
                    case 0x12: // PRELOGIN
                        // The PRELOGIN answer is fixed and ignores the options the client sent, so
                        // encryption is always declined; SQL Server instead negotiates from the
                        // client's request and can require TLS.
                        Send(0x04, PreLogin());
                        continue;
                    case 0x10: // LOGIN7
                        if (!Login(message, reply))
                        {
                            Send(0x04, reply.ToArray());
                            return;
                        }
                        break;
                    case 0x01: // SQL batch
                        Batch(message, reply);
                        break;
                    case 0x03: // RPC
                        Rpc(message, reply);
                        break;
                    case 0x06: // attention
                        reply.Done(0xFD, 0x0020, 0);
                        break;
                    default:
                        return;
                }
                Send(0x04, reply.ToArray());
            }
        }

        /// <summary>Version, no encryption, the instance accepted, no MARS.</summary>
        static byte[] PreLogin()
        {
            byte[][] options = { new byte[] { 11, 0, 0x0B, 0xB8, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] ids = { 0x00, 0x01, 0x02, 0x04 };
            var data = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                data.Write(new[] { ids[i], (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            data.WriteByte(0xFF);
            foreach (byte[] option in options)
                data.Write(option, 0, option.Length);
            return data.ToArray();
        }

        static string Field(byte[] login, int at)
        {
            return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
        }

        bool Login(byte[] login, Tokens reply)
        {
            string name = Field(login, 40);
            // LOGIN7 carries the password with each byte's halves swapped and XORed with 0xA5.
            byte[] password = new byte[BitConverter.ToUInt16(login, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int b = login[BitConverter.ToUInt16(login, 44) + i] ^ 0xA5;
                password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            try
            {
                loginDatabase = database = Server.Login(name, Encoding.Unicode.GetString(password), Field(login, 68));
                user = name;
            }
            catch (SqlError e)
            {
                reply.Error(e);
                reply.Done(0xFD, 0x0002, 0);
                return false;
            }
            reply.LoginAck();
            reply.EnvChange(1, database, "master");
            reply.Collation();
            // The packet size is always reported as 4096, whatever LOGIN7 asked for, whereas SQL
            // Server answers with the size it agreed to.
            reply.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            reply.Done(0xFD, 0, 0);
            return true;
        }

        void Batch(byte[] message, Tokens reply)
        {
            int headers = BitConverter.ToInt32(message, 0);
            try
            {
                List<string> rows = Server.Batch(Encoding.Unicode.GetString(message, headers, message.Length - headers));
                if (rows == null)
                {
                    reply.Done(0xFD, 0, 0);
                    return;
                }
                reply.Rows("name", rows);
                reply.Done(0xFD, 0x0010, rows.Count);
            }
            catch (SqlError e)
            {
                reply.Error(e);
                reply.Done(0xFD, 0x0002, 0);
            }
        }

        void Rpc(byte[] message, Tokens reply)
        {
            var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            string name = null;
            try
            {
                int length = reader.ReadUInt16();
                if (length == 0xFFFF)
                    throw new SqlError(2812, 16, "Could not find stored procedure " + reader.ReadUInt16() + ".");
                name = new string(reader.ReadChars(length));
                reader.ReadUInt16(); // option flags
                var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                while (reader.BaseStream.Position < message.Length)
                {
                    string parameter = new string(reader.ReadChars(reader.ReadByte()));
                    reader.ReadByte(); // status
                    parameters[parameter] = Value(reader);
                }
                Server.Procedure(name, parameters, user, database);
                reply.ReturnStatus(0);
                reply.Done(0xFE, 0, 0);
            }
            catch (SqlError e)
            {
                reply.Error(e);
                reply.ReturnStatus(1);
                reply.Done(0xFE, 0x0002, 0);
            }
        }

        /// <summary>A parameter's value: the character types, as the setup steps send them.</summary>
        static string Value(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            // Any parameter type other than these four character types fails the whole call with
            // error 8016 here, while SQL Server accepts every TDS data type.
            if (type != 0xE7 && type != 0xEF && type != 0xA7 && type != 0xAF)
                throw new SqlError(8016, 16, "The SQL Server stand-in takes only character parameters, not type 0x" + type.ToString("X2") + ".");
            if (reader.ReadUInt16() == 0xFFFF)
                throw new SqlError(8016, 16, "The SQL Server stand-in takes no (max) parameters.");
            reader.ReadBytes(5); // collation
            int length = reader.ReadUInt16();
            if (length == 0xFFFF)
                return null;
            byte[] bytes = reader.ReadBytes(length);
            return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.ASCII.GetString(bytes);
        }

        /// <summary>A whole message: the packets up to the one marked end of message.</summary>
        byte[] Read(out byte type, out byte status)
        {
            var message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadFully(header))
                    return null;
                if (message.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(data))
                    return null;
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        void Send(byte type, byte[] message)
        {
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                int total = length + 8;
                // The SPID bytes of every packet header stay zero here, whereas SQL Server writes
                // the session's process id into them.
                stream.Write(new[] { type, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, (byte)0, (byte)0, ++packetId, (byte)0 }, 0, 8);
                stream.Write(message, offset, length);
                offset += length;
            }
            while (offset < message.Length);
            stream.Flush();
        }
    }

    /// <summary>A token stream of a reply, little-endian as TDS writes them.</summary>
    class Tokens
    {
        readonly MemoryStream data = new MemoryStream();
        readonly BinaryWriter writer;

        public Tokens()
        {
            writer = new BinaryWriter(data, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            return data.ToArray();
        }

        static void Text(BinaryWriter to, string text, bool shortLength)
        {
            if (shortLength)
                to.Write((ushort)text.Length);
            else
                to.Write((byte)text.Length);
            to.Write(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>A token whose body follows its length.</summary>
        void Token(byte token, Action<BinaryWriter> body)
        {
            var part = new MemoryStream();
            body(new BinaryWriter(part));
            writer.Write(token);
            writer.Write((ushort)part.Length);
            writer.Write(part.ToArray());
        }

        public void Error(SqlError e)
        {
            Token(0xAA, w =>
            {
                w.Write(e.Number);
                w.Write((byte)1);
                w.Write(e.Class);
                Text(w, e.Message, true);
                Text(w, Environment.MachineName, false);
                Text(w, "", false);
                w.Write(1);
            });
        }

        public void LoginAck()
        {
            Token(0xAD, w =>
            {
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0, 0, 0x04 });
                Text(w, "Microsoft SQL Server", false);
                w.Write(new byte[] { 11, 0, 0x0B, 0xB8 });
            });
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Token(0xE3, w =>
            {
                w.Write(type);
                Text(w, newValue, false);
                Text(w, oldValue, false);
            });
        }

        static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public void Collation()
        {
            Token(0xE3, w =>
            {
                w.Write((byte)7);
                w.Write((byte)collation.Length);
                w.Write(collation);
                w.Write((byte)0);
            });
        }

        /// <summary>One nvarchar(128) column and its rows.</summary>
        public void Rows(string column, List<string> rows)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)1);
            writer.Write(0);
            writer.Write((ushort)0x0001);
            writer.Write((byte)0xE7);
            writer.Write((ushort)256);
            writer.Write(collation);
            Text(writer, column, false);
            foreach (string row in rows)
            {
                writer.Write((byte)0xD1);
                writer.Write((ushort)(row.Length * 2));
                writer.Write(Encoding.Unicode.GetBytes(row));
            }
        }

        public void ReturnStatus(int value)
        {
            writer.Write((byte)0x79);
            writer.Write(value);
        }

        public void Done(byte token, ushort status, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(count);
        }
    }
}
