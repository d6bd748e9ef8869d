/*
 * Converts a debugger symbol's raw bytes to and from text a user types, choosing the conversion by
 * the SQL type in the symbol's st field. SetValue parses text into the byte array Value, sets cb
 * to the number of meaningful bytes and clears the null flag, returning false when the text does
 * not fit the type. GetValue, exposed through the Value property, turns those bytes back into
 * text. GetValue writes binary as 0x hex, strings inside single quotes and datetimes with a
 * trailing .mmm, which are the forms SetValue's matching cases read. All state is the one wrapped
 * m_info, and writes to Value land in the byte array the constructor received.
 */
using System;
using System.Data.SqlTypes;
using System.Text;
using SDICLNTLib;

namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	/// <summary>
	/// This is the class that wraps the SDICLNTLib._tagMIDL_SYMINFO structure 
	/// </summary>
	internal  sealed class SymInfoWrapper
	{
		/// <summary>
		/// The only state: SetValue writes its Value bytes, cb and bNULL, GetValue reads them, and
		/// st, cbPrec and cbScale come from the caller and are only read.
		/// </summary>
		private _tagMIDL_SYMINFO m_info;

		#region public properties

		/// <summary>
		/// Hands back the wrapped symbol with whatever cb, bNULL and Value bytes SetValue last
		/// wrote.
		/// </summary>
		public _tagMIDL_SYMINFO Info
		{
			get{return this.m_info;}
		}

		/// <summary>
		/// Stored as the integer bNULL, 1 for null and 0 otherwise. SetValue clears it on every
		/// successful parse and sets it for the text NULL.
		/// </summary>
		public bool NULL
		{
			get { return this.m_info.bNULL == 1;}
			set
			{
				this.m_info.bNULL = value ? 1 : 0;
			}
		}

		/// <summary>
		/// Text form of the current bytes, rebuilt by GetValue on each read.
		/// </summary>
		public String Value
		{
			get{ return this.GetValue();}
		}


		#endregion



		#region ctor
		/// <summary>
		/// Keeps the passed symbol as is, so its Value array is the one every later SetValue writes
		/// into.
		/// </summary>
		public SymInfoWrapper(_tagMIDL_SYMINFO info)
		{
			this.m_info = info;
		}
		#endregion

		#region public methods
		/// <summary>
		/// Returns true only when the text was accepted. On a false return the bytes may already be
		/// partly overwritten, because several cases write Value before a later step throws and the
		/// catch falls through to return false. Types with no case here always give false.
		/// </summary>
		public bool SetValue(String NewValue)
		{
			// Any casing of NULL only sets the null flag and leaves Value and cb untouched.
			if(NewValue.ToUpper() != "NULL")
			{
			switch (this.m_info.st)
			{
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_INT:
					try 
					{
						// Surrounding spaces are trimmed. Text that is not a whole int, or lies
						// outside the int range, throws and falls to return false.
						int m= int.Parse(NewValue.Trim());
						this.SetM_infoValueArray(SQLTypesConvert.IntToFourByte(m));
						this.NULL = false;
						this.m_info.cb =  4;
						return true;
					}
					catch{}
					break;
				// Char and binary symbols are set only from 0x-prefixed hex. Any other text breaks
				// to false.
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_CHAR:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BINARY:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_VARBINARY:
					//it is most likely a varbinary hex value.. starts with 0x
					if (NewValue.Length > 1 && NewValue[0] == '0' && NewValue[1].ToString().ToLower() =="x")
					{
						try 
						{
							string s = NewValue.Substring(2);
							// An odd digit count gets a leading zero, so 0xABC becomes 0A BC and
							// gives two bytes. cb is capped at Value.Length, so extra digits are
							// dropped. A bare 0x gives cb 0 and still returns true.
							s = (s.Length%2 == 1 ? "0" : string.Empty) + s;
							this.m_info.cb = (uint)((s.Length/2 < this.m_info.Value.Length)?s.Length/2:this.m_info.Value.Length);
							for (int i =0; i < this.m_info.cb;i++)
							{
								this.m_info.Value[i] = (s.Length >= i*2+2)? SQLTypesConvert.HexStringToByte(s.Substring(i*2,2)):(byte)0;
							}
							this.NULL = false;
							return true;
						}
						catch
						{
						}
						break;
					}
					
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BIT:
					// Only the first character of the trimmed text counts: "10" stores 1, while
					// "true" or an empty string returns false.
					string v = NewValue.Trim();
					
					if (v.Length > 0)
					{
						bool valueSet  = false;
						if ( v[0] == '0')
						{
							this.m_info.Value[0] = 0;
							valueSet = true;
						}
						else if(v[0] == '1')
						{
							this.m_info.Value[0] = 1;
							valueSet = true;
						}
					
						if (!valueSet)
							break;
						
						this.NULL = false;
						// cb is always 1 for this type
						this.m_info.cb = 1;
						return true;
					}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_VARCHAR:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NVARCHAR:
					// The text must hold at least two single quotes. Only what lies between the
					// first and the last one is kept, so "'it's'" stores it's.
					NewValue = this.ValidateTextString(NewValue);
					if (NewValue == null)
						return false;
					
					// Each char is cast to one byte, which keeps only its low 8 bits. The length
					// is capped at Value.Length, so "'hi'" gives cb 2 with bytes 104 and 105.
					this.m_info.cb = (uint)((NewValue.Length < this.m_info.Value.Length) ? NewValue.Length : this.m_info.Value.Length);
					for (int i=0; i < this.m_info.cb; i++)
					{
						this.m_info.Value[i] = (byte)NewValue[i];
					}
					this.NULL = false;
					return true;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_DATETIME:
					try
					{
						// Text that does not parse whole, such as GetValue's form with the
						// milliseconds after the time, has the text after the last '.' parsed as
						// milliseconds apart from the rest of the date.
						DateTime whole;
						bool haveMilliSecs = NewValue.LastIndexOf(".") > 0 && !DateTime.TryParse(NewValue, out whole);
						string millisecs = string.Empty;

						if (haveMilliSecs)
						{
							// If any character after the last dot is not a digit, the text is
							// parsed whole by DateTime.Parse instead.
							millisecs = NewValue.Substring(NewValue.LastIndexOf(".") + 1).TrimEnd();

							foreach (char c in millisecs)
							{
								if (c < '0' || c > '9')
								{
									haveMilliSecs = false;
									break;
								}
							}
						}


						string workingValue = haveMilliSecs ? NewValue.Substring(0, NewValue.LastIndexOf("."))	 : NewValue;

						DateTime dt = DateTime.Parse(workingValue);
						int ms = 0;
						if (haveMilliSecs)
						{
							try
							{
								// The digits are read as a whole number of milliseconds after
								// cutting to three, so .1234 adds 123 ms and .5 adds 5 ms. If that
								// parse fails, the date keeps no milliseconds.
								if (millisecs.Length > 3)
								{
									millisecs = millisecs.Substring(0,3);
								}

								ms = int.Parse(millisecs);
								dt = dt.AddMilliseconds(ms);
							}
							catch{}
						}
						// SqlDateTime throws for dates outside its range, which ends in return
						// false. It also rounds the time to its own tick precision.
						System.Data.SqlTypes.SqlDateTime st = new SqlDateTime(dt);
						// Layout is time ticks in bytes 0 to 3 and day ticks in bytes 4 to 7, the
						// same order GetValue reads them back.
						byte[] ticks = SQLTypesConvert.IntToFourByte(st.TimeTicks);
						byte[] days  = SQLTypesConvert.IntToFourByte(st.DayTicks);
						this.SetM_infoValueArray(ticks);
						this.m_info.Value[4] = days[0];
						this.m_info.Value[5] = days[1];
						this.m_info.Value[6] = days[2];
						this.m_info.Value[7] = days[3];
						this.NULL = false;
						this.m_info.cb = 2*4;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SMALLDATETIME:
					try 
					{
						System.DateTime dt = System.DateTime.Parse(NewValue);
						System.Data.SqlTypes.SqlDateTime st = new SqlDateTime(dt);
						// The result is stored as minutes since midnight in bytes 0 and 1 and days
						// since the code's base date in bytes 2 and 3. Seconds are dropped, not
						// rounded, so a time of 13:45:50 stores 825 minutes.
						TimeSpan t = st.Value - new System.DateTime(1900,1,1);
						this.SetM_infoValueArray(SQLTypesConvert.ShortToTwoByte((short)(t.Minutes + t.Hours*60)));
						byte[] days = SQLTypesConvert.ShortToTwoByte((short)t.Days);
						this.m_info.Value[2] = days[0];
						this.m_info.Value[3] = days[1];
						this.NULL = false;
						this.m_info.cb =  2*2;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_DECIMAL:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NUMERIC:
					try
					{
						decimal dec = decimal.Parse(NewValue.Trim());
						// The integer part may have at most cbPrec minus cbScale digits. With
						// precision 5 and scale 2, 123.456 passes and 1234.5 returns false.
						if(System.Math.Abs(decimal.Truncate(dec)).ToString().Length <= this.m_info.cbPrec-this.m_info.cbScale)
						{
							// decimal.Round uses banker's rounding by default, so with scale 2,
							// 123.456 becomes 123.46 and 1.005 becomes 1.00.
							dec = decimal.Round(dec,(int)this.m_info.cbScale);
							byte[] barray = SQLTypesConvert.DecimalToByteArray(dec,this.m_info.cbPrec,this.m_info.cbScale);
							this.SetM_infoValueArray(barray);
							this.NULL = false;
							this.m_info.cb = (uint)barray.Length;
							return true;
						}
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_REAL:
					try
					{
						float f = float.Parse(NewValue.Trim());
						// BitConverter bytes in machine order. GetValue reads them back through a
						// raw memory copy, so the layout matches.
						this.SetM_infoValueArray(System.BitConverter.GetBytes(f));
						this.NULL = false;
						this.m_info.cb = 4;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_FLOAT:
					try
					{
						double d = double.Parse(NewValue.Trim());
						this.SetM_infoValueArray(System.BitConverter.GetBytes(d));
						this.NULL = false;
						this.m_info.cb = 8;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_UNIQUEID:
					try
					{
						string s;
						byte[] barray;
                        s = string.Empty;
						NewValue = NewValue.Trim();
						// Only the 36-character hyphenated form is accepted. The hyphen positions
						// are skipped without being checked.
						if (NewValue.Length == 36)
						{
							// 1st
							//'4B08B4BA-E946-436B-AB33-9026A8C8AC8C'
							s=NewValue.Substring(0, 8);
							// The first group of eight hex digits is stored as a 4-byte unsigned
							// value in BitConverter order.
							this.SetM_infoValueArray(System.BitConverter.GetBytes(System.UInt32.Parse(s, System.Globalization.NumberStyles.HexNumber)));

							//2nd
							s=NewValue.Substring(9,4);
							// The second and third groups are parsed as Int32, and only the two
							// low bytes are kept. For example, 436B goes into bytes 6 and 7 as 6B,
							// 43 on a little-endian machine.
							barray = System.BitConverter.GetBytes(System.Int32.Parse(s, System.Globalization.NumberStyles.HexNumber));

							this.m_info.Value[4]=barray[0];
							this.m_info.Value[5]=barray[1];

							//3rd
							s=NewValue.Substring(14,4);
							barray = System.BitConverter.GetBytes(System.Int32.Parse(s, System.Globalization.NumberStyles.HexNumber));

							this.m_info.Value[6]=barray[0];
							this.m_info.Value[7]=barray[1];

							//4th
							s=NewValue.Substring(19,2);
							// Each hex pair in the last two groups is parsed alone and only its
							// low byte is kept, so bytes 8 to 15 follow the text order.
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[8]=barray[0];

							s=NewValue.Substring(21,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[9]=barray[0];

							//5th
							s=NewValue.Substring(24,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[10]=barray[0];

							s=NewValue.Substring(26,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[11]=barray[0];

							s=NewValue.Substring(28,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[12]=barray[0];

							s=NewValue.Substring(30,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[13]=barray[0];

							s=NewValue.Substring(32,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[14]=barray[0];

							s=NewValue.Substring(34,2);
							barray = System.BitConverter.GetBytes(System.Int16.Parse(s, System.Globalization.NumberStyles.HexNumber));
							this.m_info.Value[15]=barray[0];

							this.NULL = false;
							this.m_info.cb = 16;
							return true;
						}
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BIGINT:
					try
					{
						// Values outside the long range throw, and the method returns false.
						long l = long.Parse(NewValue.Trim());
						this.SetM_infoValueArray(BitConverter.GetBytes(l));
						this.NULL = false;
						this.m_info.cb = 8;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_MONEY:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_MONEY4:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_UMONEY:
					try
					{
						// currency format!
						decimal dec = decimal.Parse(NewValue.Trim(), System.Globalization.NumberStyles.Currency);
						// Parentheses or a minus sign in the currency text give a negative value.
						// That throws into the catch and returns false.
						if (dec < System.Decimal.Zero) 
							throw new Exception("Negative value not allowed here");   // several things could go wrong here, different sqltypes are converted here....

						dec = decimal.Round(dec,(int)this.m_info.cbScale);
						byte[] barray = SQLTypesConvert.UnsignedDecimalToByteArray(dec,this.m_info.cbPrec,this.m_info.cbScale);
						this.SetM_infoValueArray(barray);
						// cb is not reassigned in this case. Bytes from the end of the converted
						// array up to the existing cb are zeroed, so that earlier content does not
						// remain.
						for (int i = barray.Length; i < this.m_info.cb; i++) 
						{
							this.m_info.Value[i] = 0;
						}
						this.NULL = false;
						return true;
					}
					catch
					{
					}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SSTRING:
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_WSTRING:
					byte[] bytes;
					try
					{
						NewValue = this.ValidateTextString(NewValue);
						if (NewValue == null)
							return false;

						// Each char takes two bytes, so "'ab'" gives cb 4. The cap at Value.Length
						// can cut the text, and only cb/2 whole chars are written.
						this.m_info.cb = (uint)((NewValue.Length*2 < this.m_info.Value.Length) ? 
							NewValue.Length*2 : this.m_info.Value.Length);
						for (int i=0; i < (this.m_info.cb/2);i++)
						{
							bytes = BitConverter.GetBytes(NewValue[i]);
							this.m_info.Value[i*2]=bytes[0];
							this.m_info.Value[i*2+1]=bytes[1];
						}
						this.NULL = false;
						return true;
					}
					catch
					{
					}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLSMALLINT:
					try
					{
						// Outside -32768 to 32767 the parse throws and the method returns false.
						short si = short.Parse(NewValue.Trim());
						this.SetM_infoValueArray(BitConverter.GetBytes(si));
						this.NULL = false;
						this.m_info.cb = 2;
						return true;
					}
					catch{}
					break;
				case __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLTINYINT:
					try
					{
						// Only 0 to 255 parses. For example, 256 throws and the method returns
						// false.
						this.m_info.Value[0]=byte.Parse(NewValue.Trim());
						this.NULL = false;
						this.m_info.cb = 1;
						return true;
					}
					catch
					{}
					break;
			}
			}
			else
			{
				this.NULL = true;
				return true;
			}
			// Reached when a case breaks after a failed or rejected parse, or when st matches no
			// case.
			return false;

		}			
		/// <summary>
		/// Any nonzero bNULL reads as NULL. Each type branch decodes the byte layout its SetValue
		/// case writes.
		/// </summary>
		private string GetValue()
		{
			_tagMIDL_SYMINFO info = this.m_info;
			string sResult=string.Empty;
			if (info.bNULL == 0)
			{
                if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_INT)
                {
                    int i = SQLTypesConvert.FourByteToInt(info.Value);
                    sResult = i.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BINARY 
					|| info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_VARBINARY 
					|| info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_CHAR
					|| info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLBINARY)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("0x");
					// Never reads past cb or past the array, so cb 3 gives 0x followed by six hex
					// digits.
					for (int i=0; i < info.cb && i < info.Value.Length; i++)
					{
						sb.Append(SQLTypesConvert.ByteToHexString(info.Value[i]));
					}
					sResult = sb.ToString();
				}
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BIT)
                {
                    sResult = info.Value[0].ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_VARCHAR || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLCHAR
					|| info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NVARCHAR)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append('\'');
					// One byte per char, wrapped in quotes, which ValidateTextString strips when
					// the text is fed back to SetValue.
					for (int i=0; i < info.cb && i < info.Value.Length; i++)
					{
						sb.Append((char)info.Value[i]);
					}
					sb.Append('\'');
					sResult = sb.ToString();
				}
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_DATETIME)
                {
                    // Day ticks come from bytes 4 to 7 and time ticks from bytes 0 to 3, which is
                    // the order the SqlDateTime(dayTicks, timeTicks) constructor takes them.
                    int i = SQLTypesConvert.FourByteToInt(new byte[] { info.Value[4], info.Value[5], info.Value[6], info.Value[7] });
                    int j = SQLTypesConvert.FourByteToInt(info.Value);
                    System.Data.SqlTypes.SqlDateTime dt = new SqlDateTime			(i, j);
                    // The culture's default ToString omits milliseconds, so they are appended as
                    // three digits after a dot, which SetValue splits off again.
                    sResult = string.Format("{0}.{1}",dt.Value.ToString(),dt.Value.Millisecond.ToString("000"));
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SMALLDATETIME)
                {
                    // Days are read from bytes 2 and 3 and minutes from bytes 0 and 1, then both
                    // are added to the same base date SetValue subtracted.
                    int days = SQLTypesConvert.TwoByteToUnsignedShort(new byte[] { info.Value[2], info.Value[3] });
                    int minutes = SQLTypesConvert.TwoByteToUnsignedShort(info.Value);
                    System.DateTime dt = new System.DateTime(1900, 1, 1);
                    dt = dt.AddDays(days);
                    dt = dt.AddMinutes(minutes);
                    sResult = dt.ToString();

                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_DECIMAL || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NUMERIC)
                {
                    // cb, precision and scale tell the converter how many bytes to read and where
                    // the decimal point goes.
                    decimal dc = SQLTypesConvert.ByteArrayToDecimal(info.Value, (int)info.cb, info.cbPrec, info.cbScale);
                    sResult = dc.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_REAL)
                {
                    // The four bytes go through unmanaged memory to be reinterpreted as a float.
                    // The block is freed before the result is formatted.
                    int iSize = 4;
                    System.IntPtr iMem = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(iSize);
                    System.Runtime.InteropServices.Marshal.Copy(info.Value, 0, iMem, iSize);
                    float fResult = (float)System.Runtime.InteropServices.Marshal.PtrToStructure(iMem, typeof(float));
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(iMem);
                    sResult = fResult.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_FLOAT)
                {
                    int iSize = 8;
                    System.IntPtr iMem = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(iSize);
                    System.Runtime.InteropServices.Marshal.Copy(info.Value, 0, iMem, iSize);
                    double dResult = (double)System.Runtime.InteropServices.Marshal.PtrToStructure(iMem, typeof(double));
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(iMem);
                    sResult = dResult.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_UNIQUEID)
                {
                    // Groups one to three go through the DWord and Word helpers, while groups four
                    // and five are written byte by byte in stored order.
                    string s = string.Empty;

                    //1st
                    s += SQLTypesConvert.DWordToHexString(info.Value);
                    s += "-";

                    //2nd
                    s += SQLTypesConvert.WordToHexString(new byte[] { info.Value[4], 
                                                                info.Value[5] });
                    s += "-";

                    //3rd
                    s += SQLTypesConvert.WordToHexString(new byte[] { info.Value[6], 
                                                                info.Value[7] });
                    s += "-";

                    //4th
                    s += SQLTypesConvert.ByteToHexString(info.Value[8]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[9]);
                    s += "-";

                    //5th
                    s += SQLTypesConvert.ByteToHexString(info.Value[10]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[11]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[12]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[13]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[14]);
                    s += SQLTypesConvert.ByteToHexString(info.Value[15]);

                    sResult = s.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_BIGINT)
                {
                    int iSize = 8;
                    System.IntPtr iMem = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(iSize);
                    System.Runtime.InteropServices.Marshal.Copy(info.Value, 0, iMem, iSize);
                    long lResult = (long)System.Runtime.InteropServices.Marshal.PtrToStructure(iMem, typeof(long));
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(iMem);
                    sResult = lResult.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_MONEY || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_MONEY4 || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_UMONEY)
                {
                    decimal dc = SQLTypesConvert.ByteArrayToUnsignedDecimal(info.Value, (int)info.cb, info.cbPrec, info.cbScale);
                    // The {0:C} format uses the current culture's currency style, which SetValue's
                    // Currency parse reads back.
                    sResult = string.Format("{0:C}", dc);
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SSTRING || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_WSTRING || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NSTRING || info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_NTEXT) 
				{
					//supports SQLText content
					StringBuilder sb = new StringBuilder();
					sb.Append('N');
					sb.Append('\'');
					// Only the first 256 bytes are shown, which is 128 chars. The leading N goes
					// outside the quotes that SetValue later strips.
					uint iLimit= info.cb >= 256 ? 256 : info.cb ;
                    
					for(int i=0; i < iLimit; i += 2) 
					{
						sb.Append(SQLTypesConvert.TwoByteToChar(new byte[] { info.Value[i],info.Value[i+1] }));
					}
					sb.Append('\'');
                    sResult = sb.ToString();
				}
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLSMALLINT)
                {
                    short iResult = SQLTypesConvert.TwoByteToShort(new byte[] { info.Value[0],info.Value[1] });
                    sResult = iResult.ToString();
                }
                else if (info.st == __MIDL___MIDL_itf_sdiclnt_0000_0002.SQL_SQLTINYINT)
                {
                    byte iResult = info.Value[0];
                    sResult = iResult.ToString();
                }
                else
                {
                    // Types with no branch give this text, while a null symbol gives NULL before
                    // any type is checked.
                    sResult += "Type is unknown";
                }
			}
			else
			{
				sResult="NULL";
			}
			return sResult;
		}

		/// <summary>
		/// Returns null when there are fewer than two quotes. For example, "'a'b'" returns a'b,
		/// because quotes inside the outer pair are kept.
		/// </summary>
		private string ValidateTextString(string Value)
		{
			int index1 = Value.IndexOf('\'');
			int index2 = Value.LastIndexOf('\'');
			if (index2 == -1 || index1 == -1 || index2 == index1)
			{
				return null;
			}
			Value = Value.Substring(index1 + 1, index2 - index1 - 1);
			return Value;
		}
		#endregion
		#region private methods
		/// <summary>
		/// Overwrites Value from index 0 for the length of the source only, so later bytes keep old
		/// content. A source longer than Value throws, and SetValue's catch turns that into false.
		/// </summary>
		private void SetM_infoValueArray(byte[] value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				this.m_info.Value[i] = value[i];
			}
		}
		#endregion
	}
}
