/*
 * Lists the Service Broker message types of one database, whose name sits in the locator's Schema
 * slot and is passed as @DatabaseName. After loading, Done rewrites the single-letter Validation
 * codes into ValidationMessageTypes names, hides Id, relabels Schema and commits the changes.
 * CreateTrl later parses those names back into the enum to configure each
 * ServiceBrokerMessageTypeTrl. GetMessageTypesForContracts copies the child names into contract
 * message type entries. Init must run before construction so that sqlQuery is set.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Norlera.ServiceBroker.MessageTypes;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.ServiceBroker
{
   public class ServiceBrokerMessageTypesListTrl : SSFilteredSqlTrl, ITrlImages
   {
      private static Sql sqlQuery;
      public ServiceBrokerMessageTypesListTrl(string trl, IConnection conn)
         : base(trl, conn)
      {
         Sql = sqlQuery;
         Parameters = new object[]{ 
            new SqlParameter("@DatabaseName", Parser.Schema) 
         };
         Description = Common.Utils.TrlTypeNameToToadObjectType(this).GetGlobalizedName();
      }

      protected override void Done(object sender, EventArgs args)
      {
         string validationText;
         string collectionName;
         // The rewrite must happen before CreateTrl runs, because CreateTrl parses Validation as
         // an enum name rather than a letter code.
         foreach (FastRow row in FastTable.Rows)
         {
            validationText = row.ReadSqlStringField("Validation");
            collectionName = row.ReadSqlStringField("Collection Name");
            row["Validation"] = ConvertValidation(validationText, collectionName);
         }

         FastUtil.HideColumn(FastTable, "Id");
         FastUtil.RenameCaption(FastTable, "Schema", "Schema collection");
         // Commits the rewritten Validation values before CompletelyDone signals completion.
         FastTable.AcceptChanges();
         CompletelyDone();
      }

      protected override ITrl CreateTrl(FastRow row)
      {
         var name = (string) row["Message Type Name"];
         var owner = (string)row["Owner"];
         ServiceBrokerMessageTypeTrl trl = ServiceBrokerMessageTypeTrl.GetTrl(Connection, Parser.Schema, owner, name);

         ValidationMessageTypes validation;
         // The parse ignores case; when it fails, validation holds the enum's zero value and the
         // trl's ValidationMessageTypes is left unset.
         if (Enum.TryParse((string)row["Validation"], true, out validation))
         {
            trl.ValidationMessageTypes = validation;
         }
         // Only VALID_XML rows copy the schema collection name and owner, and the owner is read
         // from the Schema column.
         if (validation == ValidationMessageTypes.VALID_XML)
         {
            trl.SchemaCollectionName = row.ReadSqlStringField("Collection Name");
            trl.SchemaCollectionOwner = row.ReadSqlStringField("Schema");
         }
         return trl;
      }
      public List<Norlera.ServiceBroker.Contracts.MessageType> GetMessageTypesForContracts()
      {
         var contractList = new List<Norlera.ServiceBroker.Contracts.MessageType>();

         // Each child from GetTrls is cast to ServiceBrokerMessageTypeTrl, and only its name is
         // copied into the contract entry.
         foreach(ServiceBrokerMessageTypeTrl trl in GetTrls())
         {
            var contract = new Norlera.ServiceBroker.Contracts.MessageType();
            contract.MessageTypeName = trl.Parser.DatabaseObject;
            contractList.Add(contract);
         }
         return contractList;
      }

      private static string ConvertValidation(string strValidation, string strCollection)
      {
         // Mapping after Trim: "N" gives NONE, "E" gives EMPTY, "X" with a non-empty collection
         // gives VALID_XML, "X" with an empty collection gives WELL_FORMED_XML, and any other code
         // gives NONE.
         switch (strValidation.Trim())
         {
            case "N":
               return ValidationMessageTypes.NONE.ToString();
            case "E":
               return ValidationMessageTypes.EMPTY.ToString();
            case "X":
               if (strCollection.Length > 0)
               {
                  return ValidationMessageTypes.VALID_XML.ToString();
               }
               return ValidationMessageTypes.WELL_FORMED_XML.ToString(); 
         }
         return ValidationMessageTypes.NONE.ToString();
      }

      #region ITrl Members
      public int ImageIndex
      {
         get { return 834; }
      }

      public int SelectedImageIndex { get { return ImageIndex; } }
      public int StateImageIndex { get { return ImageIndex; } }
      #endregion

      public static string GetTrlLocator(IConnection iconnection, string databaseName)
      {
         // The database name goes into the Schema slot, which the constructor reads back for
         // @DatabaseName.
         TrlParser parser = new TrlParser(iconnection.TypeTrl)
         { Type = "SERVICEBROKERMESSAGETYPE", Schema = databaseName };
         return parser.Trl;
      }

      public static ServiceBrokerMessageTypesListTrl GetTrl(IConnection iconnection, string databaseName)
      {
         string value = GetTrlLocator(iconnection, databaseName);
         var trl = new ServiceBrokerMessageTypesListTrl(value, iconnection);
         return trl;
      }

      public static void Init()
      {
         sqlQuery = new Sql(typeof(ServiceBrokerMessageTypesListTrl), 
                            "ServiceBrokerMessageTypesListTrl", 
                            "Message types ", 
                            Query.ServiceBroker.ServiceBrokerMessageTypes, 
                            "SqlServer",
                            "9.0");
      }
   }
}
