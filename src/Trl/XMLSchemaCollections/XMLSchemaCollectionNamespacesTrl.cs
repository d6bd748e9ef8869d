/*
 * Shows the namespaces of one XML schema collection in a grid. Init must register the single query
 * text, keyed to SqlServer 9.0, before any instance runs. The constructor binds the database,
 * collection name and owner from the parsed location. The CreateControl callback given to the base
 * class returns a BaseGridViewControl bound to this TRL.
 */
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Query;
using System.Data.SqlClient;

namespace Quest.Toad.SqlServer.Trl.XMLSchemaCollections
{
	public sealed class XMLSchemaCollectionNamespacesTrl : ShowTrl
	{		
		#region Static Members
		static Sql xmlschemacollectionNamespacesSql;
		#endregion

		public XMLSchemaCollectionNamespacesTrl(string trl, IConnection conn) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			Name = "Namespaces";

			Sql = xmlschemacollectionNamespacesSql;

			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@Name", Parser.DatabaseObject),
				new SqlParameter("@Owner", Parser.Extra[1])};
		}

		//---------------------------------------------------------------------
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			// The previous control is passed to CheckControl, and the returned control has its Trl
			// set every time.
			BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;
			return control;
		}

		//---------------------------------------------------------------------
		public static void Init()
		{
			xmlschemacollectionNamespacesSql = new Sql(typeof(XMLSchemaCollectionNamespacesTrl), "XMLSchemaCollectionNamespaces", "Display XML Schema Collection Namespaces", Query.XMLSchemaCollections.XMLSchemaCollectionNamespaces, "SqlServer", "9.0");
		}
	}
}
