/*
 * Models an extended stored procedure for the create, create-like and alter editors, and builds
 * the T-SQL that adds it to master or drops it and adds it again. The TRL constructor reads the
 * name, owner and DLL path, then stores a copy of itself in pl_old. GenerateScript for Alter
 * produces text only when CompareTo against that copy is non-zero.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.ExtendedStoredProcs;
using Quest.Toad.Trl;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.ExtendedStoredProcedure
{
    internal sealed class ExtendedSPProperties : BaseGlobalizedObject, ICloneable, IComparable
    {
        #region Members

        private string name;
        private string owner;
        private string path;
        /// <summary>
        /// Copy taken at the end of the TRL constructor. It is null for objects built with the
        /// action-type constructor, and IsNameChanged then reports true.
        /// </summary>
        private ExtendedSPProperties pl_old;
        private EnumActionType actionType;
        private ITrl _itrl;

        #endregion

        #region Public properties

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        #endregion

        #region Constructors

        public ExtendedSPProperties(EnumActionType actionType)
        {
            this.actionType = actionType;

            name = String.Empty;
            path = String.Empty;
            owner = String.Empty;
        }

        public ExtendedSPProperties(ExtendedStoredProcTrl trl, EnumActionType actionType)
        {
            this.actionType = actionType;
            _itrl = trl;

            name = trl.Name;
            owner = String.Empty;
            // The owner comes from the second parser extra value only when at least two are
            // present; otherwise it stays empty.
            if ((trl.Parser.Extra != null) && (trl.Parser.Extra.Length >= 2))
            {
                owner = trl.Parser.Extra[1];
            }

            // Reads the DLL location through a properties TRL whose location is this TRL's
            // location with /PROPERTIES appended.
            ExtendedStoredProcPropertiesTrl prl = new ExtendedStoredProcPropertiesTrl(trl.ToString() + "/PROPERTIES", trl.Connection);
            path = prl.DllLocation;

            // Must run last so that the copy holds the name, owner and path just loaded.
            pl_old = Clone() as ExtendedSPProperties;
        }

        #endregion

        #region Main Public methods

        public bool IsRecreateScriptGenerated
        {
            get
            {
                return actionType == EnumActionType.Alter &&
                    CompareTo(pl_old) != 0;
            }
        }

        public bool IsNameChanged()
        {
            if (pl_old == null)
            {
                return true;
            }
            return pl_old.Name != Name;
        }

        public string GenerateScript()
        {
            StringBuilder sb = new StringBuilder();

            switch (actionType)
            {
                case EnumActionType.Create:
                case EnumActionType.CreateLike:
                    // sb is empty on a direct Create or CreateLike. The Alter branch arrives here
                    // with its USE and drop text already appended, and this check keeps a second
                    // USE from being added.
                    if (sb.Length == 0 && ScriptOptions.UseStatementEnabled)
                    {
                        sb.Append("USE [master];");
                        sb.Append(Environment.NewLine);
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    }
                    if (ScriptOptions.CheckForExistenceEnabled)
                    {
                        sb.AppendLine(String.Format("IF NOT EXISTS {0}", ScriptUtils.GetIfExistsClause(_itrl)));
                    }
                    // DuplicateQuotas is applied to the name and path before they are placed
                    // inside the N'...' literals.
                    sb.Append(string.Format("EXEC sp_addextendedproc N'{0}', N'{1}';", DoeUtils.DuplicateQuotas(name), DoeUtils.DuplicateQuotas(path)));
                    ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                    break;
                case EnumActionType.Alter:
                    if (IsRecreateScriptGenerated)
                    {
                        sb.Append("USE [master];");
                        sb.Append(Environment.NewLine);
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                        // Drops the procedure under its current name. Control then jumps into the
                        // Create case, which adds it again with the current path.
                        sb.Append(String.Format("EXEC sp_dropextendedproc  N'{0}';", DoeUtils.DuplicateQuotas(name)));
                        ScriptUtils.AppendGoCommand(sb, ScriptOptions);
                        goto case EnumActionType.Create;
                    }
                    // An Alter with no detected difference returns an empty script.
                    break;
            }

            return sb.ToString();
        }

        #endregion

        #region Implementation of ICloneable

        public object Clone()
        {
            // Copies the name, path and owner and keeps the action type; the TRL and the stored
            // copy are not carried over.
            return new ExtendedSPProperties(actionType)
            {
                Name = Name,
                Path = Path,
                owner = owner
            };
        }

        #endregion

        #region Implementation of IComparable

        public int CompareTo(object obj)
        {
            if ((obj == null) || !(obj is ExtendedSPProperties))
            {
                return -1;
            }

            ExtendedSPProperties esp = obj as ExtendedSPProperties;

            if (Path == esp.Path && Name == esp.owner + "." + esp.Name) return 0;
            return -1;
        }

        #endregion
    }

}
