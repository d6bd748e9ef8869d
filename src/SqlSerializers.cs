/*
 * Encodes SQL Server value types to a binary stream and back for the FastSerialize framework. Init
 * registers one serializer object per Sql type, and each serializer pairs a Serialize that writes
 * a leading marker with a Deserialize that reads that same marker first. Most types use a one-byte
 * marker: 0 for a CLR null, 1 for DBNull, 2 for the Sql type's own null, and a higher value for a
 * real value, which either carries the value or precedes it. SqlBinary instead writes an Int32
 * that is either a negative marker or the byte count, and SqlGuid folds its length into the
 * marker. Serialize returns true on every path shown.
 */
using System;
using System.IO;
using System.Text;
using Quest.FastData;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Types; // For Sql 2008
namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// SqlServer custom serializers
    /// </summary>
    public static class SqlSerializers
    {
        /// <summary>
        /// Initialize and register all serializers
        /// </summary>
        public static void Init()
        {
            // Each call binds one Sql type to the serializer instance that handles it. A stream
            // written by one serializer's Serialize can only be read by the matching Deserialize,
            // so the two must keep the same layout.
            FastSerialize.RegisterTypeSerializer(typeof(SqlBinary), new SqlBinarySerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlBoolean), new SqlBooleanSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlByte), new SqlByteSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlDateTime), new SqlDateTimeSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlDecimal), new SqlDecimalSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlDouble), new SqlDoubleSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlGuid), new SqlGuidSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlInt16), new SqlInt16Serialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlInt32), new SqlInt32Serialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlInt64), new SqlInt64Serialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlMoney), new SqlMoneySerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlSingle), new SqlSingleSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlString), new SqlStringSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlXml), new SqlXmlSerialize());
            // These three types come from Microsoft.SqlServer.Types, not System.Data.SqlTypes, so
            // that assembly has to be loadable for Init to run.
            FastSerialize.RegisterTypeSerializer(typeof(SqlHierarchyId), new SqlHierarchyIdSerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlGeometry), new SqlGeometrySerialize());
            FastSerialize.RegisterTypeSerializer(typeof(SqlGeography), new SqlGeographySerialize());            
        }
    }

    /// <summary>
    /// Define the serializeable for the SqBinary type
    /// </summary>    
    [Serializable]
    internal sealed class SqlBinarySerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // The Int32 header is either a negative marker or the payload length. For example, a
            // 3-byte value was written as the Int32 3 followed by its 3 bytes, 7 bytes in all.
            int iSize = inStream.ReadInt32();
            switch (iSize)
            {
                case -1:
                    return null;
                case -2:
                    return System.DBNull.Value;
                case -3:
                    // Marker -3 stands for the Sql null and is rebuilt as the type's default
                    // value.
                    return default(SqlBinary);
            }
            // Any other header is taken as the byte count. A count of 0 gives an empty binary, not
            // a null, and a negative count below -3 makes ReadBytes throw.
            Byte[] ab = inStream.ReadBytes(iSize);
            return new SqlBinary(ab);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                // Negative markers can't clash with a real length, which is why this type needs no
                // separate marker before the data.
                outStream.Write(-1);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write(-2);
                return true;
            }

            SqlBinary sb = (SqlBinary)obj;
            // IsNull is tested before Value because reading Value of a Sql null throws
            // SqlNullValueException.
            if (sb.IsNull)
            {
                outStream.Write(-3);
                return true;
            }
            // The length is written before the bytes so Deserialize knows how many to read back.
            Byte[] ab = sb.Value;
            outStream.Write(ab.Length);
            outStream.Write(ab, 0, ab.Length);
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlBoolean type
    /// </summary>    
    [Serializable]
    internal sealed class SqlBooleanSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // For this type the marker is the whole encoding. 3 means true, 4 means false, and no
            // payload follows, so every value takes one byte.
            byte iBoolValue = inStream.ReadByte();
            switch (iBoolValue)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlBoolean);
                case 3:
                    return new SqlBoolean(true);
            }
            // Every marker outside 0 to 3, not only 4, decodes as false.
            return new SqlBoolean(false);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlBoolean sb = (SqlBoolean)obj;
            // Only the marker is written here. The true/false choice is made with the values 3 and
            // 4 that Deserialize tests for.
            if (sb.IsNull)
                outStream.Write((byte)2);
            else if (sb.Value)
                outStream.Write((byte)3);
            else
                outStream.Write((byte)4);
            return true;
        }
    }


    /// <summary>
    /// Define the serializeable for the SqlByte type
    /// </summary>    
    [Serializable]
    internal sealed class SqlByteSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // Markers 0 to 2 return at once. Any other marker is followed by one payload byte.
            byte iByteValue = inStream.ReadByte();
            switch (iByteValue)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlByte);
            }
            // Serialize writes marker 3 before this byte, so a non-null value takes two bytes in
            // all.
            byte iByte = inStream.ReadByte();
            SqlByte sByte = new SqlByte(iByte);
            return sByte;
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlByte sb = (SqlByte)obj;
            if (sb.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                outStream.Write(sb.Value);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlDateTime type
    /// </summary>    
    [Serializable]
    internal sealed class SqlDateTimeSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // A non-null value is a marker followed by two Int32s, nine bytes in all.
            byte iSqlTypeValue = inStream.ReadByte();
            switch (iSqlTypeValue)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlDateTime);
            }
            // The two Int32s are the day count and time-of-day ticks from DayTicks and TimeTicks,
            // and the SqlDateTime(int, int) constructor takes them back directly, so no conversion
            // through DateTime happens.
            Int32 daysSinceSmallDateBase = inStream.ReadInt32();
            Int32 timeOfDayTicks = inStream.ReadInt32();
            return new SqlDateTime(daysSinceSmallDateBase, timeOfDayTicks);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlDateTime sqlDateTime = (SqlDateTime)obj;
            if (sqlDateTime.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // DayTicks must come before TimeTicks, since Deserialize reads them in that order.
                outStream.Write(sqlDateTime.DayTicks);
                outStream.Write(sqlDateTime.TimeTicks);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlDecimal type
    /// </summary>    
    [Serializable]
    internal sealed class SqlDecimalSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte typeId = inStream.ReadByte();
            switch (typeId)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlDecimal);
            }

            // After marker 3 the layout is: precision, scale, a sign byte, a word-count byte, then
            // that many Int32 words, read in the order Serialize wrote them.
            byte precision = inStream.ReadByte();
            byte scale = inStream.ReadByte();
            // Any nonzero sign byte is read as positive. Serialize only writes 1 or 0.
            bool isPositive = inStream.ReadByte() != 0;
            // The array size comes from the stream. With the four words SqlDecimal.Data gives, a
            // non-null value takes 1 + 1 + 1 + 1 + 1 + 16 = 21 bytes.
            int[] data = new int[inStream.ReadByte()];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = inStream.ReadInt32();
            }
            return new SqlDecimal(precision, scale, isPositive, data);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlDecimal sqlDecimal = (SqlDecimal)obj;
            if (sqlDecimal.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                outStream.Write(sqlDecimal.Precision);
                outStream.Write(sqlDecimal.Scale);
                // The sign is stored as a single byte so Deserialize can read it with ReadByte.
                outStream.Write((byte)(sqlDecimal.IsPositive ? 1 : 0));
                int[] data = sqlDecimal.Data;
                // The count is cast to a byte, which holds because Data has four words.
                outStream.Write((byte)data.Length);
                foreach (int val in sqlDecimal.Data)
                    outStream.Write(val);
            }
            return true;
        }
    }


    /// <summary>
    /// Define the serializeable for the SqlDouble type
    /// </summary>    
    [Serializable]
    internal sealed class SqlDoubleSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // After a marker above 2, an eight-byte double follows, read with ReadDouble to match
            // the Write(double) in Serialize.
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlDouble);
            }
            double val = inStream.ReadDouble();
            return new SqlDouble(val);

        }

        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            // The same cast-then-IsNull order as the other serializers: a boxed value of another
            // type would fail at the cast.
            SqlDouble sd = (SqlDouble)obj;
            if (sd.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                outStream.Write(sd.Value);
            }
            return true;
        }
    }


    /// <summary>
    /// Define the serializeable for the SqlGuid type
    /// </summary>    
    [Serializable]
    internal sealed class SqlGuidSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // Markers 0 to 2 mean null kinds. Any higher marker also encodes the byte count of the
            // Guid.
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlGuid);
            }
            // The marker minus 3 is the payload length. ToByteArray gives 16 bytes, so Serialize
            // writes 19 and this reads 19 - 3 = 16 bytes.
            byte[] ab = inStream.ReadBytes((iType - 3));
            return new SqlGuid(ab);
        }

        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlGuid sg = (SqlGuid)obj;
            if (sg.IsNull)
                outStream.Write((byte)2);
            else
            {
                // The array length is added to 3 so that the marker alone tells Deserialize how
                // many bytes to read.
                byte[] ar = sg.Value.ToByteArray();
                outStream.Write((byte)(3 + ar.Length));
                outStream.Write(ar);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlInt16 type
    /// </summary>    
    [Serializable]
    internal sealed class SqlInt16Serialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // Markers 0 to 2 are the null kinds. Otherwise a two-byte Int16 follows.
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlInt16);
            }
            Int16 iInt = inStream.ReadInt16();
            return new SqlInt16(iInt);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlInt16 si = (SqlInt16)obj;
            if (si.IsNull)
                outStream.Write((byte)2);
            else
            {
                // Three bytes in all for a non-null value: the marker and the Int16.
                outStream.Write((byte)3);
                outStream.Write(si.Value);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlInt32 type
    /// </summary>    
    [Serializable]
    internal sealed class SqlInt32Serialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // Markers 0 to 2 are the null kinds. Otherwise a four-byte Int32 follows.
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlInt32);
            }
            Int32 iInt32 = inStream.ReadInt32();
            return new SqlInt32(iInt32);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlInt32 si = (SqlInt32)obj;
            if (si.IsNull)
                outStream.Write((byte)2);
            else
            {
                // Five bytes in all for a non-null value: the marker and the Int32.
                outStream.Write((byte)3);
                outStream.Write(si.Value);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlInt64 type
    /// </summary>    
    [Serializable]
    internal sealed class SqlInt64Serialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // Markers 0 to 2 are the null kinds. Otherwise an eight-byte Int64 follows.
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlInt64);
            }
            Int64 iInt64 = inStream.ReadInt64();
            return new SqlInt64(iInt64);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlInt64 si = (SqlInt64)obj;
            if (si.IsNull)
                outStream.Write((byte)2);
            else
            {
                // Nine bytes in all for a non-null value: the marker and the Int64.
                outStream.Write((byte)3);
                outStream.Write(si.Value);
            }
            return true;
        }
    }


    /// <summary>
    /// Define the serializeable for the SqMoney type
    /// </summary>    
    [Serializable]
    internal sealed class SqlMoneySerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlMoney);
            }
            // The money value is read as a 16-byte System.Decimal, matching the Write(decimal)
            // that Serialize uses for sm.Value.
            Decimal iDecimal = inStream.ReadDecimal();
            return new SqlMoney(iDecimal);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlMoney sm = (SqlMoney)obj;
            if (sm.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // Value converts the money to a decimal, so the stream holds a decimal, not the
                // money type's own internal form.
                outStream.Write(sm.Value);
            }
            return true;
        }
    }


    /// <summary>
    /// Define the serializeable for the SqlSingle type
    /// </summary>    
    [Serializable]
    internal sealed class SqlSingleSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            // After a marker above 2, a four-byte float follows, read with ReadSingle to match
            // Write(float).
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlSingle);
            }
            Single iFloat = inStream.ReadSingle();
            return new SqlSingle(iFloat);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlSingle ss = (SqlSingle)obj;
            if (ss.IsNull)
                outStream.Write((byte)2);
            else
            {
                // Five bytes in all for a non-null value: the marker and the float.
                outStream.Write((byte)3);
                outStream.Write(ss.Value);
            }
            return true;
        }
    }



    /// <summary>
    /// Define the serializeable for the SqStrings type
    /// </summary>    
    [Serializable]
    internal sealed class SqlStringSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    return default(SqlString);
            }
            // ReadString expects the length-prefixed form that BinaryWriter.Write(string)
            // produces.
            string strVal = inStream.ReadString();
            // Only the text was stored, so the rebuilt SqlString gets the constructor's default
            // locale and compare options.
            return new SqlString(strVal);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlString ss = (SqlString)obj;
            if (ss.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // Only the string's text is written. Its locale and compare options are not part
                // of the stream.
                outStream.Write(ss.Value);
            }
            return true;
        }
    }



    /// <summary>
    /// Define the serializeable for the SqXml type
    /// </summary>    
    [Serializable]
    internal sealed class SqlXmlSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    // The parameterless constructor builds the Sql null form of SqlXml.
                    return new SqlXml();
            }
            // The XML text is turned into UTF-8 bytes in a MemoryStream because SqlXml is built
            // from a stream, not a string. The XML is parsed from those bytes when it is read.
            string strVal = inStream.ReadString();
            byte[] utf8buffer = Encoding.UTF8.GetBytes(strVal);
            MemoryStream stream = new MemoryStream(utf8buffer);
            return new SqlXml(stream);
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlXml sm = (SqlXml)obj;
            if (sm.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // Value gives the XML as a string, which is written length-prefixed and read back
                // by ReadString.
                outStream.Write(sm.Value);
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlHierarchyId type
    /// </summary>    
    [Serializable]
    internal sealed class SqlHierarchyIdSerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    // The Sql null is rebuilt from SqlHierarchyId.Null, the type's own null
                    // instance.
                    return SqlHierarchyId.Null;
            }
            // The value round-trips through its path text, for example /1/2/, written by ToString
            // and turned back into a value by Parse.
            string strVal = inStream.ReadString();
            return (SqlHierarchyId.Parse(strVal));
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlHierarchyId sm = (SqlHierarchyId)obj;
            if (sm.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // The text form is stored instead of the binary one, so Deserialize depends on
                // Parse accepting whatever ToString produced.
                outStream.Write(sm.ToString());
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlGeography type
    /// </summary>    
    [Serializable]
    internal sealed class SqlGeographySerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    // The Sql null is rebuilt from SqlGeography.Null, the type's own null
                    // instance.
                    return SqlGeography.Null;
            }
            // The geography round-trips through the text that ToString gives, which Parse turns
            // back into a value.
            string strVal = inStream.ReadString();
            return (SqlGeography.Parse(strVal));
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlGeography sg = (SqlGeography)obj;
            if (sg.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // Only the ToString text is written, so the rebuilt value carries only what that
                // text and Parse give it.
                outStream.Write(sg.ToString());
            }
            return true;
        }
    }

    /// <summary>
    /// Define the serializeable for the SqlGeometry type
    /// </summary>    
    [Serializable]
    internal sealed class SqlGeometrySerialize : FastSerialize
    {
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public override object Deserialize(BinaryReader inStream)
        {
            byte iType = inStream.ReadByte();
            switch (iType)
            {
                case 0:
                    return null;
                case 1:
                    return System.DBNull.Value;
                case 2:
                    // The Sql null is rebuilt from SqlGeometry.Null, the type's own null instance.
                    return SqlGeometry.Null;
            }
            // The geometry round-trips through the text that ToString gives, which Parse turns
            // back into a value.
            string strVal = inStream.ReadString();
            return (SqlGeometry.Parse(strVal));
        }


        /// <summary>
        /// Serilaize action
        /// </summary>
        /// <param name="outStream"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Serialize(BinaryWriter outStream, object obj)
        {
            // Handle null value
            if (obj == null)
            {
                outStream.Write((byte)0);
                return true;
            }

            // Handle DataBase null value
            if (obj is System.DBNull)
            {
                outStream.Write((byte)1);
                return true;
            }

            SqlGeometry sg = (SqlGeometry)obj;
            if (sg.IsNull)
                outStream.Write((byte)2);
            else
            {
                outStream.Write((byte)3);
                // Only the ToString text is written, so the rebuilt value carries only what that
                // text and Parse give it.
                outStream.Write(sg.ToString());
            }
            return true;
        }
    }
}
