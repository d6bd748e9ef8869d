/*
 * Base for dependency trls whose Show reuses the previous control when it is a
 * DependencyViewControl and otherwise creates one, then binds this trl to it. The four
 * constructors only forward a parser or trl string, with or without a connection, to
 * DependencyTrl.
 */
using System.Windows.Forms;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Db;


namespace Quest.Toad.SqlServer.Trl.CommonTrl
{
    /// <summary>
    /// Base class for dependency trl objects
    /// </summary>
    public abstract class BaseDependencyTrl : DependencyTrl
    {
        #region Constructors

        public BaseDependencyTrl(TrlParser parser, IConnection conn) : base(parser, conn)
        {
        }

        public BaseDependencyTrl(TrlParser parser) : base(parser)
        {
        }

        public BaseDependencyTrl(string trl, IConnection conn) : base(trl, conn)
        {
        }

        public BaseDependencyTrl(string trl) : base(trl)
        {
        }
        #endregion Constructors

        #region public methods

        public override Control Show(Control previous)
        {
            DependencyViewControl norleraControl = previous as DependencyViewControl;

            if  (norleraControl == null) 
                norleraControl = new DependencyViewControl();
            
            // The trl is bound on reused controls too, so the view shows this trl and not
            // whichever trl it held before.
            norleraControl.Trl = this;

            return norleraControl;
        }

        #endregion
    }
}
