/*
 * Builds the column layout and the row contents of the object palette's column list for a SQL
 * Server object. FillColumnList picks the columns from the object's parser type: parameter columns
 * for UDF and STOREDPROC, otherwise name and datatype plus table-only or index-only columns.
 * FillFields then adds one node per child, and its value array has to line up with the columns
 * chosen for the same parent type and connection type. The MS_Description column is dropped on
 * SqlAzure connections, so the value arrays drop the comment there too. Index rows take their
 * order and included values from a separate index-column lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quest.Toad.DatabaseBrowser;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.FastData;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
	public class SSObjectPalleteColumnListController : ColumnListController
	{
		protected override void FillColumnList(ITrl trl)
		{
			// Routines list parameters rather than columns, so they get their own headers. The
			// Options header is filled by the parameter direction in FillFields.
			if (trl.Parser.Type == "UDF" || trl.Parser.Type == "STOREDPROC")
			{
				AddColumn("ssStoreProcNameColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Parameter Name"), true);
				AddColumn("ssStoreProcDatatypeColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Datatype"), true);
				AddColumn("ssStoreProcOptionsColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Options"), false);

				// This pairs with the SqlAzure checks in FillFields. Adding a column here without
				// the matching value there would shift every later cell.
				if (trl.Connection.Type != "SqlAzure")
				{
					AddColumn("ssStoreProcCommentColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "MS_Description"), true);
				}
			}
			else
			{
				AddColumn("ssNameColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Name"), true);
				AddColumn("ssDatatypeColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Datatype"), true);
				if (trl.Connection.Type != "SqlAzure")
				{
					AddColumn("ssCommentColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "MS_Description"), true);
				}

				// The Not Null column is filled with the inverse of AllowNulls. Default holds a
				// literal, an identity spec or a formula.
				if (trl.Parser.Type == "TABLE")
				{
					AddColumn("ssTableAllowNullColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Not Null"), false);
					AddColumn("ssTableDefaultColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Default"), true);
				}

				if (trl.Parser.Type == "INDEX")
				{
					AddColumn("ssIndexOrderColumn", Global.GetString(typeof(SSObjectPalleteColumnListController), "Order"), true);
					AddColumn("ssIndexIncluded", Global.GetString(typeof(SSObjectPalleteColumnListController), "Included"), true);
				}
			}
		}

		/// <summary>
		/// Called for each child object with its parent. The branches follow the same parent-type
		/// split as FillColumnList, so each array's order matches the headers.
		/// </summary>
		protected override void FillFields(ITrl parentTrl, ITrl trl)
		{
			// Each as-cast gives null when the child lacks that interface, and every use below
			// falls back to an empty string.
			ITrlDatatype trlDatatype = trl as ITrlDatatype;
			ITrlComment trlComment = trl as ITrlComment;
			ITrlColumn trlColumn = trl as ITrlColumn;

			if (parentTrl.Parser.Type == "UDF" || parentTrl.Parser.Type == "STOREDPROC")
			{
				if (trl.Connection.Type != "SqlAzure")
				{
					AddNode(new object[] { trl.Name, trlDatatype != null ? trlDatatype.Datatype : String.Empty, trlDatatype != null ? trlDatatype.Direction.ToString() : String.Empty, trlComment != null ? trlComment.Comment : String.Empty }
						, trl.ImageIndex()
						, trl.Description
						, trl);
				}
				else
				{
					AddNode(new object[] { trl.Name, trlDatatype != null ? trlDatatype.Datatype : String.Empty, trlDatatype != null ? trlDatatype.Direction.ToString() : String.Empty }
						, trl.ImageIndex()
						, trl.Description
						, trl);
				}
			}
			else if(parentTrl.Parser.Type == "INDEX")
			{
				GetIndexColumnNodes(parentTrl, trl);
			}
			else
			{
				// colTrl is non-null only for a concrete ColumnTrl. Only then are the table extras
				// and its own image and description used.
				ColumnTrl colTrl = trlColumn as ColumnTrl;

				int imageIndex = -1;
				String tooltip = String.Empty;
				if (trlColumn != null)
				{
					if (colTrl != null)
					{
						imageIndex = colTrl.ImageIndex;
						tooltip = colTrl.Description;
					}
					else if (trlColumn.PrimaryKey)
					{
						imageIndex = 57;
						tooltip = Global.GetString(typeof(ColumnTrl), "Primary key");
					}
				}

				// A list is used because the number of cells depends on the connection type and on
				// the data the column has.
				List<object> lstParameters = new List<object>();
				lstParameters.Add(trl.Name);
				lstParameters.Add(trlDatatype != null ? trlDatatype.Datatype : String.Empty);
				if (trl.Connection.Type != "SqlAzure")
				{
					lstParameters.Add(trlComment != null ? trlComment.Comment : String.Empty);
				}


				if (parentTrl.Parser.Type == "TABLE" && colTrl != null)
				{
					lstParameters.Add(!colTrl.AllowNulls);
					// The Default cell takes the first that applies: the literal, then the
					// identity spec, then the formula. Seed 1 with increment 1 gives "IDENTITY
					// (1,1)". If none applies, nothing is added and the cell stays empty.
					if (colTrl.DefaultValueLiteral != null)
					{
						lstParameters.Add(colTrl.DefaultValueLiteral);
					}
					else if (colTrl.IsIdentity)
					{
						lstParameters.Add(String.Format("IDENTITY ({0},{1})", colTrl.IdentitySeed, colTrl.IdentityIncrement));
					}
					else if (!String.IsNullOrEmpty(colTrl.Formula))
					{
						lstParameters.Add(colTrl.Formula);
					}
				}

				AddNode(lstParameters.ToArray(), imageIndex, tooltip, trl);
			}
		}

		/// <summary>
		/// Loads the parent index's column data through TableIndexColumnsTrl, keyed by schema,
		/// Extra[1], Extra[2] and the database object. It finds this child's row by name. With no
		/// matching row, the order and included cells are empty strings.
		/// </summary>
		private void GetIndexColumnNodes(ITrl parentTrl, ITrl trl)
		{
			ITrlDatatype trlDatatype = trl as ITrlDatatype;
			ITrlComment trlComment = trl as ITrlComment;
			ITrlImages trlImages = trl as ITrlImages;

			ITrlData trlSqlColumn = TableIndexColumnsTrl.GetTrl(trl.Connection, parentTrl.Parser.Schema, parentTrl.Parser.Extra[1], parentTrl.Parser.Extra[2], parentTrl.Parser.DatabaseObject);

			FastTable ftbl = (FastTable)trlSqlColumn.Data;

			FastRow fastRow = null;
			// This is a linear scan, and the first row whose Name equals the child's name wins.
			foreach (FastRow row in ftbl.Rows)
			{
				if (row["Name"].Equals(trl.Name))
				{
					fastRow = row;
					break;
				}
			}

			string strDatatype = trlDatatype != null && trlDatatype.Datatype != null ? trlDatatype.Datatype : String.Empty;
			string strComment = trlComment != null && trlComment.Comment != null ? trlComment.Comment : String.Empty;
			string strOrderInPKeyDescr =  fastRow != null && fastRow["OrderInPKeyDescr"] != null ? fastRow["OrderInPKeyDescr"].ToString() : String.Empty;
			string strIncluded = fastRow != null && fastRow["Included"] != null ? fastRow["Included"].ToString() : String.Empty;
			int imageIndex = trlImages == null ? -1 : trlImages.ImageIndex;

			if (trl.Connection.Type != "SqlAzure")
			{
				// This AddNode overload passes no tooltip, unlike the calls in FillFields.
				AddNode(new object[] { trl.Name, strDatatype, strComment, strOrderInPKeyDescr, strIncluded }
							, imageIndex						
							, trl);
			}
			else
			{
				AddNode(new object[] { trl.Name, strDatatype, strOrderInPKeyDescr, strIncluded }
							, imageIndex
							, trl);
			}
		}
	}
}
