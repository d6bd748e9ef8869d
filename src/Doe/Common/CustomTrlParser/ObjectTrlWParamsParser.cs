/*
 * Rebuilds the TRL text produced by the base parser with extra positional parameters attached.
 * ToString replaces the schema with DatabaseName and rebuilds Extra as the original first Extra
 * entry, then SchemaName, the TRL type name and each given parameter as text.
 */
using System;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.CustomTrlParser {
  public sealed class ObjectTrlWParamsParser : IndependentObjectTrlParser {

    /// <summary>
    /// ToString calls ToString on every element, so a null element would throw there.
    /// </summary>
    private object[] _aoParameters;

		public ObjectTrlWParamsParser(ITrl itrl, EnumActionType enumActionType, Type typeTRL, params object[] aoParameters)
      : this(itrl, enumActionType, ToadObjectType.NONE, typeTRL, aoParameters) {
    }

		public ObjectTrlWParamsParser(ITrl itrl, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL, params object[] aoParameters)
      : base(itrl, enumActionType, enumDBObjectType, typeTRL) {
      _aoParameters = aoParameters;
    }

		public ObjectTrlWParamsParser(TrlParser trlParser, EnumActionType enumActionType, Type typeTRL, params object[] aoParameters)
      : this(trlParser, enumActionType, ToadObjectType.NONE, typeTRL, aoParameters) {
    }

		public ObjectTrlWParamsParser(TrlParser trlParser, EnumActionType enumActionType, ToadObjectType enumDBObjectType, Type typeTRL, params object[] aoParameters)
      : base((ITrlParser)trlParser, enumActionType, enumDBObjectType, typeTRL) {
      _aoParameters = aoParameters;
    }

    public override string ToString() {
      TrlParser trlParser = new TrlParser(base.ToString());
      trlParser.Schema = DatabaseName;
      // For example, two parameters give an array of length 5: slots 0 to 2 hold the fixed entries
      // and slots 3 and 4 the parameters.
      string[] aszNewExtra = new string[3 + _aoParameters.Length];
      // If the parsed TRL has no Extra, slot 0 stays null.
      aszNewExtra[0] = trlParser.Extra == null ? null : trlParser.Extra[0];
      aszNewExtra[1] = SchemaName;
      aszNewExtra[2] = _typeTRL.Name;
      for (int i = 0; i < _aoParameters.Length; i++) {
        aszNewExtra[3 + i] = _aoParameters[i].ToString();
      }
      trlParser.Extra = aszNewExtra;

      return trlParser.Trl;
    }

  }
}
