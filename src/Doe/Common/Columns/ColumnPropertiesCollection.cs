/*
 * Holds the columns as a BindingList that builds each new row itself. OnAddingNew makes a
 * ColumnProperties2 from the connection, the database name callback and the standard types chosen
 * by the list kind, so a grid or the collection editor calling AddNew gets a ready column. The two
 * static LoadExtendedProperties overloads fill the columns' ExtendedProperties once the columns
 * are in the list. One reads from an ExtendedPropertiesListTrl already loaded, the other from the
 * connection and the object's database, schema and name. Both first give every column an empty
 * list and key the columns by ColumnName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Trl.ExtendedProperties;

namespace Quest.Toad.SqlServer.Doe.Common.Columns
{
    /// <summary>
    /// The columns of a table a routine returns (or of a table type): a bindable list whose new
    /// columns get the connection, the database name callback and the standard types the list
    /// kind allows.
    /// </summary>
    [TypeConverter(typeof(ColumnPropertiesCollectionConverter))]
    public sealed class ColumnPropertiesCollection : BindingList<ColumnProperties2>
    {
        #region - constructor -

        /// <summary>
        /// The three values are kept for OnAddingNew; the connection and the callback can also be
        /// read back through Connection and GetDatabaseNameMethod.
        /// </summary>
        public ColumnPropertiesCollection(IConnection connection, EnumStandardTypeListType enumStandardTypeListType, GetDatabaseNameDelegate getDatabaseNameMethod)
        {
            _iconnection = connection;
            _enumStandardTypeListType = enumStandardTypeListType;
            _getDatabaseNameMethod = getDatabaseNameMethod;
            // BindingList runs AddNew only when AllowNew is true. With it set, AddNew reaches
            // OnAddingNew below, which supplies the column itself.
            AllowNew = true;
        }

        #endregion

        #region - Properties -

        public IConnection Connection
        {
            get { return _iconnection; }
        }

        public GetDatabaseNameDelegate GetDatabaseNameMethod
        {
            get { return _getDatabaseNameMethod; }
        }

        #endregion

        /// <summary>
        /// A new column: int, with the types the list kind allows.
        /// </summary>
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            // The base AddNew passes empty event arguments, so a column is made here; an object
            // already put in the arguments is kept.
            if (e.NewObject == null)
            {
                // Every new column shares this list's connection and callback, and is marked for
                // creation. The allowed types are worked out anew for each added column from the
                // list kind.
                e.NewObject = new ColumnProperties2(
                    _iconnection,
                    _getDatabaseNameMethod,
                    DataTypeClass2.GetAllowedStandardTypes(_iconnection, _enumStandardTypeListType),
                    false,
                    EnumActionType.Create);
            }
            // The base method raises AddingNew, whose handlers see the column made above and may
            // replace it.
            base.OnAddingNew(e);
        }

        #region - Static Members -

        /// <summary>
        /// Loads the extended properties of every column from the object's extended properties
        /// list.
        /// </summary>
        public static void LoadExtendedProperties(
            EnumActionType actionType,
            ColumnPropertiesCollection columnPropertiesCollection,
            ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoColumnsHandler,
            ExtendedPropertiesListTrl extendedPropertiesListTrl)
        {
            // Every column gets a new, empty list first, so the values read below start from
            // nothing even when the columns were loaded before.
            foreach (ColumnProperties2 columnProperties in columnPropertiesCollection)
            {
                columnProperties.ExtendedProperties = new ExtendedPropertiesPL();
            }

            // The columns are passed with ColumnName as the key selector and ExtendedProperties as
            // the list selector; the source is the object's list read beforehand.
            ExtendedPropertiesPL.Initialize<ColumnProperties2>(
                actionType,
                extendedPropertiesListTrl,
                getObjectInfoColumnsHandler,
                columnPropertiesCollection.Cast<ColumnProperties2>(),
                columnPropertiesPar => columnPropertiesPar.ColumnName,
                columnPropertiesPar => columnPropertiesPar.ExtendedProperties,
                null);
        }

        /// <summary>
        /// Loads the extended properties of every column of the object; when the description is
        /// handled separately, a second pass fills Description and DescriptionDefined.
        /// </summary>
        public static void LoadExtendedProperties(
            EnumActionType actionType,
            ColumnPropertiesCollection columnPropertiesCollection,
            ExtendedPropsObjectInfo.GetObjectInfoLevel2Handler getObjectInfoColumnsHandler,
            IConnection iconnection,
            String sDatabaseName,
            String sSchemaName,
            String sObjectLevel1Name,
            Boolean bProcessMSDescriptionSeparately)
        {
            // As in the other overload, every column starts with an empty list.
            foreach (ColumnProperties2 columnProperties in columnPropertiesCollection)
            {
                columnProperties.ExtendedProperties = new ExtendedPropertiesPL();
            }

            // The first pass reads from the connection for the object named by database, schema
            // and first-level name, and fills each column's own ExtendedProperties. The last
            // argument is true when the description is handled separately and null otherwise.
            ExtendedPropertiesPL.Initialize<ColumnProperties2>(
                actionType,
                iconnection,
                sDatabaseName,
                sSchemaName,
                sObjectLevel1Name,
                getObjectInfoColumnsHandler,
                columnPropertiesCollection.Cast<ColumnProperties2>(),
                columnPropertiesPar => columnPropertiesPar.ColumnName,
                columnPropertiesPar => columnPropertiesPar.ExtendedProperties,
                bProcessMSDescriptionSeparately ? true : null);
            // The second pass gathers into dicDescriptions instead of the columns, so the columns'
            // ExtendedProperties from the first pass stay as they are.
            if (bProcessMSDescriptionSeparately)
            {
                // Keyed by the column objects themselves and sized for one entry per column.
                Dictionary<ColumnProperties2, ExtendedPropertiesPL> dicDescriptions = new Dictionary<ColumnProperties2, ExtendedPropertiesPL>(columnPropertiesCollection.Count);

                ExtendedPropertiesPL.Initialize<ColumnProperties2>(
                    actionType,
                    iconnection,
                    sDatabaseName,
                    sSchemaName,
                    sObjectLevel1Name,
                    getObjectInfoColumnsHandler,
                    columnPropertiesCollection.Cast<ColumnProperties2>(),
                    columnPropertiesPar => columnPropertiesPar.ColumnName,
                    delegate(ColumnProperties2 columnPropertiesPar)
                    {
                        // The list selector makes a column's list on its first request and returns
                        // that same list after, so only columns asked for get an entry.
                        ExtendedPropertiesPL extendedPropertiesPL;
                        if (!dicDescriptions.TryGetValue(columnPropertiesPar, out extendedPropertiesPL))
                        {
                            extendedPropertiesPL = new ExtendedPropertiesPL();
                            dicDescriptions.Add(columnPropertiesPar, extendedPropertiesPL);
                        }
                        return extendedPropertiesPL;
                    },
                    false);

                // For each column with at least one property, the first property's value becomes
                // Description. A column with no entry, or with an empty list, keeps its
                // Description and DescriptionDefined.
                foreach (KeyValuePair<ColumnProperties2, ExtendedPropertiesPL> pair in dicDescriptions)
                {
                    if (pair.Value.Properties.Count > 0)
                    {
                        pair.Key.Description = pair.Value.Properties[0].Value;
                        // DescriptionDefined follows the value, so a null value sets it false.
                        pair.Key.DescriptionDefined = pair.Key.Description != null;
                    }
                }
            }
        }

        #endregion - Static Members -

        #region - Private Members -

        /// <summary>
        /// Set once in the constructor and read by OnAddingNew for every new column; the list kind
        /// decides which standard types a new column may take.
        /// </summary>
        private readonly IConnection _iconnection;
        private readonly GetDatabaseNameDelegate _getDatabaseNameMethod;
        private readonly EnumStandardTypeListType _enumStandardTypeListType;

        #endregion - Private Members -
    }
}
