// Stand-in for SQL Server (see Program.cs): one answer file, read from its plain text and written as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace TdsServer
{
	/// <summary>An answer: the expression a statement must match, then result sets, or an error raised instead.</summary>
	public sealed class Answer
	{
		private static readonly Regex ErrorLine = new Regex(@"^error\s+(\d+)\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase);
		private static readonly Regex RowsLine = new Regex(@"^rows\s+(\d+)$", RegexOptions.IgnoreCase);
		private static readonly Regex TableLine = new Regex(@"^table\s+(\S+)((?:\s+\S+)*)$", RegexOptions.IgnoreCase);
		private static readonly Regex TypeName = new Regex(@"^(\w+)(?:\((\d+)\s*,\s*(\d+)\))?$");
		private static readonly string[] Types = { "int", "bigint", "smallint", "tinyint", "bit", "decimal", "float", "real", "nvarchar", "datetime", "uniqueidentifier", "varbinary", "timestamp" };

		public string Name { get; private set; }
		public Regex Pattern { get; private set; }
		public List<ResultSet> ResultSets { get; } = new List<ResultSet>();
		public int ErrorNumber { get; private set; }
		public byte ErrorClass { get; private set; }
		public string ErrorMessage { get; private set; }
		/// <summary>The rows a statement that changes rows (not a SELECT) changed; -1 when not given.</summary>
		public long RowsAffected { get; private set; } = -1;

		/// <summary>Reads an answer file's text; a mistake in it throws a FormatException naming the line.</summary>
		public Answer(string name, string text)
		{
			Name = name;
			string[] lines = text.Replace("\r", "").Split('\n');
			Pattern = new Regex(lines[0], RegexOptions.IgnoreCase | RegexOptions.Singleline);
			ResultSet set = null;
			Match baseTable = null;
			for (int i = 1; i < lines.Length; i++)
			{
				string line = lines[i];
				try
				{
					Match error = ErrorLine.Match(line), rows = RowsLine.Match(line), table = TableLine.Match(line);
					if (line.Trim().Length == 0)
					{
						set = null;
						baseTable = null;
					}
					else if (set == null && ErrorMessage == null && table.Success)
					{
						baseTable = table;
					}
					else if (set == null && ErrorMessage == null && rows.Success)
					{
						RowsAffected = long.Parse(rows.Groups[1].Value, CultureInfo.InvariantCulture);
					}
					else if (set == null && ErrorMessage == null && error.Success)
					{
						ErrorNumber = int.Parse(error.Groups[1].Value, CultureInfo.InvariantCulture);
						ErrorClass = byte.Parse(error.Groups[2].Value, CultureInfo.InvariantCulture);
						ErrorMessage = error.Groups[3].Value;
					}
					else if (ErrorMessage != null)
					{
						throw new FormatException("nothing may follow the error");
					}
					else if (set == null)
					{
						ResultSets.Add(set = new ResultSet(line.Split('\t').Select(ParseColumn).ToArray()));
						if (baseTable != null)
						{
							set.BaseTable = baseTable.Groups[1].Value.Split('.');
							set.Keys = baseTable.Groups[2].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					else
					{
						string[] cells = line.Split('\t');
						if (cells.Length != set.Columns.Length) throw new FormatException(set.Columns.Length + " values expected, " + cells.Length + " found");
						set.Rows.Add(cells.Select((cell, c) => cell == "NULL" ? null : set.Columns[c].Encode(cell)).ToArray());
					}
				}
				catch (Exception ex) when (ex is FormatException || ex is OverflowException)
				{
					throw new FormatException(name + ", line " + (i + 1) + ": " + ex.Message, ex);
				}
			}
		}

		private static Column ParseColumn(string header)
		{
			header = header.Trim();
			int space = header.LastIndexOf(' ');
			Match type = TypeName.Match(header.Substring(space + 1).ToLowerInvariant());
			if (!type.Success || !Types.Contains(type.Groups[1].Value)) throw new FormatException("unknown type in '" + header + "'");
			Column column = new Column { Name = space < 0 ? "" : header.Substring(0, space).Trim(), Type = type.Groups[1].Value };
			if (type.Groups[2].Success)
			{
				column.Precision = byte.Parse(type.Groups[2].Value, CultureInfo.InvariantCulture);
				column.Scale = byte.Parse(type.Groups[3].Value, CultureInfo.InvariantCulture);
			}
			return column;
		}

		/// <summary>The answers of a folder's *.txt files, in the order of their names.</summary>
		public static IEnumerable<Answer> Load(string folder)
		{
			return Directory.GetFiles(folder, "*.txt").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal)
				.Select(f => new Answer(Path.GetFileName(f), File.ReadAllText(f)));
		}
	}

	/// <summary>A result set: its columns and its rows, each value already in its TDS form (null for NULL).</summary>
	public sealed class ResultSet
	{
		public ResultSet(Column[] columns)
		{
			Columns = columns;
		}

		public Column[] Columns { get; }
		public List<byte[][]> Rows { get; } = new List<byte[][]>();
		/// <summary>The table the columns are read from (its name's parts) and its key columns, as browse mode tells them; or null.</summary>
		public string[] BaseTable { get; set; }
		public string[] Keys { get; set; }

		/// <summary>Writes COLMETADATA and a ROW token a row.</summary>
		public void Write(BinaryWriter w)
		{
			// A column with a value longer than 8000 bytes is sent as nvarchar(max) or varbinary(max).
			bool[] plp = Columns.Select((column, c) => Rows.Any(r => r[c] != null && r[c].Length > 8000)).ToArray();
			w.Write((byte)0x81);
			w.Write((ushort)Columns.Length);
			for (int c = 0; c < Columns.Length; c++)
			{
				w.Write(Columns[c].Type == "timestamp" ? 80u : 0u); // user type: 80 marks a binary(8) as a timestamp
				w.Write((ushort)0x0009); // nullable; updatability unknown (not read-only), as a server tells of a table's columns
				Columns[c].WriteTypeInfo(w, plp[c]);
				Tds.WriteBVarChar(w, Columns[c].Name);
			}
			if (BaseTable != null)
			{
				// TABNAME: the one table; COLINFO: each column of it, its keys marked
				MemoryStream names = new MemoryStream(), info = new MemoryStream();
				BinaryWriter namesWriter = new BinaryWriter(names, Encoding.Unicode), infoWriter = new BinaryWriter(info);
				namesWriter.Write((byte)BaseTable.Length);
				foreach (string part in BaseTable) Tds.WriteUsVarChar(namesWriter, part);
				for (int c = 0; c < Columns.Length; c++)
				{
					infoWriter.Write(new[] { (byte)(c + 1), (byte)1, (byte)(Keys.Contains(Columns[c].Name) ? 0x08 : 0) });
				}
				w.Write((byte)0xA4);
				w.Write((ushort)names.Length);
				w.Write(names.ToArray());
				w.Write((byte)0xA5);
				w.Write((ushort)info.Length);
				w.Write(info.ToArray());
			}
			foreach (byte[][] row in Rows)
			{
				w.Write((byte)0xD1);
				for (int c = 0; c < Columns.Length; c++)
				{
					Columns[c].WriteValue(w, row[c], plp[c]);
				}
			}
		}
	}

	/// <summary>A column of an answer's result set: name, type (the answer format's names) and a decimal's precision and scale.</summary>
	public sealed class Column
	{
		public string Name;
		public string Type;
		public byte Precision = 18;
		public byte Scale;

		private static readonly Regex Escape = new Regex(@"\\[nt\\]");

		/// <summary>Whether the type's values are sent with a USHORT length (and as PLP when long).</summary>
		private bool Long { get { return Type == "nvarchar" || Type == "varbinary" || Type == "timestamp"; } }

		/// <summary>The value of a cell, as the bytes of its type (without their length).</summary>
		public byte[] Encode(string text)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			switch (Type)
			{
				case "int": return BitConverter.GetBytes(int.Parse(text, inv));
				case "bigint": return BitConverter.GetBytes(long.Parse(text, inv));
				case "smallint": return BitConverter.GetBytes(short.Parse(text, inv));
				case "tinyint": return new[] { byte.Parse(text, inv) };
				case "bit": return new[] { text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) ? (byte)1 : (byte)0 };
				case "float": return BitConverter.GetBytes(double.Parse(text, inv));
				case "real": return BitConverter.GetBytes(float.Parse(text, inv));
				case "uniqueidentifier": return Guid.Parse(text).ToByteArray();
				case "nvarchar": return Encoding.Unicode.GetBytes(Escape.Replace(text, m => m.Value == @"\n" ? "\n" : m.Value == @"\t" ? "\t" : @"\"));
				case "timestamp":
				case "varbinary":
					if (!text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) throw new FormatException("varbinary values start with 0x");
					return Enumerable.Range(0, (text.Length - 2) / 2).Select(i => byte.Parse(text.Substring(2 + i * 2, 2), NumberStyles.HexNumber)).ToArray();
				case "datetime":
					DateTime time = DateTime.Parse(text, inv);
					byte[] value = new byte[8];
					BitConverter.GetBytes((time.Date - new DateTime(1900, 1, 1)).Days).CopyTo(value, 0);
					BitConverter.GetBytes((uint)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3)).CopyTo(value, 4);
					return value;
				default: // decimal: sign, then the value times ten to the scale as a 16-byte integer
					BigInteger scaled = new BigInteger(decimal.Round(decimal.Parse(text, NumberStyles.Float, inv) * (decimal)Math.Pow(10, Scale)));
					byte[] number = new byte[17];
					number[0] = (byte)(scaled.Sign < 0 ? 0 : 1);
					BigInteger.Abs(scaled).ToByteArray().Take(16).ToArray().CopyTo(number, 1);
					return number;
			}
		}

		public void WriteTypeInfo(BinaryWriter w, bool plp)
		{
			switch (Type)
			{
				case "int": w.Write(new byte[] { 0x26, 4 }); break;
				case "bigint": w.Write(new byte[] { 0x26, 8 }); break;
				case "smallint": w.Write(new byte[] { 0x26, 2 }); break;
				case "tinyint": w.Write(new byte[] { 0x26, 1 }); break;
				case "bit": w.Write(new byte[] { 0x68, 1 }); break;
				case "float": w.Write(new byte[] { 0x6D, 8 }); break;
				case "real": w.Write(new byte[] { 0x6D, 4 }); break;
				case "datetime": w.Write(new byte[] { 0x6F, 8 }); break;
				case "uniqueidentifier": w.Write(new byte[] { 0x24, 16 }); break;
				case "decimal": w.Write(new byte[] { 0x6A, 17, Precision, Scale }); break;
				case "timestamp": w.Write((byte)0xAD); w.Write((ushort)8); break; // binary(8)
				case "varbinary":
					w.Write((byte)0xA5);
					w.Write(plp ? (ushort)0xFFFF : (ushort)8000);
					break;
				default: // nvarchar
					w.Write((byte)0xE7);
					w.Write(plp ? (ushort)0xFFFF : (ushort)8000);
					w.Write(Tds.Collation);
					break;
			}
		}

		public void WriteValue(BinaryWriter w, byte[] value, bool plp)
		{
			if (!Long)
			{
				w.Write((byte)(value == null ? 0 : value.Length));
			}
			else if (!plp)
			{
				w.Write(value == null ? (ushort)0xFFFF : (ushort)value.Length);
			}
			else
			{
				w.Write(value == null ? ulong.MaxValue : (ulong)value.LongLength);
				if (value == null) return;
				if (value.Length > 0)
				{
					w.Write(value.Length); // one chunk
					w.Write(value);
				}
				w.Write(0); // the terminator
				return;
			}
			if (value != null) w.Write(value);
		}
	}
}
