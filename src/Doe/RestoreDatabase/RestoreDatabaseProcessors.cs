/*
 * Holds a processor's name and a flag saying whether it is used. Both values can be changed after
 * construction.
 */
namespace Quest.Toad.SqlServer.Doe.RestoreDatabase
{
    public class RestoreDatabaseProcessors {

        #region Class Memebers

        string _nameProcessor;
        bool _use;
        #endregion 

        public RestoreDatabaseProcessors(string name)
        {
            _nameProcessor = name;
            // A new processor starts out in use.
            _use = true;
        }


        public string NameProcessor
        {
            get { return _nameProcessor; }
            set { _nameProcessor = value; }
        }
        public bool Use
        {
            get { return _use; }
            set { _use = value; }
        }

    }
}
