/*
 * Holds the flags for one user-defined function: CLR, system, encrypted and schema-bound, plus its
 * UdfType. The class is serializable and cloneable. Clone copies the five stored values into a new
 * instance. FolderName is computed from IsSystemObject: it returns the system folder string for
 * system objects and null otherwise.
 */
using System;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    [Serializable]
    public sealed class UdfTrlData : ICloneable
    {
        private bool _isCLRType;
        private bool _isSystemObject;
        private bool _isEncrypted;
        private UdfType functionType; 
        private bool _schemaBinding;


        public bool IsCLRType
        {
            get { return _isCLRType; }
            set { _isCLRType = value; }
        }

        public bool IsSystemObject
        {
            get { return _isSystemObject; }
            set { _isSystemObject = value; }
        }

        public bool IsEncrypted
        {
            get { return _isEncrypted; }
            set { _isEncrypted = value; }
        }

        public UdfType FunctionType
        {
            get { return functionType; }
            set { functionType = value; }
        }

        public bool SchemaBinding
        {
            get { return _schemaBinding; }
            set { _schemaBinding = value; }
        }

        /// <summary>
        /// This is computed on each read rather than stored, so it follows IsSystemObject. Null
        /// means the function goes in no special folder.
        /// </summary>
        public string FolderName
        {
            get
            {
                if (IsSystemObject)
                {
                    return ObjectTrl.SystemFolderString;
                }
                else
                {
                    return null;
                }
            }
        }

        public object Clone()
        {
            // Only the five stored values are copied. FolderName needs no copy because it is
            // derived.
            UdfTrlData data = new UdfTrlData
                                  {
                                      IsCLRType = this.IsCLRType,
                                      IsEncrypted = this.IsEncrypted,
                                      IsSystemObject = this.IsSystemObject,
                                      FunctionType = this.FunctionType,
                                      SchemaBinding = this.SchemaBinding
                                  };
            return data;
        }
    }
}
