namespace Quest.Toad.SqlServer.Debugger.SQL2k.SupportClasses
{
	using System;
	using System.Collections;
	using System.Windows.Forms;


	/// <summary>
	///  translates the types sent by the server into meaningful data for the UI
	/// </summary>
	internal sealed class SQLTypesConvert
	{
		#region Constructor
		public SQLTypesConvert()
		{

		}
		#endregion

		#region Convert From Bytes

		/// <summary>
		/// Takes 4 bytes and converts it into an Int
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static int FourByteToInt( byte[] bytes )
		{
			// Bytes are read little-endian: bytes[0] is the least significant. For
			// {0x01,0x02,0x00,0x00} the result is 1 + 2*256 = 513. At least 4 bytes are required,
			// and only the first 4 are used.
			int result = 0;
			int  RadixTwo = 1;
			for (int ByteNum = 0;ByteNum < 4;ByteNum++)
			{
				// With bytes[3] at 0x80 or above, the last product overflows into the sign bit in
				// an unchecked context, so {0,0,0,0x80} gives int.MinValue.
				result	= result + (RadixTwo * bytes[ByteNum]);
				RadixTwo	= RadixTwo * 256;
			}
			return result;
		}

		/// <summary>
		///  Converts the int into an array of 4 bytes
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		public static byte[] IntToFourByte( int Value )
		{
			// The output is little-endian, so IntToFourByte(513) is {0x01,0x02,0x00,0x00} and
			// FourByteToInt reverses it.
			byte[] retval =
				new Byte[]{
							  (byte)(Value & 0x000000FF), // right most byte
							  (byte)((Value & 0x0000FF00)>>8),  //2nd rightmost byte
							  (byte)((Value & 0x00FF0000)>>16), //2nd leftmost byte
							  (byte)((Value & 0xFF000000)>>24) //left-most byte 
						  };

			return retval;
		}


		/// <summary>
		/// Takes 2 bytes and returns a short
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static short TwoByteToShort( byte[] bytes )
		{
			// This is little-endian like FourByteToInt and needs at least 2 bytes. On the second
			// pass the product wraps to a negative short when bytes[1] is 0x80 or above, so
			// {0xFF,0xFF} gives -1.
			short result = 0;
			short  RadixTwo = 1;
			for (int ByteNum = 0;ByteNum < 2;ByteNum++)
			{
				result = (short)(result + (short)(RadixTwo * bytes[ByteNum]));
				RadixTwo = (short)(RadixTwo * 256);
			}
			return result;
		}

		/// <summary>
		/// Takes 2 bytes and returns an unsigned short
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static ushort TwoByteToUnsignedShort( byte[] bytes )
		{
			// RadixTwo is a short, but each product is cast to ushort, so {0xFF,0xFF} gives 65535
			// instead of -1.
			ushort result = 0;
			short  RadixTwo = 1;
			for (int ByteNum = 0;ByteNum < 2;ByteNum++)
			{
				result = (ushort)(result + (ushort)(RadixTwo * bytes[ByteNum]));
				RadixTwo = (short)(RadixTwo * 256);
			}
			return result;
		}

		/// <summary>
		///  Converts the short into 2 bytes
		/// </summary>
		/// <param name="Value"></param>
		/// <returns></returns>
		public static byte[] ShortToTwoByte( short Value )
		{
			byte[] retval = new Byte[]{
										  (byte)(Value & 0x000000FF), // right most byte
										  (byte)((Value & 0x0000FF00)>>8),  //left-most byte 
									  };

			return retval;
		}

		/// <summary>
		/// Takes a string consisting of byte characters and returns a decimal
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static decimal ByteArrayToDecimal( byte [] bytes, int count,int Precise,int Scale )
		{
			// Layout: bytes[0] is the sign, where 0 means negative and any other value means
			// positive. bytes[1..count-1] hold the unscaled magnitude, least significant first.
			// Each byte is weighted by 256^k / 10^Scale. With Scale 2, {1, 0x39, 0x30} gives (0x39
			// + 0x30*256)/100 = 12345/100 = 123.45. Precise is not used here.
			decimal result = 0;
			decimal  RadixTwo = (1/(decimal)(Math.Pow(10,Scale)));
			for (int ByteNum = 1;ByteNum < count;ByteNum++)
			{
				result = result + (bytes[ByteNum] * RadixTwo);
				RadixTwo = RadixTwo *256;
			}
			if (bytes[0]==0)
				result = -result;
			return result;
		}

		/// <summary>
		/// Takes a decimal and returns a string of byte characters
		/// </summary>
		/// <param name="Precise"></param>
		/// <param name="Scale"></param>
		/// <param name="Value"></param>
		/// <returns></returns>
		public static byte[] DecimalToByteArray( decimal Value, int Precise, int Scale )
		{
			try
			{
				// The sign byte is 1 for zero or positive values and 0 for negative ones, which
				// matches what ByteArrayToDecimal expects.
				byte IsPositiveNumber = (Value < 0)?(byte)0:(byte)1;
				// The value is scaled to an integer so it can be split into bytes. 123.45 with
				// Scale 2 becomes 12345. Any digits beyond Scale leave a fraction, and the next
				// check rejects it.
				Value *= (decimal)(Math.Pow(10, Scale));
				ArrayList res = new ArrayList();

				if (Value < 0)
				{
					Value = -Value;
				}

				// check the fractional part
				if (Math.Round(Value) != Value)
				{
					throw new Exception("Allocated size for decimal has insufficient fractional part.");
				}

				DecimalToByteSupport(res, Value);

				// DecimalToByteSupport emits the most significant byte first. Its bytes are copied
				// in reverse into retVal[1..], so the magnitude ends up little-endian after the
				// sign byte.
				byte[] retVal = new byte[res.Count + 1];
                int i = res.Count - 1;
                // let us swith from pun to little-endian style
                int j=1; 

                 // value gets here with the first byte being the most significant - set in the 1-st byte
				while(i >= 0)
				{
                    retVal[j] = (byte)res[i];
                    i--;
                    j++;
				}
                // the first byte indicates sign
                retVal[0] = IsPositiveNumber;

				// The limit is 1 sign byte plus ceil((Precise+Scale)/2) bytes. For Precise 5 and
				// Scale 2, that is 1 + 3 + 1 = 5 bytes at most.
				if (retVal.Length > 1 + (Precise + Scale)/2 + (Precise + Scale)%2)
				{
					throw new Exception("Allocated size for decimal value is insufficient");
				}

				return retVal;
			}
			catch (Exception)
			{
				throw;
			}
		}


        /// <summary>
        /// Takes a decimal and returns a string of byte characters
        /// </summary>
        /// <param name="Precise"></param>
        /// <param name="Scale"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static byte[] UnsignedDecimalToByteArray(decimal Value, int Precise, int Scale)
        {
            try
            {
                // There is no sign byte and no negation here, so the caller must pass a
                // non-negative value. The result is the bare little-endian magnitude that
                // ByteArrayToUnsignedDecimal reads back.
                Value *= (decimal)(Math.Pow(10, Scale));
                ArrayList res = new ArrayList();

                // check the fractional part
                if (Math.Round(Value) != Value)
                {
                    throw new Exception("Allocated size for decimal has insufficient fractional part.");
                }

                DecimalToByteSupport(res, Value);

                // Unlike the signed form, the length check below still adds 1, so this format
                // allows one more magnitude byte than the signed one.
                byte[] retVal = new byte[res.Count];
                int i = res.Count - 1;
                // let us swith from pun to little-endian style
                int j = 0;

                // value gets here with the first byte being the most significant - set in the 1-st byte
                while (i >= 0)
                {
                    retVal[j] = (byte)res[i];
                    i--;
                    j++;
                }
                
                if (retVal.Length > 1 + (Precise + Scale) / 2 + (Precise + Scale) % 2)
                {
                    throw new Exception("Allocated size for decimal value is insufficient");
                }

                return retVal;
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// support method to perform byte-representation
		/// </summary>
		/// <param name="res"></param>
		/// <param name="number"></param>
		private static void DecimalToByteSupport(ArrayList res, decimal number)
		{
			try
			{
                // This repeatedly divides by 256 to find the leading base-256 digit and its
                // weight. The digit is emitted, subtracted from number, and the method recurses on
                // the rest. A zero input emits a single 0 byte.
                decimal numberCopy = number;
				decimal shift = 1;

				// The test is >= 256, so the leading digit is always below 256 and fits the
				// (byte) cast.
				while(numberCopy >= 256)
				{
					numberCopy /= 256;
					shift *= 256;
				}
				
				number -= (byte)(numberCopy) * shift;
	
				res.Add((byte)numberCopy);
				// Zero digits between this digit and the leading digit of the rest (or down to
				// weight 1 when the rest is zero) are emitted here, so every position is kept.
				for (shift /= 256; shift >= 1 && number < shift; shift /= 256)
				{
					res.Add((byte)0);
				}
				if (number != 0)
				{
					DecimalToByteSupport(res, number);
				}

			}
			catch (Exception)
			{
				throw;
			}
		}

        /// <summary>
		/// Takes a string consisting of byte characters and returns an unsigned decimal
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static decimal ByteArrayToUnsignedDecimal( byte [] bytes, int count, int Precise, int Scale )
		{
			// This is the same weighting as ByteArrayToDecimal but starts at bytes[0] with no sign
			// byte. All count bytes belong to the magnitude.
			decimal result = 0;
			decimal  RadixTwo = (1 / (decimal)(Math.Pow(10, Scale)));
			for (int ByteNum = 0; ByteNum < count; ByteNum++)
			{
				result = result + (bytes[ByteNum] * RadixTwo);
				RadixTwo = RadixTwo * 256;
			}
			return result;
		}
		#endregion



		/// <summary>
		/// Converts a byte to string formed of Two hex characters
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static string ByteToHexString(byte b)
		{
			string retval = String.Empty;
			// The "{0:X}" format gives a single character below 0x10, so a leading 0 keeps every
			// byte two characters wide. 0x0A becomes "0A".
			if (b < 0x10) retval = retval + "0";
			retval = retval + string.Format("{0:X}", b);
			return retval;
		}

		/// <summary>
		/// Converts a string of hex characters into a byte.  Valid strings are 00-FF
		/// </summary>
		/// <param name="HexString"></param>
		/// <returns></returns>
		public static byte HexStringToByte(string HexString)
		{
			// int.Parse throws FormatException on non-hex text. A value above FF is silently
			// truncated by the byte cast, so "1FF" gives 0xFF.
			byte retval = (byte)int.Parse(HexString, System.Globalization.NumberStyles.HexNumber);
			return retval;
		}

		/// <summary>
		/// converts a 4 byte array into a string display of hex.
		/// makes Asscii look like they appear in res file.
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static string DWordToHexString(byte[] b)
		{
			// The bytes are printed most significant first. {0x01,0x02,0x03,0x04} gives
			// "04030201".
			string retval = SQLTypesConvert.ByteToHexString(b[3]);
			retval = retval + SQLTypesConvert.ByteToHexString(b[2]);
			retval = retval + SQLTypesConvert.ByteToHexString(b[1]);
			retval = retval + SQLTypesConvert.ByteToHexString(b[0]);
			return retval;
		}

		/// <summary>
		/// converts a 2 byte array into a string display of hex
		/// makes Unicodes look like they appear in res
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public static string WordToHexString(byte[] b)
		{
			string retval = SQLTypesConvert.ByteToHexString(b[1]);
			retval = retval + SQLTypesConvert.ByteToHexString(b[0]);
			return retval;
		}
        /// <summary>
        /// converts a 2 byte array into char
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static char TwoByteToChar(byte[] b)
        {
            // This is little-endian UTF-16: {0x41,0x00} gives 'A'.
            int i = (b[1] * 256) + b[0];
            return Convert.ToChar(i);
        }
	}
}
