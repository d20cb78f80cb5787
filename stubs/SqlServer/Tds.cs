// Part of the SQL Server stand-in (see Program.cs): the TDS tokens it writes and the RPC
// parameter values it reads. All little-endian unless said.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	internal class TokenWriter
	{
		private readonly MemoryStream m_Buffer = new MemoryStream();

		public byte[] ToArray()
		{
			return m_Buffer.ToArray();
		}

		public void Bytes(params byte[] bytes)
		{
			m_Buffer.Write(bytes, 0, bytes.Length);
		}

		public void UInt16(int value)
		{
			Bytes(BitConverter.GetBytes((ushort)value));
		}

		// B_VARCHAR: a length in characters, then UTF-16.
		public byte[] VarChar(string text)
		{
			return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
		}

		public byte[] VarBinary(byte[] bytes)
		{
			return new[] { (byte)bytes.Length }.Concat(bytes).ToArray();
		}

		public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
		{
			Bytes(0xE3);
			UInt16(1 + newValue.Length + oldValue.Length);
			Bytes(type);
			Bytes(newValue);
			Bytes(oldValue);
		}

		// status: 0x01 more follows, 0x02 error, 0x10 the count is valid, 0x20 attention answered.
		public void Done(int status, int command, long count)
		{
			Bytes(0xFD);
			UInt16(status);
			UInt16(command);
			Bytes(BitConverter.GetBytes(count));
		}

		public void Error(SqlError error)
		{
			byte[] message = Encoding.Unicode.GetBytes(error.Message);
			// The server name is fixed as localhost and the line number at the end is always 1,
			// unlike SQL Server, which sends its own name and the failing line.
			byte[] server = VarChar("localhost");
			byte[] procedure = VarChar("");
			Bytes(0xAA);
			UInt16(4 + 1 + 1 + 2 + message.Length + server.Length + procedure.Length + 4);
			Bytes(BitConverter.GetBytes(error.Number));
			Bytes(1, error.Class);
			UInt16(message.Length / 2);
			Bytes(message);
			Bytes(server);
			Bytes(procedure);
			Bytes(BitConverter.GetBytes(1));
		}

		/// <summary>
		/// A column whose values are all integers goes as INTN 8, all numbers as FLTN 8, anything
		/// else as NVARCHAR (NVARCHAR(MAX) when a value is longer than 4000 characters).
		/// </summary>
		public void ResultSet(SqliteDataReader reader)
		{
			// Column types come from the values, not from the declared types SQL Server would
			// report, so an empty or all-NULL column goes as NVARCHAR and every integer as bigint.
			List<object[]> rows = new List<object[]>();
			while(reader.Read())
			{
				object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				rows.Add(row);
			}

			char[] types = new char[reader.FieldCount];
			for(int column = 0; column < types.Length; column++)
			{
				IEnumerable<object> values = rows.Select(r => r[column]).Where(v => v != DBNull.Value);
				if(values.Any() && values.All(v => v is long))
					types[column] = 'i';
				else if(values.Any() && values.All(v => v is long || v is double))
					types[column] = 'f';
				else
					types[column] = values.Any(v => Text(v).Length > 4000) ? 'm' : 's';
			}

			Bytes(0x81);
			UInt16(types.Length);
			for(int column = 0; column < types.Length; column++)
			{
				Bytes(0, 0, 0, 0, 0x01, 0x00);
				if(types[column] == 'i')
					Bytes(0x26, 8);
				else if(types[column] == 'f')
					Bytes(0x6D, 8);
				else
				{
					Bytes(0xE7);
					UInt16(types[column] == 'm' ? 0xFFFF : 8000);
					Bytes(0x09, 0x04, 0xD0, 0x00, 0x34);
				}
				Bytes(VarChar(reader.GetName(column)));
			}

			foreach(object[] row in rows)
			{
				Bytes(0xD1);
				for(int column = 0; column < types.Length; column++)
					Value(types[column], row[column]);
			}
			Done(0x11, 0xC1, rows.Count);
		}

		private void Value(char type, object value)
		{
			bool isNull = value == DBNull.Value;
			if(type == 'i' || type == 'f')
			{
				if(isNull)
					Bytes(0);
				else
				{
					Bytes(8);
					Bytes(type == 'i' ? BitConverter.GetBytes((long)value) : BitConverter.GetBytes(Convert.ToDouble(value)));
				}
				return;
			}

			byte[] text = isNull ? null : Encoding.Unicode.GetBytes(Text(value));
			if(type == 's')
			{
				UInt16(isNull ? 0xFFFF : text.Length);
			}
			else if(isNull)
			{
				Bytes(BitConverter.GetBytes(ulong.MaxValue));
			}
			else
			{
				// PLP: the whole length, one chunk, then a zero chunk length.
				Bytes(BitConverter.GetBytes((long)text.Length));
				Bytes(BitConverter.GetBytes(text.Length));
				Bytes(text);
				Bytes(0, 0, 0, 0);
				return;
			}
			if(!isNull)
				Bytes(text);
		}

		private static string Text(object value)
		{
			return value is byte[] ? BitConverter.ToString((byte[])value).Replace("-", "") : Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	internal class TdsReader
	{
		private readonly byte[] m_Data;
		private int m_Offset;

		public TdsReader(byte[] data, int offset)
		{
			m_Data = data;
			m_Offset = offset;
		}

		public bool AtEnd
		{
			get { return m_Offset >= m_Data.Length; }
		}

		public byte Byte()
		{
			return m_Data[m_Offset++];
		}

		public int UInt16()
		{
			m_Offset += 2;
			return BitConverter.ToUInt16(m_Data, m_Offset - 2);
		}

		public byte[] Take(int count)
		{
			byte[] bytes = new byte[count];
			Array.Copy(m_Data, m_Offset, bytes, 0, count);
			m_Offset += count;
			return bytes;
		}

		public void Skip(int count)
		{
			m_Offset += count;
		}

		public string BVarChar()
		{
			return Encoding.Unicode.GetString(Take(Byte() * 2));
		}

		/// <summary>
		/// A parameter's TYPE_INFO and value: the types that SqlClient sends for strings, numbers,
		/// bits and dates. A date becomes text that SQLite compares in order.
		/// </summary>
		public object Value()
		{
			byte type = Byte();
			switch(type)
			{
				case 0xE7:
				case 0xEF:
				case 0xA7:
				case 0xAF:
				{
					int maxLength = UInt16();
					Skip(5);
					byte[] bytes = maxLength == 0xFFFF ? Plp() : VarBytes(UInt16(), 0xFFFF);
					return bytes == null ? null : (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(bytes);
				}
				case 0x63:
				case 0x23:
				{
					Skip(4 + 5);
					byte[] bytes = VarBytes(BitConverter.ToInt32(Take(4), 0), -1);
					return bytes == null ? null : (type == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(bytes);
				}
				case 0x26:
				case 0x68:
				case 0x6D:
				case 0x6F:
				{
					Byte();
					byte[] bytes = VarBytes(Byte(), 0);
					if(bytes == null)
						return null;
					if(type == 0x26 || type == 0x68)
						return bytes.Length == 8 ? BitConverter.ToInt64(bytes, 0) : bytes.Length == 4 ? BitConverter.ToInt32(bytes, 0)
							: bytes.Length == 2 ? BitConverter.ToInt16(bytes, 0) : (long)bytes[0];
					if(type == 0x6D)
						return bytes.Length == 8 ? BitConverter.ToDouble(bytes, 0) : BitConverter.ToSingle(bytes, 0);
					DateTime date = bytes.Length == 8
						? new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(BitConverter.ToUInt32(bytes, 4) * 10 / 3.0)
						: new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2));
					return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
				}
				default:
					// Parameter types other than these, such as decimal or uniqueidentifier, are
					// refused here although SQL Server takes them.
					throw new SqlError(50000, 16, String.Format("The stand-in does not take parameters of TDS type 0x{0:X2}", type));
			}
		}

		private byte[] VarBytes(int length, int nullLength)
		{
			return length == nullLength ? null : Take(length);
		}

		private byte[] Plp()
		{
			ulong total = BitConverter.ToUInt64(Take(8), 0);
			if(total == ulong.MaxValue)
				return null;
			MemoryStream bytes = new MemoryStream();
			for(int chunk = BitConverter.ToInt32(Take(4), 0); chunk > 0; chunk = BitConverter.ToInt32(Take(4), 0))
				bytes.Write(Take(chunk), 0, chunk);
			return bytes.ToArray();
		}
	}
}
