/*
 * Supplies the partition wizard with host services: a create-like script generator, wizard images,
 * the main window icon, an editor launcher and help details. The connection, default database and
 * help file and topic are set once in the constructor and shared by the other members.
 * GetCreateLikeTableScript loads the source table, scripts a copy under a new schema and name with
 * renamed constraints, and then appends an index script for each source index that does not carry
 * a constraint's name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Tables.Constraints;
using Quest.Toad.SqlServer.Doe.Indexes;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;
using Quest.Toad.Controls.Wizard;
using Quest.Toad.Controls;
using Quest.DBAdmin.MsSql.TablePartitioning;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	public class PartitionWizardInteroperate : IToadInteroperate
	{
		private IConnection _iconnection;
		private string _defaultDatabase = string.Empty;
		private string _helpFile = string.Empty;
		private string _helpTopic = string.Empty;

		public PartitionWizardInteroperate(IConnection iconnection, string database, string helpFile, string helpTopic)
		{
			this._iconnection = iconnection;
			this._defaultDatabase = database;
			this._helpFile = helpFile;
			this._helpTopic = helpTopic;
		}

		#region IToadInteroperate Members

		public string GetCreateLikeTableScript(
			string database, string schema, string table, string newSchema, string newTableName)
		{
			// The source table's Location is also the base path for the constraint and index
			// lookups further down.
			TableTrl tableTrl = TableTrl.GetTableTrl(this._iconnection, database, schema, table);
			// These options script columns with checks, defaults, keys, indexes and collation,
			// with schema-qualified names. They leave out drops, existence checks, permissions,
			// triggers, rules, extended properties, USE statements and batch separators.
			ScriptOptions scriptOptions = new ScriptOptions();
			{
				scriptOptions.HeadersEnabled = true;
				scriptOptions.CheckForExistenceEnabled = false;
				scriptOptions.DropsEnabled = false;
				scriptOptions.SchemaQualifyEnabled = true;
				scriptOptions.ObjectPermissionsEnabled = false;
				scriptOptions.ObjectSecurablesEnabled = false;
				scriptOptions.ScriptIndexesEnabled = true;
				scriptOptions.NoIdentityInfoEnabled = false;
				scriptOptions.BindingsEnabled = false;
				scriptOptions.ScriptTriggersEnabled = false;
				scriptOptions.ScriptRulesEnabled = false;
				scriptOptions.ScriptDefaultsEnabled = false;
				scriptOptions.ScriptUddtsEnabled = false;
				scriptOptions.ExtendedPropertiesEnabled = false;
				scriptOptions.ChecksEnabled = true;
				scriptOptions.DefaultsEnabled = true;
				scriptOptions.ForeignKeysEnabled = true;
				scriptOptions.PrimaryKeysEnabled = true;
				scriptOptions.UniqueKeysEnabled = true;
				scriptOptions.AnsiNullsEnabled = false;
				scriptOptions.QuotedIdentifierEnabled = false;
				scriptOptions.ScriptCollationEnabled = true;
				scriptOptions.ScriptForScriptPage = false;
				scriptOptions.UseStatementEnabled = false;
				scriptOptions.BatchSeparatorEnabled = false;
			}
			TableProperties.EnumInitialOptions options = TableProperties.EnumInitialOptions.SaveOriginalData
				| TableProperties.EnumInitialOptions.ReplaceUniqueNames;
			TableProperties tableProperties = new TableProperties(
				tableTrl.Location, this._iconnection, EnumActionType.CreateLike, options);
			{
				tableProperties.ScriptOptions = scriptOptions;
			}
			tableProperties.TableOwner = newSchema;
			tableProperties.TableName = newTableName;

			// Each constraint gets its suggested name plus a trailing underscore, so a suggested
			// "PK_Orders" becomes "PK_Orders_".
			foreach (ConstraintProperties constraint in tableProperties.ConstraintsList)
			{
				constraint.ConstraintName = constraint.ConstraintNameSuggested + "_";
			}

			StringBuilder builder = new StringBuilder();
			builder.AppendLine(tableProperties.GetScript());

			// Indexes whose names match one of these constraint names are skipped below. The table
			// script has primary and unique keys enabled and already includes them.
			TableConstraintsListTrl constraintsTrl = new TableConstraintsListTrl(
				tableTrl.Location + "/TABLE-CONSTRAINT", this._iconnection);
			List<string> constraintNames = constraintsTrl.ConstraintNames;
			// Counts only the indexes that get scripted, so skipped constraint indexes leave no
			// gap in the suffixes.
			int index = 0;

			TableIndexesTrl _indexesTrl = new TableIndexesTrl(tableTrl.Location + "/INDEXES", this._iconnection);
			foreach (Quest.Toad.Trl.ITrl iTrl in _indexesTrl.GetTrls())
			{
				string indexName = iTrl.Parser.DatabaseObject;
				if (!constraintNames.Contains(indexName))
				{
					index++;
					string indexIndex = index.ToString();
					// Numbers below 10 are padded to two digits. The third scripted index
					// "IX_Date" on new table "Orders2" gets the name "ix_Orders2_IX_Date_03",
					// while the twelfth gets the suffix "12".
					if (index < 10)
						indexIndex = '0' + indexIndex;
					string newIndexName = string.Format(
						"ix_{0}_{1}_{2}", newTableName, indexName, indexIndex);

					// This is a deep copy, so turning headers off here does not change the table's
					// options. Only the table script carries a header.
					ScriptOptions indexScriptOptions = scriptOptions.CloneDeep();
					{
						indexScriptOptions.HeadersEnabled = false;
						indexScriptOptions.UseStatementEnabled = false;
					}
					// Each index is built from the source index node and then retargeted to the
					// new schema, the new table and the generated name.
					IndexProperties indexProperties = new IndexProperties(
						iTrl, EnumActionType.CreateLike, TableProperties.EnumInitialOptions.SaveOriginalData);
					{
						indexProperties.ScriptOptions = indexScriptOptions;
					}
					indexProperties.IndexName = newIndexName;
					indexProperties.ObjectSchema = newSchema;
					indexProperties.ObjectName = newTableName;
					builder.AppendLine(indexProperties.GetScript(null, null));
				}
			}
			return builder.ToString();
		}

		public Image GetLeftImage()
		{
			return WizardPage.ToadWizardLeftSideImage;
		}

		public Image GetToadSmallImage()
		{
			return WizardPage.ToadWizardInteriorImage;
		}

		public Icon GetToadIcon()
		{
			return Util.Global.MainForm.Icon;
		}

		public Image GetOpenInEditorImage()
		{
			return GlobalImageListManager.ImageList.Images[278];
		}

		public void OpenInEditor(string script)
		{
			// Opens the script on the wizard's connection in the database given to the
			// constructor.
			ScriptUtils.OpenScriptInEditor(script, this._iconnection, this._defaultDatabase);
		}

		/// <summary>
		/// The help file and topic are returned exactly as they were passed to the constructor.
		/// </summary>
		public string HelpFile
		{
			get
			{
				return this._helpFile;
			}
		}

		public string HelpTopic
		{
			get
			{
				return this._helpTopic;
			}
		}

		#endregion
	}
}
