/*
 * Represents a server process as a TRL object that can link to the trace running for it, found
 * through the process's row in the process list for the same connection.
 */
namespace Quest.Toad.SqlServer.Trl.Activity {
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Norlera;
    using Quest.Toad.SqlServer.Trl.Traces;
    using Quest.Toad.Trl;
    using System.Linq;

    public class ProcessTrl : BaseTrl, ITrlObjectLink {

        public ProcessTrl(string trl, IConnection conn) : base(trl, conn) { }
        public ProcessTrl(string trl) : base(trl) { }
        public ProcessTrl(ITrlParser parser, IConnection conn) : base(parser, conn) { }
        public ProcessTrl(ITrlParser parser) : base(parser) { }


        #region ITrlObjectLink Members

        public ITrl GetLinkObjectTrl() {
            ITrl linkObjectTrl = null;
            IConnection conn = Connection;
            ProcessesListTrl parentTrl = ProcessesListTrl.GetTrl(conn);
            Quest.FastData.IFastRow row = ProcessesListTrl.GetRow(parentTrl, this);
            // A link exists only when the row is found and its trace flag reads HasTrace;
            // otherwise null is returned.
            if (row != null && (EnumSessionHasTrace)row[ConstStrings.SqlTrlColumnName_HasTrace] == EnumSessionHasTrace.HasTrace) {
                ProcessTraces processTraces = (ProcessTraces)row[ConstStrings.SqlTrlColumnName_TraceId];
                if (processTraces != null && processTraces.Count > 0) {
                    ProcessTraces pt = processTraces;
                    // Select is lazy, so FirstOrDefault builds the TRL only for the first trace
                    // ID; any further traces of the process are ignored.
                    linkObjectTrl = pt.Select(traceId => TraceTrl.GetTrl(conn, traceId.ObjectID.ToString())).FirstOrDefault();
                }
            }            
            return linkObjectTrl;
        }

        #endregion
    }
}
