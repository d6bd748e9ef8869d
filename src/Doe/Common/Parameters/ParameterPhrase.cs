namespace Quest.Toad.SqlServer.Doe.Common.Parameters
{
    /// <summary>
    /// A parsed phrase of a parameter in a procedure's text: the parameter, whether the phrase is
    /// its definition (or else its default assignment), and where the phrase stands (X is the
    /// start, Y the length).
    /// </summary>
    internal sealed class ParameterPhrase<TParameter, TIsDefinition, TOffset>
    {
        private readonly TParameter _parameter;
        private readonly TIsDefinition _isDefinition;
        private readonly TOffset _offset;

        public ParameterPhrase(TParameter parameter, TIsDefinition isDefinition, TOffset offset)
        {
            _parameter = parameter;
            _isDefinition = isDefinition;
            _offset = offset;
        }

        public TParameter Parameter
        {
            get { return _parameter; }
        }

        public TIsDefinition IsDefinition
        {
            get { return _isDefinition; }
        }

        public TOffset Offset
        {
            get { return _offset; }
        }
    }
}
