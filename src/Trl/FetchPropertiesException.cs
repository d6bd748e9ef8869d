using Quest.Toad.Exceptions;
using System;

namespace Quest.Toad.SqlServer.Trl
{
   /// <summary>
   /// Fetch properties trl exception 
   /// </summary>
   [Serializable]
    public sealed class FetchPropertiesException:BaseException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public FetchPropertiesException()
        {
        }
        /// <summary>
        /// The constructor with one parameter - message
        /// </summary>
        /// <param name="message"></param>
        public FetchPropertiesException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The constructor with two parameters - message and inner exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public FetchPropertiesException(string message, Exception innerException)
            :base(message,innerException)
        {        
        }
       
    }
}
