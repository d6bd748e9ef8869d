namespace Quest.Toad.SqlServer.Doe.Common.ExtendedProperties
{
    using System;
    using Quest.Toad.Notification;
	using Quest.Toad.GlobalizedProperties;

    /// <summary>
    /// Hold the error string and his description.
    /// </summary>
    internal sealed class ErrorDescription
    {
        /// <summary>
        /// Both values are set once in the constructor and are read-only afterwards, so an instance
        /// cannot be changed after it is created.
        /// </summary>
        private String error;
        private String description;

        /// <summary>
        /// Initializes new instance of ErrorDescription class.
        /// </summary>
        /// <param name="error">error.</param>
        /// <param name="description">error description.</param>
        public ErrorDescription(String error, String description)
        {
            this.error = error;
            this.description = description;
        }

        /// <summary>
        /// Gets value of error string.
        /// </summary>
        public String Error
        {
            get { return this.error; }
        }

        /// <summary>
        /// Gets value of error description.
        /// </summary>
        public String Description
        {
            get { return this.description; }
        }
    }
}
