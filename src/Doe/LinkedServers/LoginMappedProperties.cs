/*
 * Holds one login mapping: a local name, a remote login and password, and an impersonation flag.
 * Equality, hashing and the == and != operators compare by property values through DoeUtils, and
 * cloning copies the four fields into a new instance. Default and DefaultSpecial build a fresh
 * preset instance on each read.
 */
using System;
using System.Diagnostics;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.LinkedServers
{
    public class LoginMappedProperties : ICloneable
    {
        private string _sName;
        private string _sRemoteLoginName;
        private string _sRemoteLoginPassword;
        private bool _bIsImpersonate;

        public string Name
        {
            [DebuggerStepThrough]
            get { return _sName; }
            [DebuggerStepThrough]
            set { _sName = value; }
        }

        public string RemoteLoginName
        {
            [DebuggerStepThrough]
            get { return _sRemoteLoginName; }
            set { _sRemoteLoginName = value; }
        }

        public string RemoteLoginPassword
        {
            [DebuggerStepThrough]
            get
            {
                return _sRemoteLoginPassword;
            }
            [DebuggerStepThrough]
            set { _sRemoteLoginPassword = value; }
        }

        public bool IsImpersonate
        {
            [DebuggerStepThrough]
            get { return _bIsImpersonate; }
            [DebuggerStepThrough]
            set { _bIsImpersonate = value; }
        }

        /// <summary>
        /// Returns a new instance on every read, so callers can change it without affecting later
        /// defaults. The preset has a null Name, an empty remote login and password, and
        /// impersonation on.
        /// </summary>
        public static LoginMappedProperties Default
        {
            get
            {
                LoginMappedProperties loginMappedProperties = new LoginMappedProperties
                                                                  {
                                                                      Name = null,
                                                                      RemoteLoginName = String.Empty,
                                                                      RemoteLoginPassword = String.Empty,
                                                                      IsImpersonate = true
                                                                  };
                return loginMappedProperties;
            }
        }

        /// <summary>
        /// Starts from Default and changes two fields: it has an empty rather than a null Name, and
        /// impersonation is off.
        /// </summary>
        public static LoginMappedProperties DefaultSpecial
        {
            get
            {
                LoginMappedProperties loginMappedProperties = Default;
                loginMappedProperties.Name = String.Empty;
                loginMappedProperties.IsImpersonate = false;

                return loginMappedProperties;
            }
        }

        /// <summary>
        /// Null or an object of any other type yields false; otherwise the result comes from
        /// DoeUtils comparing the properties of both objects.
        /// </summary>
        public override bool Equals(object oDefaultConnectionsStruct)
        {
            bool resultBool = false;

            LoginMappedProperties defaultConnectionsStructInfo = oDefaultConnectionsStruct as LoginMappedProperties;
            resultBool = defaultConnectionsStructInfo != null;

            if (resultBool)
            {
                resultBool = DoeUtils.EqualsByProperties(this, defaultConnectionsStructInfo);
            }
            return resultBool;
        }

        public override int GetHashCode()
        {
            int result = 0;

            // Delegated to DoeUtils, in step with the property-based Equals override.
            result = DoeUtils.GetHashCodeByProperties(this);

            return result;
        }

        public static bool operator ==(LoginMappedProperties serverStarupParamsStructSource, LoginMappedProperties serverStarupParamsStructTarget)
        {
            // Static object.Equals returns true for two nulls and false when only one is null, and
            // otherwise calls the Equals override, so neither operand needs a null check.
            return Equals(serverStarupParamsStructSource, serverStarupParamsStructTarget);
        }

        public static bool operator !=(LoginMappedProperties serverStarupParamsStructSource, LoginMappedProperties serverStarupParamsStructTarget)
        {
            return !(serverStarupParamsStructSource == serverStarupParamsStructTarget);
        }

        #region ICloneable Members
        public object Clone()
        {
            return CloneDeep();
        }

        /// <summary>
        /// Deep clone of instance of class.
        /// </summary>
        /// <returns> Return clone of instance.</returns>
        public LoginMappedProperties CloneDeep()
        {
            // MemberwiseClone copies all four fields. They are strings and a bool, so the copy
            // shares no changeable state with the source.
            LoginMappedProperties temp = (LoginMappedProperties)MemberwiseClone();

            return temp;
        }
        #endregion
    }
}
