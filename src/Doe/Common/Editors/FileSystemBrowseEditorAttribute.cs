/*
 * An attribute that tags a single property with an EnumBrowseType, which the constructor stores
 * and DialogType returns.
 */
using System;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Common.Editors
{
  /// <summary>
  /// Only one instance is allowed per property, and overrides in derived classes inherit it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true )]
  public class FileSystemBrowseEditorAttribute : Attribute
  {
    private EnumBrowseType m_dialogType;
		
    public FileSystemBrowseEditorAttribute(EnumBrowseType dialogType)
    {
      this.m_dialogType = dialogType;
    }

    public EnumBrowseType DialogType { get { return m_dialogType; } }
  }
}
