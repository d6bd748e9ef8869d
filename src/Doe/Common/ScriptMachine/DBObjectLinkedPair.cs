namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    /// <summary>
    /// The object an action scripts (One) and, when the object is merged into another one, that
    /// other object (Two), with whatever the caller ties to the pair (Tag).
    /// </summary>
    public sealed class DBObjectLinkedPair
    {
        private readonly DBObjectItem _one;
        private readonly DBObjectItem _two;
        private readonly object _tag;

        public DBObjectLinkedPair(DBObjectItem one, DBObjectItem two, object tag)
        {
            _one = one;
            _two = two;
            _tag = tag;
        }

        public DBObjectItem One
        {
            get { return _one; }
        }

        public DBObjectItem Two
        {
            get { return _two; }
        }

        public object Tag
        {
            get { return _tag; }
        }
    }
}
