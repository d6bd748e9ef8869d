using System;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Raised while an explain plan is built or converted when the server returns no usable plan,
    /// a plan step names a parent that is not in the list, or a plan support file is missing. The
    /// explain classes catch it and turn its message into an error plan.
    /// </summary>
    [Serializable]
    public sealed class SqlServerExplainException : Exception
    {
        public SqlServerExplainException()
        {
        }

        public SqlServerExplainException(string message)
            : base(message)
        {
        }

        public SqlServerExplainException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
