// Part of the SQL Server stand-in (see Program.cs): one client's TDS session.
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	internal class Session
	{
		private const int PacketSize = 4096;
		// The collation sent in ENVCHANGE and in string column types: Latin1_General_CI_AS.
		private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		private static readonly Regex CreateDatabase = new Regex(
			@"^\s*CREATE\s+DATABASE\s+(?:\[((?:[^\]]|\]\])+)\]|(\w+))\s*;?\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex DboQualifier = new Regex(@"(\[dbo\]|\bdbo)\.", RegexOptions.IgnoreCase);
		private static readonly Regex MasterQualifier = new Regex(@"(\[master\]|\bmaster)\.", RegexOptions.IgnoreCase);
		// A string literal; group 1 holds one written N'...' without its N.
		private static readonly Regex StringLiteral = new Regex(@"\bN('(?:[^']|'')*')|'(?:[^']|'')*'", RegexOptions.IgnoreCase);
		private static readonly Regex IfObjectId = new Regex(
			@"^(?>\s+|--[^\n]*)*IF\s+OBJECT_ID\s*\(\s*'([^']*)'\s*\)\s+IS\s+(NOT\s+)?NULL\s", RegexOptions.IgnoreCase);
		// One statement: up to and with its ';', else up to an ELSE (left to fail) or the batch's end.
		private static readonly Regex Statement = new Regex(@"^(?:[^';]|'[^']*')*?(?:;|(?=\bELSE\b)|$)", RegexOptions.IgnoreCase);

		private readonly TcpClient m_Client;
		private readonly NetworkStream m_Stream;
		private readonly Databases m_Databases;
		private SqliteConnection m_Connection;
		private SqliteTransaction m_Transaction;
		private string m_Database;
		private byte m_PacketId;

		public Session(TcpClient client, Databases databases)
		{
			m_Client = client;
			m_Stream = client.GetStream();
			m_Databases = databases;
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while(ReadMessage(out type, out message))
				{
					TokenWriter reply = new TokenWriter();
					switch(type)
					{
						case 0x12: PreLogin(reply); break;
						case 0x10: Login(message, reply); break;
						case 0x01: Batch(Encoding.Unicode.GetString(message, AllHeadersLength(message), message.Length - AllHeadersLength(message)), new List<SqliteParameter>(), reply); break;
						case 0x03: Rpc(message, reply); break;
						case 0x0E: TransactionRequest(message, reply); break;
						case 0x06: reply.Done(0x20, 0, 0); break;
						// Request types other than these, such as bulk load, get an error here,
						// unlike SQL Server.
						default: reply.Error(new SqlError(50000, 16, "Unsupported request " + type)); reply.Done(0x02, 0, 0); break;
					}
					Send(reply.ToArray());
				}
			}
			catch(IOException)
			{
			}
			finally
			{
				if(m_Connection != null)
					m_Connection.Dispose();
				m_Client.Close();
			}
		}

		// A message may span packets: the one whose status has 0x01 ends it.
		private bool ReadMessage(out byte type, out byte[] message)
		{
			MemoryStream body = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if(!ReadFully(header))
				{
					message = null;
					return false;
				}
				type = header[0];
				// A pooled connection taken again asks for a reset: an open transaction ends.
				if((header[1] & 0x08) != 0 && m_Transaction != null)
					EndTransaction(false);
				byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
				if(!ReadFully(data))
				{
					message = null;
					return false;
				}
				body.Write(data, 0, data.Length);
			}
			while((header[1] & 0x01) == 0);
			message = body.ToArray();
			return true;
		}

		private bool ReadFully(byte[] buffer)
		{
			int read = 0;
			while(read < buffer.Length)
			{
				int count = m_Stream.Read(buffer, read, buffer.Length - read);
				if(count == 0)
					return false;
				read += count;
			}
			return true;
		}

		private void Send(byte[] data)
		{
			int offset = 0;
			do
			{
				int length = Math.Min(PacketSize - 8, data.Length - offset);
				bool last = offset + length == data.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = 0x04;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)((length + 8) >> 8);
				packet[3] = (byte)(length + 8);
				packet[6] = ++m_PacketId;
				Array.Copy(data, offset, packet, 8, length);
				m_Stream.Write(packet, 0, packet.Length);
				offset += length;
			}
			while(offset < data.Length);
		}

		private static int AllHeadersLength(byte[] message)
		{
			return BitConverter.ToInt32(message, 0);
		}

		// Options: VERSION, ENCRYPTION (not supported, so no TLS), INSTOPT, THREADID, MARS.
		private static void PreLogin(TokenWriter reply)
		{
			byte[][] options =
			{
				new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
				new byte[] { 0x02 },
				new byte[] { 0x00 },
				new byte[4],
				new byte[] { 0x00 }
			};
			int offset = options.Length * 5 + 1;
			for(int i = 0; i < options.Length; i++)
			{
				reply.Bytes((byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length);
				offset += options[i].Length;
			}
			reply.Bytes(0xFF);
			foreach(byte[] option in options)
				reply.Bytes(option);
		}

		/// <summary>
		/// Any login is accepted: only the database name at offsets 68 and 70 is read, and the user
		/// name and password are never checked, unlike SQL Server, which authenticates them.
		/// </summary>
		private void Login(byte[] message, TokenWriter reply)
		{
			int offset = BitConverter.ToUInt16(message, 68);
			int length = BitConverter.ToUInt16(message, 70);
			string requested = length == 0 ? "master" : Encoding.Unicode.GetString(message, offset, length * 2);
			m_Database = m_Databases.Find(requested);
			if(m_Database == null)
			{
				reply.Error(new SqlError(4060, 11, String.Format("Cannot open database \"{0}\" requested by the login. The login failed.", requested)));
				reply.Done(0x02, 0, 0);
				return;
			}
			m_Connection = m_Databases.Open(m_Database);

			reply.EnvChange(1, reply.VarChar(m_Database), reply.VarChar("master"));
			reply.EnvChange(7, reply.VarBinary(Collation), reply.VarBinary(new byte[0]));
			reply.EnvChange(4, reply.VarChar(PacketSize.ToString()), reply.VarChar(PacketSize.ToString()));
			// LOGINACK: interface, the client's TDS version (sent little-endian, answered
			// big-endian), program name and version.
			byte[] name = reply.VarChar("SQL Server stand-in");
			reply.Bytes(0xAD);
			reply.UInt16(1 + 4 + name.Length + 4);
			reply.Bytes(1, message[7], message[6], message[5], message[4]);
			reply.Bytes(name);
			reply.Bytes(15, 0, 0x07, 0xD0);
			reply.Done(0, 0, 0);
		}

		// sp_executesql: the statement, the declarations, then the parameters' values.
		private void Rpc(byte[] message, TokenWriter reply)
		{
			TdsReader reader = new TdsReader(message, AllHeadersLength(message));
			int nameLength = reader.UInt16();
			int procId = nameLength == 0xFFFF ? reader.UInt16() : -1;
			if(procId == -1)
				reader.Skip(nameLength * 2);
			reader.UInt16();
			if(procId != 10)
			{
				// Only procedure id 10, sp_executesql, is run; SQL Server runs any stored
				// procedure, named or by id.
				reply.Error(new SqlError(2812, 16, "The stand-in runs no stored procedures, only sp_executesql."));
				reply.Done(0x02, 0, 0);
				return;
			}

			string sql = null;
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			for(int index = 0; !reader.AtEnd; index++)
			{
				string name = reader.BVarChar();
				reader.Byte();
				object value = reader.Value();
				if(index == 0)
					sql = (string)value;
				else if(index > 1)
					parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
			}
			Batch(sql, parameters, reply);
		}

		private void TransactionRequest(byte[] message, TokenWriter reply)
		{
			int request = BitConverter.ToUInt16(message, AllHeadersLength(message));
			byte[] descriptor = BitConverter.GetBytes(1L);
			try
			{
				if(request == 5)
				{
					m_Transaction = m_Connection.BeginTransaction();
					reply.EnvChange(8, reply.VarBinary(descriptor), reply.VarBinary(new byte[0]));
				}
				else if(request == 7 || request == 8)
				{
					EndTransaction(request == 7);
					reply.EnvChange((byte)(request == 7 ? 9 : 10), reply.VarBinary(new byte[0]), reply.VarBinary(descriptor));
				}
				else
				{
					// Only begin (5), commit (7) and rollback (8) are served; other transaction
					// manager requests, such as save points, fail here, unlike SQL Server.
					throw new SqlError(50000, 16, "Unsupported transaction request " + request);
				}
				reply.Done(0, 0, 0);
			}
			catch(Exception ex)
			{
				reply.Error(ex as SqlError ?? new SqlError(50000, 16, ex.Message));
				reply.Done(0x02, 0, 0);
			}
		}

		private void EndTransaction(bool commit)
		{
			if(m_Transaction == null)
				throw new SqlError(3902, 16, "There is no transaction to end.");
			if(commit)
				m_Transaction.Commit();
			else
				m_Transaction.Rollback();
			m_Transaction.Dispose();
			m_Transaction = null;
		}

		private void Batch(string sql, List<SqliteParameter> parameters, TokenWriter reply)
		{
			try
			{
				Match create = CreateDatabase.Match(sql);
				if(create.Success)
				{
					m_Databases.Create(create.Groups[1].Success ? create.Groups[1].Value.Replace("]]", "]") : create.Groups[2].Value);
					reply.Done(0, 0, 0);
					return;
				}

				sql = DboQualifier.Replace(sql, "");
				if(m_Database.Equals("master", StringComparison.OrdinalIgnoreCase))
					sql = MasterQualifier.Replace(sql, "");
				else if(MasterQualifier.IsMatch(sql))
					m_Databases.AttachMaster(m_Connection);
				sql = StringLiteral.Replace(sql, literal => literal.Groups[1].Success ? literal.Groups[1].Value : literal.Value);
				sql = IfObjectIdApplied(sql);
				if(sql.Trim().Length == 0)
				{
					reply.Done(0, 0, 0);
					return;
				}
				// The rewritten batch is run by SQLite, so T-SQL beyond the rewrites above fails
				// here where SQL Server would run it.
				using(SqliteCommand command = new SqliteCommand(sql, m_Connection, m_Transaction))
				{
					command.Parameters.AddRange(parameters);
					using(SqliteDataReader reader = command.ExecuteReader())
					{
						do
						{
							if(reader.FieldCount > 0)
								reply.ResultSet(reader);
						}
						while(reader.NextResult());
						reply.Done(reader.RecordsAffected >= 0 ? 0x10 : 0, 0, Math.Max(reader.RecordsAffected, 0));
					}
				}
			}
			catch(SqlError ex)
			{
				reply.Error(ex);
				reply.Done(0x02, 0, 0);
			}
			catch(SqliteException ex)
			{
				// Every SQLite failure is reported as error 50000, class 16, where SQL Server
				// gives each error its own number.
				reply.Error(new SqlError(50000, 16, ex.Message));
				reply.Done(0x02, 0, 0);
			}
		}

		/// <summary>
		/// IF OBJECT_ID('name') IS [NOT] NULL at the start of a batch (after -- comments): the
		/// statement that follows is kept only when the table or view is missing (present); the rest
		/// of the batch stays.
		/// </summary>
		private string IfObjectIdApplied(string sql)
		{
			Match condition = IfObjectId.Match(sql);
			if(!condition.Success)
				return sql;
			sql = sql.Substring(condition.Length);
			using(SqliteCommand command = new SqliteCommand(
				"SELECT COUNT(*) FROM sqlite_master WHERE type IN ('table', 'view') AND name = @name COLLATE NOCASE", m_Connection, m_Transaction))
			{
				command.Parameters.AddWithValue("@name", condition.Groups[1].Value.Trim('[', ']'));
				bool missing = (long)command.ExecuteScalar() == 0;
				return missing != condition.Groups[2].Success ? sql : sql.Substring(Statement.Match(sql).Length);
			}
		}
	}
}
