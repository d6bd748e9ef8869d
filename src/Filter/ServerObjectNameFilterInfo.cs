/*
 * A filter on server object names for the SQL filter framework. It holds one string filter on the
 * object name and picks a plain or lowercased name column depending on case sensitivity. It also
 * takes part in cloning, equality and hashing. Serialization goes through ModuleSettings' custom
 * serializer and deserializer, not default field serialization.
 */
using System;
using System.Runtime.Serialization;
using Quest.Toad.Filter;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Settings;

namespace Quest.Toad.SqlServer.Filter
{
  [Serializable]
  public sealed class ServerObjectNameFilterInfo : SSSqlFilterInfo
  {
    private StringFilterInfo _objectName;

    public ServerObjectNameFilterInfo()
    {
      Init();
    }

    public ServerObjectNameFilterInfo( ServerObjectNameFilterInfo copy ) : base( copy )
    {
      // Clones the name filter so the copy and the source do not share one instance; copy and its
      // name filter must not be null.
      _objectName = (StringFilterInfo)copy._objectName.Clone();
    }

    private void Init()
    {
      _objectName = new UnicodeStringFilterInfo();
    }

    public ServerObjectNameFilterInfo( SerializationInfo sinfo, StreamingContext sc )
    {
      ModuleSettings.CustomDeserializer( this, sinfo, sc );
    }
    
    public override object Clone()
    {
      return new ServerObjectNameFilterInfo( this );
    }

    #region [====== Sql Filter Props ======]

    [PropertyOrder( 5 )]
    [GlobalizedName( "Object Name" )]
    [SqlFilterColumn( "obj.name", "LOWER(obj.name)" )]
    public StringFilterInfo ObjectName
    {
      get { return _objectName; }
    }

    #endregion

    protected override string GetColumnName()
    {
      // With CaseSensitive false this returns the second expression from the SqlFilterColumn
      // attribute on ObjectName.
      return CaseSensitive ? "obj.name" : "LOWER(obj.name)";
    }

    public override int GetHashCode()
    {
      int retVal = base.GetHashCode();
      if( ObjectName != null )
      {
        // The name filter is folded in with XOR because Equals also compares ObjectName, which
        // keeps equal filters hashing alike.
        retVal ^= ObjectName.GetHashCode();
      }
      return retVal;
    }

    public override bool Equals( object obj )
    {
      if( !base.Equals( obj ) )
      {
        return false;
      }
      var sfil = obj as ServerObjectNameFilterInfo;
      // Reached only when base equality holds; any object of another type gives false.
      return sfil != null && ObjectName.Equals( sfil.ObjectName );
    }

    public override void GetObjectData( SerializationInfo info, StreamingContext context )
    {
      ModuleSettings.CustomSerializer( this, info, context );
    }
  }
}
