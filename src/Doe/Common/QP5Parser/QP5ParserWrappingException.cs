using System;
using Quest.Toad.Exceptions;

namespace Quest.Toad.SqlServer.Doe.Common.QP5Parser
{
  /// <summary>
  /// Wraps errors raised while parsing SQL with the QP5 parser.
  /// </summary>
  [Serializable]
  public sealed class QP5ParserWrappingException : BaseException
  {
    /// <summary>
    /// Standard exception constructors, kept together with Serializable for the exception pattern.
    /// </summary>
    public QP5ParserWrappingException()
    {
    }

    public QP5ParserWrappingException(string message)
      : base(message)
    {
    }

    public QP5ParserWrappingException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
