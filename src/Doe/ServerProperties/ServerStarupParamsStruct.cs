using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
    /// <summary>
    /// Структура для параметров запуска сервера
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    public struct ServerStarupParamsStruct : ICloneable
    {
        #region Fields

        public const string ServerStarupParam_DataPath = "-d"; //для БД
        public const string ServerStarupParam_LogPath = "-l"; //лог транзакций
        public const string ServerStarupParam_ErrorLogPath = "-e"; //лог ошибок

        public string ParameterValue; //параметр запуска

        /// <summary>
        /// Пустое значение для структуры
        /// </summary>
        public static ServerStarupParamsStruct Empty = default(ServerStarupParamsStruct);

        #endregion Fields

        #region Properties

        /// <summary>
        /// Свойство для открытия доступа к значению
        /// </summary>
        public string ParameterValueProperty
        {
            get { return ParameterValue; }
            set { ParameterValue = value; }
        }

        /// <summary>
        /// Пустое значение для структуры
        /// </summary>
        public static ServerStarupParamsStruct Default
        {
            get
            {
                // Empty leaves ParameterValue null, while Default sets it to String.Empty, so the
                // two compare unequal.
                ServerStarupParamsStruct result = new ServerStarupParamsStruct();
                result.ParameterValue = String.Empty;
                return result;
            }
        }

        /// <summary>
        /// Словарь префиксов запуска
        /// </summary>
        public static Dictionary<EnumServerPathes, string> StartupParamsPrefixes
        {
            get
            {
                // The prefix map is built on first use and then shared by all callers.
                if (s_dicenumsStartupParamsPrefixes == null)
                {
                    s_dicenumsStartupParamsPrefixes = new Dictionary<EnumServerPathes, string>(3);
                    s_dicenumsStartupParamsPrefixes.Add(EnumServerPathes.DefaultDataDir, ServerStarupParamsStruct.ServerStarupParam_DataPath);
                    s_dicenumsStartupParamsPrefixes.Add(EnumServerPathes.DefaultLogDir, ServerStarupParamsStruct.ServerStarupParam_LogPath);
                    s_dicenumsStartupParamsPrefixes.Add(EnumServerPathes.DefaultErrorLogDir, ServerStarupParamsStruct.ServerStarupParam_ErrorLogPath);
                }
                return s_dicenumsStartupParamsPrefixes;
            }
        }

        #endregion Properties

        #region Static methods

        /// <summary>
        /// Получить только значение параметра
        /// </summary>
        /// <param name="sParamFullSpec">значение-спецификатор параметра</param>
        /// <param name="enumServerPathesFound">выходное значение</param>
        /// <returns>чистое значение</returns>
        public static string GetParamClearValue(string sParamFullSpec, out EnumServerPathes enumServerPathesFound)
        {
            // When no prefix is found, the result is None with a null value.
            enumServerPathesFound = EnumServerPathes.None;
            string paramClearValue = null;
            int indexFound;
            int indexBest = -1;
            foreach (KeyValuePair<EnumServerPathes, string> keyValue in StartupParamsPrefixes)
            {
                // The prefix is searched case-insensitively anywhere in the text, and the
                // earliest match in the text wins. "-dC:\Data" gives DefaultDataDir with
                // "C:\Data"; "-DC:\Data" gives the same.
                indexFound = sParamFullSpec.IndexOf(keyValue.Value, StringComparison.OrdinalIgnoreCase);
                if (indexFound >= 0 && (indexBest < 0 || indexFound < indexBest))
                {
                    indexBest = indexFound;
                    enumServerPathesFound = keyValue.Key;
                    // The value is everything after the prefix, including any leading spaces.
                    paramClearValue = sParamFullSpec.Substring(indexFound + keyValue.Value.Length);
                }
            }
            return paramClearValue;
        }

        /// <summary>
        /// Статический метод для операции "равно"
        /// </summary>
        /// <param name="serverStarupParamsStructSource">исходный объект</param>
        /// <param name="serverStarupParamsStructTarget">сравниваемый объект</param>
        /// <returns>true - объекты идентичны, иначе false</returns>
        public static bool Equals(ServerStarupParamsStruct serverStarupParamsStructSource, ServerStarupParamsStruct serverStarupParamsStructTarget)
        {
            return serverStarupParamsStructSource.Equals(serverStarupParamsStructTarget);
        }
        #endregion  Static methods

        #region Operations

        /// <summary>
        /// Метод для операции "равно"
        /// </summary>
        /// <param name="serverStarupParamsStruct">запускной параметр</param>
        /// <returns>true - объекты идентичны, иначе false</returns>
        public bool Equals(ServerStarupParamsStruct serverStarupParamsStruct)
        {
            // ValueType.Equals compares fields, so equality comes down to ordinal, case-sensitive
            // comparison of ParameterValue. Two null values are equal.
            bool bMatched = base.Equals(serverStarupParamsStruct);
            if (!bMatched)
            {
                return bMatched;
            }

            return true;
        }

        /// <summary>
        /// Метод для операции "равно"
        /// </summary>
        /// <param name="oDefaultConnectionsStruct">объект сравнения</param>
        /// <returns>true - объекты идентичны, иначе false</returns>
        public override bool Equals(Object oDefaultConnectionsStruct)
        {
            return base.Equals(oDefaultConnectionsStruct);
        }

        public override int GetHashCode()
        {
            // Uses the same field-based rule as Equals, so equal values hash alike.
            return base.GetHashCode();
        }

        /// <summary>
        /// Операция "равно"
        /// </summary>
        /// <param name="serverStarupParamsStructSource">исходный объект</param>
        /// <param name="serverStarupParamsStructTarget">объект сравнения</param>
        /// <returns>true - равно, иначе false</returns>
        public static bool operator ==(ServerStarupParamsStruct serverStarupParamsStructSource, ServerStarupParamsStruct serverStarupParamsStructTarget)
        {
            return serverStarupParamsStructSource.Equals(serverStarupParamsStructTarget);
        }

        /// <summary>
        /// Операция "неравно"
        /// </summary>
        /// <param name="serverStarupParamsStructSource">исходный объект</param>
        /// <param name="serverStarupParamsStructTarget">объект сравнения</param>
        /// <returns>true - неравно, иначе false</returns>
        public static bool operator !=(ServerStarupParamsStruct serverStarupParamsStructSource, ServerStarupParamsStruct serverStarupParamsStructTarget)
        {
            return !(serverStarupParamsStructSource == serverStarupParamsStructTarget);
        }

        /// <summary>
        /// Простое клонирование
        /// </summary>
        /// <returns>object</returns>
        public Object Clone()
        {
            return CloneDeep();
        }

        /// <summary>
        /// Полное клонирование
        /// </summary>
        /// <returns>ServerStarupParamsStruct</returns>
        public ServerStarupParamsStruct CloneDeep()
        {
            // Assigning a struct copies its only field, a reference to an immutable string, which
            // is a full copy.
            ServerStarupParamsStruct serverStarupParamsStruct = this;
            return serverStarupParamsStruct;
        }
        #endregion Operations

        #region Private members

        private static Dictionary<EnumServerPathes, string> s_dicenumsStartupParamsPrefixes = null;

        #endregion Private members


    }
}
