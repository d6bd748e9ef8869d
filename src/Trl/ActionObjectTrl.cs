/*
 * Pairs a context TRL and a reference object with a connection, using the context's location as
 * its own location.
 */
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl
{
    public sealed class ActionObjectTrl : BaseTrl
    {
        private ITrl contextTrl;
        private object refObj;

        public ActionObjectTrl(ITrl contextTrl, object refObj, Connection conn)
            : base(contextTrl.Location, conn)
        {
            // The context TRL is kept as given, so ContextTrl returns the caller's instance.
            this.contextTrl = contextTrl;
            this.refObj = refObj;
        }

        public ActionObjectTrl(string contextTrl, Connection conn)
            : base(contextTrl, conn)
        {
            // Only a location string is available here, so a plain BaseTrl is built from it and no
            // reference object is set.
            this.contextTrl = new BaseTrl(contextTrl);
            refObj = null;
        }

        public ITrl ContextTrl
        {
            get { return contextTrl; }
        }

        public object RefObj
        {
            get { return refObj; }
        }
    }
}
