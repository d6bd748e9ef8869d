/*
 * Represents a stored procedure parameter as a child node. An output parameter gets direction
 * InputOutput and input-only gets Input, and the icon and description follow from that direction.
 * It also keeps the parameter's cursor flag.
 */
using System.Data;
using Quest.Toad.Db;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.StoredProcs
{
    internal sealed class StoredProcParamChildTrl : ParameterChildTrl
    {
        public StoredProcParamChildTrl(string location, IConnection connection, ChildParam param)
            : base(location, connection, param, param.IsOutput ? ParameterDirection.InputOutput : ParameterDirection.Input)
        {
            this.isCursor = param.IsCursor;
            // Output and input parameters get different icon indexes.
            this.ImageIndex = param.IsOutput ? 797 : 796;
        }

        public override string Description
        {
            get
            {
                // Output and InputOutput share the "Input/Output" text, and any other direction
                // gives an empty string. Each text goes through Global.GetString keyed by this
                // type.
                switch (this.Direction)
                {
                    case ParameterDirection.InputOutput:
                    case ParameterDirection.Output:
                        return Global.GetString(typeof(StoredProcParamChildTrl), "Input/Output");
                    case ParameterDirection.Input:
                        return Global.GetString(typeof(StoredProcParamChildTrl), "Input");
                    default:
                        return string.Empty;
                }
            }
        }

        private bool isCursor;
        public bool IsCursor
        {
            get { return isCursor; }
            set { isCursor = value; }
        }
    }
}
