using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Columns;

namespace Quest.Toad.SqlServer.Doe.Common.Key {
#region KeyPropertiesCollection
/// <summary>
/// A strongly typed collection of KeyProperties objects.
/// </summary>
public sealed class KeyPropertiesCollection : CollectionBase {

  //----------------------------------------
  //------------ member variables ----------

  ///<summary>The ColumnPropertiesCollection that this collection has a key for.</summary>
  private ColumnPropertiesCollection collection;


  //----------------------------------------
  //--------------- functions --------------

  /// <summary>
  /// Standard Constructor
  /// </summary>
  public KeyPropertiesCollection( ColumnPropertiesCollection collection ) {
    // Each key added later gets this column collection as its default when it has none of its own.
    this.collection = collection;
  }

  //----------------------------------------
  // These functions are required to create the specifically typed child collection.

  /// <summary>
  /// Retrieve a KeyProperties based on an index.
  /// </summary>
  public KeyProperties this[int index] {
    get { return((KeyProperties)List[index]); }
    set { List[index] = value; }
  }

  /// <summary>
  /// Standard add, takes an instance of KeyProperties.
  /// </summary>
  public int Add( KeyProperties value ) {
    return(List.Add( value ));
  }

  /// <summary>
  /// Standard index of.
  /// </summary>
  public int IndexOf( KeyProperties value ) {
    return(List.IndexOf( value ));
  }

  /// <summary>
  /// Standard insert.
  /// </summary>
  public void Insert( int index, KeyProperties value ) {
    List.Insert( index, value );
  }

  /// <summary>
  /// Standard remove.
  /// </summary>
  public void Remove( KeyProperties value ) {
    List.Remove( value );
  }

  /// <summary>
  /// Tests for existance using standard framework method.
  /// </summary>
  public bool Contains( KeyProperties value ) {
    return(List.Contains( value ));
  }

  //----------------------------------------
  // The following methods are inherited from CollectionBase and provide
  // hooks for other actions that can be performed when items are added,
  // removed, or even when the collection is cleared.

  /// <summary>
  /// Hook for performing additional tasks when items are inserted into the collection
  /// </summary>
  protected override void OnInsert( int index, object value ) {
    // OnValidate runs before this hook, so value is always an exact KeyProperties here. A key that
    // already has a ColumnCollection keeps it.
    KeyProperties keyProperties = value as KeyProperties;
    if(keyProperties.ColumnCollection == null) {
      keyProperties.ColumnCollection = this.collection;
    }
  }

  /// <summary>
  /// Hook for performing additional tasks when items are removed from the collection
  /// </summary>
  protected override void OnRemove( int index, object value ) {
  }

  /// <summary>
  /// Hook for performing additional tasks when items are updated in the collection
  /// </summary>
  protected override void OnSet( int index, object oldValue, object newValue ) {
  }

  /// <summary>
  /// Hook for performing additional tasks when validating an object being added to the collection
  /// </summary>
  protected override void OnValidate( object value ) {

    // This is an exact type test, so a subclass of KeyProperties is rejected as well. A null value
    // would throw here before the type check is reached.
    if(value.GetType() != typeof(KeyProperties)) {
      throw new ArgumentException( "value must be of type " + typeof(KeyProperties).Name, "value" );
    }

  }

  //----------------------------------------
  /// <summary>
  /// ToString
  /// </summary>
  public override string ToString() {

    // An empty collection returns an empty string, never null.
    if(Count == 0) return string.Empty;

    string strings = string.Empty;

    foreach(KeyProperties prop in this) {
      // A separator goes before every item except the first. Example: keys A, B and C give "A, B,
      // C".
      if(strings != string.Empty) {
        strings += ", ";
      }
      strings += prop.ToString();
    }

    return(strings);

  }

  /// <summary>
  /// Appends the script of each key, separated by commas.
  /// </summary>
  public StringBuilder GetScript( StringBuilder sbScript, ScriptOptions scriptOptions ) {

    KeyProperties keyProperties;

    for(int ndx = 0; ndx < Count; ndx++) {

      keyProperties = this[ ndx ];

      // The comma is written after the previous key's script and before this key's. The last key
      // gets no trailing comma, so the caller can append more text directly.
      if(ndx > 0) {
        sbScript.AppendLine( ConstStrings.SqlDelimiter_Comma );
      }

     keyProperties.GetScript( sbScript, scriptOptions ); 

    }

    // Returns the same builder it was given, so calls can be chained.
    return(sbScript);
  }

  //----------------------------------------
}
#endregion

}
