/*
 * Represents a provider by name in the trl tree without loading any data. The name comes from the
 * location's Schema, GenerateData returns null, and Clone rebuilds an equal location from the name
 * and copies the description.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    public sealed class ProviderTrl : CachedTrl, ICloneable
    {
      public ProviderTrl(string trl, IConnection conn) : base(trl, conn)
      {
        Name = Parser.Schema;
      }

      object ICloneable.Clone()
      {
        // The clone's location copies this one with Schema set to Name. Description is copied by
        // hand because the constructor does not set it.
        ProviderTrl trl = new ProviderTrl(new TrlParser(this){Schema = Name}.Trl, Connection);
        trl.Description = Description;
        return trl;
      }

      public override string Description
      {
        get; set;
      }

      public static string GetProviderTrlLocation(IConnection connection, string providerName)
      {
        return new TrlParser(connection.TypeTrl) {Type = "PROVIDER", Schema = providerName}.Trl;
      }

      public static ITrl GetProviderTrl(IConnection connection, string providerName)
      {
          return new ProviderTrl(GetProviderTrlLocation(connection, providerName), connection);
      }

      protected override object GenerateData
      {
        get { return null; }
      }
    }
}
