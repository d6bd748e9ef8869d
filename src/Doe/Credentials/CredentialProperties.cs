/*
 * Holds the editable state of a server credential for a property grid and turns it into a T-SQL
 * script. One constructor starts a blank credential for creation. The other loads the name and
 * identity through the tree-location objects, masks the password with a placeholder, and snapshots
 * itself through Clone so ChangedIdentity can compare against it later. The Password and
 * ConfirmPassword setters record whether the user has touched the password. GetScript reads that
 * flag together with the action type to decide whether to script anything and whether to include
 * the password.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Credentials;
using Quest.Toad.Trl;
using Trl = Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.Credentials
{
    internal sealed class CredentialProperties : Quest.Toad.SqlServer.Doe.Base.BaseGlobalizedObject
    {
        private CredentialPropertiesTrl _credentialPropertiesTrl = null;

        private ITrl
            _trl;

        private string
            _credentialname;

        private string
            _identity;

        private string
            _password;

        private string
            _confirmpassword;

        private bool
            _changedPassword;

        private Quest.Toad.Db.IConnection _connection;

        private EnumActionType
            _actiontype;

        private CredentialProperties
            _originalcredential = null;

        /// <summary>
        /// Starts an empty credential in Create mode; _originalcredential stays null here, and
        /// ChangedIdentity does not read it while the action type is Create.
        /// </summary>
        public CredentialProperties(Quest.Toad.Db.IConnection connection)
        {
            _credentialname = string.Empty;
            _identity = string.Empty;
            _password = string.Empty;
            _changedPassword = false;
            _confirmpassword = string.Empty;
            _actiontype = EnumActionType.Create;
        }

        public CredentialProperties(CredentialTrl credentiaTrl, EnumActionType actionType)
        {
            this._trl = credentiaTrl;
            _connection = credentiaTrl.Connection;
            // The credential name comes from the parser's Schema value of the tree location, while
            // the identity is read from the PROPERTIES child location built on the next line.
            _credentialname = credentiaTrl.Parser.Schema;
            _credentialPropertiesTrl = new CredentialPropertiesTrl(credentiaTrl.Location + "/PROPERTIES", _connection);
            _identity = _credentialPropertiesTrl.CredentialIdentity;
            _changedPassword = false;

            // Both fields get the same mask so the grid shows a filled, matching password without
            // the real one; the changed flag stays false, so GetScript leaves this placeholder out
            // of an Alter script.
            _confirmpassword = _password = "********";

            _actiontype = actionType;
            // The snapshot is taken after all fields are loaded, because ChangedIdentity compares
            // the current identity against it.
            _originalcredential = this.Clone() as CredentialProperties;
        }

        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actiontype; }
            set
            {
                if (_actiontype != value)
                {
                    _actiontype = value;
                }
            }
        }

        [Browsable(false)]
        public string Identity
        {
            get { return _identity; }
            set
            {
                if (_identity != value)
                {
                    _identity = value;
                }
            }
        }

        [Browsable(false)]
        public string Name
        {
            get { return _credentialname; }
            set
            {
                if (_credentialname != value)
                {
                    _credentialname = value;
                }
            }
        }
        
		[PasswordPropertyText(true)]
        [PropertyOrder(1)]
        [GlobalizedCategory("Authentication")]
        [GlobalizedName("Password")]
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    // On the first edit outside Create mode the confirmation is cleared so the
                    // user has to retype it for the new value; later edits skip this step because
                    // the flag is already set.
                    if( !_changedPassword && ( _actiontype != EnumActionType.Create ) )
                    {
                        _changedPassword = true;
                        _confirmpassword = string.Empty;
                    }
                }
            }
        }

        [GlobalizedCategory("Authentication")]
        [PasswordPropertyText(true)]
        [GlobalizedName("Confirm password")]
        [PropertyOrder(5)]
        public string ConfirmPassword
        {
            get { return _confirmpassword; }
            set
            {
                if (_confirmpassword != null)
                {
                    _confirmpassword = value;
                    // Mirrors the Password setter: the first edit outside Create mode wipes the
                    // masked password, so both fields must be entered again.
                    if (!_changedPassword && (_actiontype != EnumActionType.Create))
                    {
                        _changedPassword = true;
                        _password = string.Empty;
                    }
                }
            }
        }

        protected override void CalculateEditable()
        {
            SetEditable("Password", true);
            SetEditable("ConfirmPassword", true);
        }

        protected override void CalculateVisible()
        {
            SetVisible("Password", true);
            SetVisible("ConfirmPassword", true);
        }

        public string GetScript()
        {
            // Scripts unless the action is Alter with nothing changed; for example, an Alter where
            // only the identity differs from the snapshot still produces a script, while an
            // untouched Alter returns an empty string.
            if ( _actiontype != EnumActionType.Alter || (
                ( _actiontype != EnumActionType.Create && ChangedIdentity( ) )
                ||
                _changedPassword
                ) )
            {
                ScriptOptions scriptops = this.ScriptOptions;
                StringBuilder sb = new StringBuilder();

                if (scriptops.UseStatementEnabled)
                {
                    sb.Append("USE [master];");
                    ScriptUtils.AppendGoCommand(sb, scriptops);
                }

                if (scriptops.CheckForExistenceEnabled)
                {
                    // The existence guard flips with the action: creation runs only when the
                    // credential is absent, and any other action runs only when it is present.
                    sb.Append((_actiontype != EnumActionType.Create) ? "IF EXISTS " : "IF NOT EXISTS ");
                    sb.AppendLine(ScriptUtils.GetIfExistsClause(this._trl));
                    sb.AppendLine("BEGIN");
                }

                // Any action other than Alter includes a non-empty password, while Alter includes
                // it only after the user changed it. For example, an Alter with the password
                // untouched gives false, so null is passed and the mask is not scripted.
                bool bIncludePassword = (_actiontype != EnumActionType.Alter && !string.IsNullOrEmpty(_password)) ||
                                 (_changedPassword && _actiontype != EnumActionType.Create);

                // Every action other than Create is scripted as an alter of the credential.
                ScriptUtils.GetScriptCredential(sb, scriptops, (_actiontype != EnumActionType.Create) ? EnumActionType.Alter : EnumActionType.Create, _credentialname, _identity, bIncludePassword ? _password : null);

                if (scriptops.CheckForExistenceEnabled)
                {
                    sb.AppendLine();
                    sb.Append("END;");
                }

                ScriptUtils.AppendGo(sb, scriptops);
                return sb.ToString();
            }
            return string.Empty;
        }

        public object Clone()
        {
            // The copy is built in Create mode, so assigning Password here does not set the
            // changed flag on it.
            return new CredentialProperties(_connection)
                       {
                           Name = _credentialname,
                           Identity = _identity,
                           Password = _password,
                       };
        }

        public bool ChangedIdentity()
        {
            // In Create mode there is no original to compare with, so the identity never counts as
            // changed.
            if (_actiontype != EnumActionType.Create)
            {
                if (_originalcredential.Identity != _identity)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
