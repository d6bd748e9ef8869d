using System;
using System.Text;
using System.Data;
using System.Globalization;

using Quest.Toad.Db;
using Quest.Toad.Debugger;

namespace Quest.Toad.SqlServer.Debugger
{
	/// <summary>
	/// This class is implemented to evaluate any variables to send its values to the Watch List of debugger.
	/// </summary>
	public sealed class SqlServerDebugEvaluatorValue : IEvaluatorValue
    {
        private string name;
        private Connection connection;

		/// <summary>
		/// This constructor is implemnted to create a new instance of SqlServerDebugEvaluatorValue class.
		/// </summary>
		/// <param name="name"></param>
        public SqlServerDebugEvaluatorValue(string name, Connection connection)
		{
            this.connection = connection;
            this.name = name;
        }

		/// <summary>
		/// This method is implemented to evaluate a debugging script and return its values in order to
		/// send those to the Watch List of the debugger.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
        public object Evaluate(params object[] values)
        {
            // Builds "SELECT name" or "SELECT name(arg1, arg2)"; name is inserted into the SQL
            // text as it stands.
            StringBuilder sb = new StringBuilder("SELECT ");
            sb.Append(name);

            if (values.Length > 0)
            {
                sb.Append("(");

                bool read = true;
                object value;

                foreach (object v in values)
                {
                    if (read)
                        read = false;
                    else
                        sb.Append(", ");

                    // Nested evaluator and watch values are unwrapped to their current values
                    // before formatting, and an evaluator argument runs its own query first.
                    IEvaluatorValue eval = v as IEvaluatorValue;
                    if(eval != null)
                        value = eval.Value;
                    else
                    {
                        IWatchValue watch = v as IWatchValue;
                        if(watch != null)
                            value = watch.Value;
                        else
                            value = v;
                    }

                    string s = value as string;

                    if (s != null)
                    {
                        sb.Append("'");
                        // Single quotes are doubled so a string argument stays one literal, for
                        // example O'Brien becomes 'O''Brien'.
                        sb.Append(s.Replace("'", "''"));
                        sb.Append("'");
                    }
                    else if (value is DateTime)
                    {
                        sb.Append("'");
                        sb.Append(((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture));
                        sb.Append("'");
                    }
                    else if (value != null)
                    {
                        // Other values use their invariant-culture text, for example for decimals.
                        string valueString = Convert.ToString(value, CultureInfo.InvariantCulture);
                        if(valueString != null)
                            sb.Append(valueString);
                        else
                            sb.Append("NULL");
                    }
                    else
                        sb.Append("NULL");
                }

                sb.Append(")");
            }

            IDataReader reader = connection.Query(sb.ToString());
            SimpleArrayValue value2 = new SimpleArrayValue();
            // Every value of every row in every result set is added to one flat list.
            do
            {
                object[] arr = new object[reader.FieldCount];

                while (reader.Read())
                {
                    reader.GetValues(arr);
                    foreach (object a in arr)
                        value2.Add(a);
                }
            }
            while (reader.NextResult());
            reader.Close();

            // A single value is returned on its own, no values give null, and anything else is
            // returned as the whole array.
            if (value2.Array.Count == 1)
                return value2.Array[0];

            if (value2.Array.Count == 0)
                return null;

            return value2;
        }

        /// <summary>
        /// Gets a value.
        /// </summary>
        public object Value
        {
            // Each read of Value runs a new query against the connection.
            get { return Evaluate(); }
        }

        public IdentifierType Type
        {
            get { return IdentifierType.Variable; }
        }

		/// <summary>
		/// Indexes the _values.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
        public object Index(object item)
        {
            // Indexing into a result is not supported for this value.
            throw new NotSupportedException();
        }

		#region Overrides

		/// <summary>
		/// Returns a script to evaluate.
		/// </summary>
		public override string ToString()
		{
			object obj = Evaluate();

			if(obj != null)
				return obj.ToString();

			return null;
		}

		#endregion
	}
}
