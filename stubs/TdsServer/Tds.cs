// Stand-in for SQL Server (see Program.cs): reading what a client sends (TYPE_INFO and values of RPC parameters, table-valued
// parameters and bulk-load rows), written out as T-SQL literals, and the few writing helpers the tokens share.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace TdsServer
{
	/// <summary>A value's type as TDS describes it (TYPE_INFO).</summary>
	public sealed class TypeInfo
	{
		public byte Type;
		public int MaxLength;
		public byte Precision;
		public byte Scale;
		public TypeInfo[] Columns; // a table-valued parameter's columns
		public string Name; // a column's name

		/// <summary>Whether the value is sent in parts (PLP): the (max) types, xml and CLR types.</summary>
		public bool Plp { get { return (MaxLength == 0xFFFF && Type >= 0xA5 && Type != 0xF3) || Type == 0xF1 || Type == 0xF0; } }
	}

	/// <summary>Reads a client message's data: integers little-endian, text UTF-16.</summary>
	public sealed class TdsReader
	{
		private static readonly DateTime Day0 = new DateTime(1, 1, 1);
		private static readonly DateTime Day1900 = new DateTime(1900, 1, 1);
		private readonly byte[] _data;

		public TdsReader(byte[] data, int position = 0)
		{
			_data = data;
			Position = position;
		}

		public int Position { get; set; }
		public bool More { get { return Position < _data.Length; } }

		public byte Byte() { return _data[Position++]; }
		public ushort UShort() { Position += 2; return BitConverter.ToUInt16(_data, Position - 2); }
		public int Int() { Position += 4; return BitConverter.ToInt32(_data, Position - 4); }
		public ulong ULong() { Position += 8; return BitConverter.ToUInt64(_data, Position - 8); }

		public byte[] Bytes(int count)
		{
			byte[] bytes = new byte[count];
			Array.Copy(_data, Position, bytes, 0, count);
			Position += count;
			return bytes;
		}

		public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }
		public string BVarChar() { return Unicode(Byte()); }
		public string UsVarChar() { return Unicode(UShort()); }

		/// <summary>Reads a TYPE_INFO.</summary>
		public TypeInfo TypeInfo()
		{
			TypeInfo t = new TypeInfo { Type = Byte() };
			switch (t.Type)
			{
				case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // guid, intn, bitn, floatn, moneyn, datetimen
				case 0x2F: case 0x27: case 0x2D: case 0x25: // char, varchar, binary, varbinary (short forms)
					t.MaxLength = Byte();
					break;
				case 0x37: case 0x3F: case 0x6A: case 0x6C: // decimal and numeric
					t.MaxLength = Byte();
					t.Precision = Byte();
					t.Scale = Byte();
					break;
				case 0x29: case 0x2A: case 0x2B: // time, datetime2, datetimeoffset
					t.Scale = Byte();
					break;
				case 0xA5: case 0xAD: // varbinary, binary
					t.MaxLength = UShort();
					break;
				case 0xA7: case 0xAF: case 0xE7: case 0xEF: // varchar, char, nvarchar, nchar
					t.MaxLength = UShort();
					Position += 5; // collation
					break;
				case 0x22: case 0x23: case 0x63: case 0x62: // image, text, ntext, sql_variant
					t.MaxLength = Int();
					if (t.Type == 0x23 || t.Type == 0x63) Position += 5;
					break;
				case 0xF1: // xml: schema collection, if any
					if (Byte() != 0)
					{
						BVarChar();
						BVarChar();
						UsVarChar();
					}
					break;
				case 0xF0: // CLR type: max length, database, schema, type name, assembly-qualified name
					t.MaxLength = UShort();
					BVarChar();
					BVarChar();
					BVarChar();
					UsVarChar();
					break;
				case 0xF3: // table-valued parameter: type name, columns, optional metadata, end
					BVarChar();
					BVarChar();
					BVarChar();
					ushort count = UShort();
					t.Columns = new TypeInfo[count == 0xFFFF ? 0 : count];
					for (int c = 0; c < t.Columns.Length; c++)
					{
						Position += 6; // user type, flags
						t.Columns[c] = TypeInfo();
						t.Columns[c].Name = BVarChar();
					}
					for (byte token = Byte(); token != 0; token = Byte())
					{
						Position += token == 0x10 ? UShort() * 2 : UShort() * 3; // unique key columns, or column ordering
					}
					break;
			}
			return t;
		}

		/// <summary>Reads a value of the type and gives it as a T-SQL literal. In a bulk load's rows, text and image values have a text pointer.</summary>
		public string Value(TypeInfo t, bool row = false)
		{
			if (t.Type == 0xF3) return TableValue(t);
			byte[] value;
			if (t.Plp)
			{
				ulong length = ULong();
				if (length == ulong.MaxValue) return "NULL";
				MemoryStream parts = new MemoryStream();
				for (int chunk = Int(); chunk != 0; chunk = Int()) parts.Write(Bytes(chunk), 0, chunk);
				value = parts.ToArray();
			}
			else
			{
				int length = Length(t, row);
				if (length < 0) return "NULL";
				value = Bytes(length);
			}
			return Literal(t, value);
		}

		/// <summary>The rows of a table-valued parameter, each in parentheses.</summary>
		private string TableValue(TypeInfo t)
		{
			StringBuilder rows = new StringBuilder("table");
			while (Byte() == 0x01)
			{
				rows.Append(" (").Append(string.Join(", ", t.Columns.Select(c => Value(c)))).Append(")");
			}
			return rows.ToString();
		}

		/// <summary>A value's length: its type's, else read before the value; -1 for NULL.</summary>
		private int Length(TypeInfo t, bool row)
		{
			int length = FixedLength(t.Type);
			if (length >= 0) return length;
			if (t.Type >= 0xA5) return (length = UShort()) == 0xFFFF ? -1 : length;
			if (t.Type == 0x22 || t.Type == 0x23 || t.Type == 0x63 || t.Type == 0x62)
			{
				if (row && t.Type != 0x62)
				{
					byte pointer = Byte(); // a text pointer's length, 0 for NULL
					if (pointer == 0) return -1;
					Position += pointer + 8; // the text pointer and a timestamp
				}
				return Int();
			}
			return (length = Byte()) == 0 ? -1 : length;
		}

		/// <summary>The length of a type that has no length in its value, or -1.</summary>
		private static int FixedLength(byte type)
		{
			switch (type)
			{
				case 0x1F: return 0; // null
				case 0x30: case 0x32: return 1; // tinyint, bit
				case 0x34: return 2; // smallint
				case 0x38: case 0x3B: case 0x3A: case 0x7A: return 4; // int, real, smalldatetime, smallmoney
				case 0x7F: case 0x3E: case 0x3D: case 0x3C: return 8; // bigint, float, datetime, money
				default: return -1;
			}
		}

		private static string Literal(TypeInfo t, byte[] v)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			switch (t.Type)
			{
				case 0x1F: return "NULL";
				case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26: case 0x68:
					return v.Length == 1 ? v[0].ToString(inv) : v.Length == 2 ? BitConverter.ToInt16(v, 0).ToString(inv)
						: v.Length == 4 ? BitConverter.ToInt32(v, 0).ToString(inv) : BitConverter.ToInt64(v, 0).ToString(inv);
				case 0x3B: case 0x3E: case 0x6D:
					return v.Length == 4 ? BitConverter.ToSingle(v, 0).ToString("R", inv) : BitConverter.ToDouble(v, 0).ToString("R", inv);
				case 0x3C: case 0x7A: case 0x6E:
					long money = v.Length == 4 ? BitConverter.ToInt32(v, 0) : ((long)BitConverter.ToInt32(v, 0) << 32) | BitConverter.ToUInt32(v, 4);
					return (money / 10000m).ToString(inv);
				case 0x37: case 0x3F: case 0x6A: case 0x6C:
					string digits = new BigInteger(v.Skip(1).Concat(new byte[] { 0 }).ToArray()).ToString(inv).PadLeft(t.Scale + 1, '0');
					if (t.Scale > 0) digits = digits.Insert(digits.Length - t.Scale, ".");
					return (v[0] == 0 ? "-" : "") + digits;
				case 0x3A: case 0x3D: case 0x6F:
					DateTime time = v.Length == 4
						? Day1900.AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
						: Day1900.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3));
					return "'" + time.ToString("yyyy-MM-ddTHH:mm:ss.fff", inv) + "'";
				case 0x28: case 0x29: case 0x2A: case 0x2B:
					return "'" + DateAndTime(t, v) + "'";
				case 0x24: return "'" + new Guid(v) + "'";
				case 0xE7: case 0xEF: case 0x63: case 0xF1: return "N'" + Encoding.Unicode.GetString(v).TrimStart('\uFEFF').Replace("'", "''") + "'";
				case 0xA7: case 0xAF: case 0x23: case 0x2F: case 0x27: return "'" + Encoding.GetEncoding(28591).GetString(v).Replace("'", "''") + "'";
				default: return "0x" + string.Concat(v.Select(b => b.ToString("X2", inv))); // binary, image, CLR types, sql_variant
			}
		}

		/// <summary>A date, time, datetime2 or datetimeoffset: time in units of ten to the minus scale seconds, then days since year 1, then the offset's minutes.</summary>
		private static string DateAndTime(TypeInfo t, byte[] v)
		{
			int timeLength = t.Type == 0x28 ? 0 : v.Length - (t.Type == 0x29 ? 0 : 3) - (t.Type == 0x2B ? 2 : 0);
			long units = 0;
			for (int i = timeLength - 1; i >= 0; i--) units = (units << 8) | v[i];
			TimeSpan timeOfDay = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - t.Scale));
			if (t.Type == 0x29) return timeOfDay.ToString("c", CultureInfo.InvariantCulture);
			DateTime date = Day0.AddDays(v[timeLength] | v[timeLength + 1] << 8 | v[timeLength + 2] << 16);
			if (t.Type == 0x28) return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			string text = (date + timeOfDay).ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture);
			if (t.Type == 0x2A) return text;
			short offset = BitConverter.ToInt16(v, v.Length - 2);
			return new DateTimeOffset(date + timeOfDay + TimeSpan.FromMinutes(offset), TimeSpan.FromMinutes(offset)).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>What the tokens the server writes share.</summary>
	public static class Tds
	{
		/// <summary>The server's collation, SQL_Latin1_General_CP1_CI_AS: locale 0x409, its flags and sort order 52.</summary>
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		public static void WriteBVarChar(BinaryWriter w, string text)
		{
			w.Write((byte)text.Length);
			w.Write(Encoding.Unicode.GetBytes(text));
		}

		public static void WriteUsVarChar(BinaryWriter w, string text)
		{
			w.Write((ushort)text.Length);
			w.Write(Encoding.Unicode.GetBytes(text));
		}
	}
}
