using System.Text;

namespace Quest.Toad.SqlServer.Common
{
  /// <summary>
  /// This is the placeholder for scripts.
  /// 'Recreated' property should be 'true' if the script is a re-creation of an existing item.
  /// 'ObjectsCounter' - is a number of processed objects
  /// </summary>
  public class ScriptClass
  {
    /// <summary>
    /// Both script fields start empty rather than null, so Length and ToString work on a new
    /// instance.
    /// </summary>
    private string _script = string.Empty;
    private string _ansiNullsAndQIScript = string.Empty;
    private bool _recreated;
    private int _objectsCounter;
    private object _tag;

    #region constructors
    public ScriptClass()
    {
    }

    /// <summary>
    /// The builder's text is copied at construction, so later appends to the builder do not change
    /// Script.
    /// </summary>
    public ScriptClass( StringBuilder sb )
    {
      _script = sb.ToString();
    }

    public ScriptClass( string script )
    {
      _script = script;
    }

    public ScriptClass( string script, bool recreated )
    {
      _script = script;
      _recreated = recreated;
    }
    #endregion

    #region properties
    public string Script
    {
      get { return _script; }
      set
      {
        _script = value;
      }
    }

    public string AnsiNullsAndQIScript
    {
      get { return _ansiNullsAndQIScript; }
      set 
      {
        _ansiNullsAndQIScript = value;
      }
    }

    public bool Recreated
    {
      get { return _recreated; }
      set { _recreated = value; }
    }

    /// <summary>
    /// This is the length of Script only; AnsiNullsAndQIScript is not counted. It throws if Script
    /// has been set to null.
    /// </summary>
    public int  Length
    {
      get { return Script.Length; }
    }

    public int ObjectsCounter
    {
      get { return _objectsCounter; }
      set { _objectsCounter = value; }
    }

    /// <summary>
    /// This holds caller-defined data that this class never reads.
    /// </summary>
    public object Tag
    {
      get { return _tag; }
      set { _tag = value; }
    }
    #endregion

    /// <summary>
    /// ToString can be used for viewing the result
    /// </summary>
    public override string ToString()
    {
      // This returns only the main script, without the AnsiNullsAndQIScript text.
      return Script;
    }
  }
}
