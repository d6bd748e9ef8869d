/*
 * Static helpers that build a TRL of type TTrl for an independent object related to a given TRL or
 * object parser. Each path first computes the object's location string with
 * IndependentObjectTrlParser, passing the wanted object type and typeof(TTrl). It then hands that
 * location and a connection to the caller's delegate, which alone decides how the TTrl is
 * constructed. The Get methods forward unchanged to the matching Create methods.
 */
using Quest.Toad.Trl;

using Quest.Toad.Db;

using Quest.Toad.SqlServer.Common;

using Quest.Toad.SqlServer.Doe.Common;


using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Util;



namespace  Quest.Toad.SqlServer.Trl
{
	public static class TrlHelperWTrlType<TTrl>
		where TTrl : BaseTrl, IBaseTrlCreator<TTrl>
	{
		/// <summary>
		/// Factory supplied by callers; it receives the computed location and the connection.
		/// </summary>
		public delegate TTrl		BaseTrlCreateDelegate(string sURI, IConnection iconnection);

		public static TTrl					GetIndependentObjectTrl(ObjectTrlParser objectTrlParser, IConnection iconnection, ToadObjectType enumDBObjectType, BaseTrlCreateDelegate baseTrlCreateDelegate)
		{
			TTrl		ttrlIndependentObject = CreateIndependentObjectTrl(objectTrlParser, iconnection, enumDBObjectType, baseTrlCreateDelegate);
			return (ttrlIndependentObject);
		}
		public static TTrl					GetIndependentObjectTrl(ITrl baseTrl, ToadObjectType enumDBObjectType, BaseTrlCreateDelegate baseTrlCreateDelegate)
		{
			TTrl		ttrlIndependentObject = CreateIndependentObjectTrl(baseTrl, enumDBObjectType, baseTrlCreateDelegate);
			return (ttrlIndependentObject);
		}


		/// <summary>
		/// Takes the connection from itrl itself, so the new TRL uses the same one.
		/// </summary>
		public static TTrl					CreateIndependentObjectTrl(ITrl itrl, ToadObjectType enumDBObjectType, BaseTrlCreateDelegate baseTrlCreateDelegate)
		{
			TTrl		ttrlIndependentObject = CreateIndependentObjectTrl(
												GetIndependentObjectTrlLocation(itrl, enumDBObjectType)
												, itrl.Connection, baseTrlCreateDelegate);
			return (ttrlIndependentObject);
		}
		/// <summary>
		/// Uses the connection passed in rather than one taken from the parser.
		/// </summary>
		public static TTrl				CreateIndependentObjectTrl(ObjectTrlParser objectTrlParser, IConnection iconnection, ToadObjectType enumDBObjectType, BaseTrlCreateDelegate baseTrlCreateDelegate)
		{
			TTrl		ttrlIndependentObject = CreateIndependentObjectTrl(
												GetIndependentObjectTrlLocation(objectTrlParser, enumDBObjectType)
												, iconnection, baseTrlCreateDelegate);
			return (ttrlIndependentObject);
		}

		/// <summary>
		/// Computes only the location and builds no TRL, so callers can get the string without a
		/// delegate.
		/// </summary>
		public static string			GetIndependentObjectTrlLocation(ITrl itrl, ToadObjectType enumDBObjectType)
		{
			IndependentObjectTrlParser		independentObjectTrlParser = new IndependentObjectTrlParser(itrl, enumDBObjectType, typeof(TTrl));

			return (independentObjectTrlParser.Trl);
		}
		public static string				GetIndependentObjectTrlLocation(ObjectTrlParser objectTrlParser, ToadObjectType enumDBObjectType)
		{
			IndependentObjectTrlParser		independentObjectTrlParser = new IndependentObjectTrlParser(objectTrlParser, enumDBObjectType, typeof(TTrl));

			return (independentObjectTrlParser.Trl);
		}

		/// <summary>
		/// The only place the delegate is invoked; whatever it returns, including null, is passed
		/// back unchanged.
		/// </summary>
		private static TTrl					CreateIndependentObjectTrl(string sURI, IConnection iconnection, BaseTrlCreateDelegate baseTrlCreateDelegate)
		{
			TTrl		ttrlIndependentObject = baseTrlCreateDelegate(sURI, iconnection);
			return (ttrlIndependentObject);
		}

	}
}
