/*
 * Mutable holder for a user-defined data type's name and owner.
 */
using System.Drawing.Design;

namespace Quest.Toad.SqlServer.Doe.Rules {
  ////////////////////////////////////////////////////////////
  // Class: RuleUddtProperties
  ///////////////////////////////////////////////////////////

  public sealed class RuleUddtProperties {

    private string _nameUDDT;
    private string _ownerUDDT;
    
    /// <summary>
    /// Both values are stored as given, with no checks for null or empty strings.
    /// </summary>
    public RuleUddtProperties(string name, string owner) {
      _nameUDDT = name; _ownerUDDT = owner; 
    }

    public string NameUDDT {
      get { return _nameUDDT; }
      set {_nameUDDT = value; }
    }
    public string OwnerUDDT {
      get { return _ownerUDDT; }
      set { _ownerUDDT = value; }
    }

  } // end of class: RuleUddtProperties

} // end ns Quest.Toad.SqlServer.Doe.Rules
