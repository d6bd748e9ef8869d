using System;
using System.Text;
using Quest.Toad.Filter;

namespace Quest.Toad.SqlServer.Filter
{
  /// <summary>
  /// Turns a filter pattern typed by the user (* for any run of characters, ? for one character)
  /// into a SQL Server LIKE pattern. The characters that LIKE itself treats as wildcards (%, _
  /// and [) are bracketed first, so they match only themselves.
  /// </summary>
  public sealed class SSPatternConverter : PatternConverter
  {
    /// <summary>
    /// The shared instance used by all SQL Server filters.
    /// </summary>
    public static new readonly SSPatternConverter Instance = new SSPatternConverter();

    private SSPatternConverter()
    {
    }

    public override string Convert( string pattern )
    {
      if( pattern == null )
      {
        return null;
      }

      StringBuilder sb = new StringBuilder( pattern.Length + 8 );
      foreach( char c in pattern )
      {
        switch( c )
        {
          case '[':
            sb.Append( "[[]" );
            break;
          case '%':
            sb.Append( "[%]" );
            break;
          case '_':
            sb.Append( "[_]" );
            break;
          case '*':
            sb.Append( '%' );
            break;
          case '?':
            sb.Append( '_' );
            break;
          default:
            sb.Append( c );
            break;
        }
      }
      return sb.ToString();
    }
  }
}
