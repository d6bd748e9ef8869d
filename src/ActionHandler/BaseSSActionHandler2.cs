/*
 * Gathers the database, owners and object name that an SQL Server action works on, and exposes the
 * messages and connection that derived handlers use. Run resolves the context through
 * InitializeActionContext inside a busy scope and returns false only when that step throws, after
 * reporting the exception through NotificationManager. Subclasses fill the three message fields
 * and read the parsed name fields.
 */
using System;
using System.Workflow.Runtime;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.ActionHandler
{
	/// <summary>
	/// Base Action Handler for all operations that apply to TRL lists and objects
	/// </summary>
	public abstract class BaseSSActionHandler2: BaseObjectModelActionHandler
	{   
		protected SqlServerConnection sqlConnection;

		protected string databaseContext;
		protected string databaseOwner;
		protected string objectName;
		protected string objectOwner;
		protected ITrl contextTrl;
        protected string promptMessage = "";
        protected string successMessage = "";
        protected string errorMessage = "";

		/// <summary>
		/// With a context, its parser sets databaseContext from the schema, objectName from the
		/// object, and databaseOwner and objectOwner from the first two Extra entries; the fields
		/// are left untouched when Extra is null or empty. Without a context, only a new location
		/// is returned and no field is set. For example, invocation class "A.B.TableCreateAction"
		/// becomes "TableCreateAction", then "Table", then "TABLE", giving Location + "TABLE/" +
		/// the default schema.
		/// </summary>
		protected virtual ITrl InitializeActionContext(ITrl contextTrl)
		{
			if (contextTrl != null)
			{
				this.contextTrl = contextTrl;
				TrlParser parser = new TrlParser(contextTrl);

				if (parser.Extra != null && parser.Extra.Length > 0)
				{
					databaseOwner = parser.Extra[0];
					if (parser.Extra.Length > 1)
					{
						objectOwner = parser.Extra[1];
					}
				}
				databaseContext = parser.Schema;
				objectName = parser.DatabaseObject;
			} 
			else if (this.Trl is TypeListTrl)
			{
				int nPos = Entry.InvocationClassName.LastIndexOf(".");
			    string s = Entry.InvocationClassName.Substring(nPos+1);
				nPos = s.IndexOf("Create");
				s = s.Substring(0,nPos);
				s = s.ToUpper();
				contextTrl = new BaseTrl(this.Trl.Location + s + "/" + this.Trl.Connection.DefaultSchema,
					this.Trl.Connection);
			}
			else if(this.Trl is ColumnTrl)
			{
                contextTrl = new BaseTrl(this.Trl.Location);	
			}
			return contextTrl;
		}

        protected override Type TrlType
        {
            get
            {
                return typeof(BaseTrl);
            }
        }

        protected override string PromptMessage
        {
            get
            {
                return this.promptMessage;
            }
        }

        protected override string SuccessMessage
        {
            get
            {
                return this.successMessage;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
        }

        public override void SetObjectModelConnection(IConnection conn)
        {
            // The as cast leaves sqlConnection null when the connection is not a
            // SqlServerConnection.
            this.sqlConnection = conn as SqlServerConnection;
        }

        public override bool Run()
        {
            return Run(null);
        }

		public override bool Run(ITrl contextTrl)
		{
			bool ret = false;
			using (Busy busy = new Busy())
			{	
				try 
				{
					contextTrl = InitializeActionContext(contextTrl);
					// ret becomes true only when context initialization does not throw.
					ret = true;
				}
				catch(Exception ex)
				{
					NotificationManager.Exception(this, ex);
				}
			}
			return ret;
		}
    }
}
