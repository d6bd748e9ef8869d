/*
 * Base for object-model TRL nodes whose data is loaded in the background into a FastTable.
 * BackgroundData drives the load: it connects if needed, lets the subclass define columns through
 * BuildColumnSet, places the table in the shared dataSet, and then lets the subclass fill it
 * through PopulateDataSet. Show builds the node's view through the callback given at construction.
 * Image indexes come from GetImageIndex, which subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Quest.Toad.ActionManagement;
using Quest.Toad.Common;
using Quest.Toad.Exceptions;
using Quest.FastData;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Common;


namespace Quest.Toad.SqlServer.Trl
{
	public abstract class BaseObjectModelTrl : Quest.Toad.Trl.BackgroundCachedTrl, ITrlImages
	{
		protected FastSet dataSet;
		protected object[] parameters;
		private object parentObjectRef;

		private ControlCreationCallback ctrlCreationCallback;

		/// <summary>
		/// Chains to the five-argument constructor with no name, no view callback and no parent
		/// reference, so Show returns null for such nodes.
		/// </summary>
		protected BaseObjectModelTrl (string trl, Quest.Toad.Db.IConnection conn) : this (trl, conn, null, null, null)
		{
		}

		protected BaseObjectModelTrl (string trl, Quest.Toad.Db.IConnection conn, string name, ControlCreationCallback ctrlCreationCallback) : base (trl, conn)
		{
			this.Name = name;
			this.ctrlCreationCallback = ctrlCreationCallback;
		}

		protected BaseObjectModelTrl (string trl, Quest.Toad.Db.IConnection conn, string name, ControlCreationCallback ctrlCreationCallback, object parentObjectRef) : base (trl, conn)
		{
			this.Name = name;
			this.ctrlCreationCallback = ctrlCreationCallback;
			this.parentObjectRef = parentObjectRef;
		}

		protected virtual int GetImageIndex ()
		{
			return -1;
		}

		protected virtual void BuildColumnSet (FastTable dataTable)
		{
		}

		protected virtual void PopulateDataSet (FastSet dataSet)
		{
		}

		/// <summary>
		/// The table gets the node's Name. Any table of the same name already in dataSet is removed
		/// before the new one is added, so repeated loads replace the data instead of failing on a
		/// duplicate name. PopulateDataSet receives the whole set, but only the new table is
		/// returned as the data.
		/// </summary>
		protected override object BackgroundData
		{
			get 
			{
				if(!Connection.Connected)
					Connection.Connect();
				FastTable dataTable = new FastTable ();
				dataTable.TableName = Name;
				BuildColumnSet (dataTable);
				dataTable.Clear ();
				if (dataSet == null)
					dataSet = new FastSet();
				if(dataSet.Tables.Contains(dataTable.TableName))
					dataSet.Tables.Remove(dataTable.TableName);
				dataSet.Tables.Add (dataTable);
				PopulateDataSet(dataSet);
				return dataTable;
			}
		}

		protected virtual string GetRhsInvocationPointName()
		{
			return "";
		}

		#region Implementation for ITrlFilter
		public object[] Parameters
		{
			get
			{
				return this.parameters;
			}
			set
			{
				this.parameters = value;
			}
		}

		#endregion

		#region ITrlLhsInvocationPoint Members

		public string RhsInvocationPointName
		{
			get { return this.GetRhsInvocationPointName(); }
		}
		#endregion

		#region ITrlRhsInvocationPoint Members

		public object ParentObjectRef
		{
			get{return this.parentObjectRef;}
		}

		#endregion

		#region Implementation of ITrlGrid
		/// <summary>
		/// Returns an empty table if the cached data is missing or is not a FastTable, so grid code
		/// never gets null.
		/// </summary>
		public Quest.FastData.FastTable GridDataTable
		{
			get
			{
				FastTable dt = this.Data as FastTable;
				if (dt==null)
					return new FastTable ();
				return dt;
			}
		}
		#endregion

		#region Implementation of ITrlViewer
		public Control Show ()
		{
			return Show(null);
		}

		/// <summary>
		/// SimpleExtensible is attached only to a newly created container control that implements
		/// ISimpleExtensible. When the callback returns the same control it was given, it is reused
		/// without being wrapped again. Any exception thrown while creating the view is shown as an
		/// ExceptionControl instead of being passed on.
		/// </summary>
		public virtual Control Show (Control old)
		{
			if (ctrlCreationCallback!=null)
			{
				try 
				{
					Control ctrl = ctrlCreationCallback(this, old);
					if (ctrl is ContainerControl && ctrl is ISimpleExtensible && ctrl!=old) 
						new SimpleExtensible ((ContainerControl)ctrl, Connection);
					return ctrl;
				} 
				catch (Exception e) 
				{
					return new ExceptionControl (e);
				}
			}
			else
				return null;
		}

		#endregion
		#region ITrlImages Members
		public int ImageIndex
		{
			get
			{
				return GetImageIndex();
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return GetImageIndex();

			}
		}

		/// <summary>
		/// No state image is used, so this is always -1.
		/// </summary>
		public int StateImageIndex
		{
			get
			{
				return -1;
			}
		}

		#endregion
	}

}
