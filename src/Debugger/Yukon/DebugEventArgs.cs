using System;
using Quest.Toad.Debugger;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	/// <summary>
	/// Event arguments for engine debugger events.
	/// </summary>
	public sealed class DebugEventArgs : EventArgs
	{
		/// <summary>
		/// The uint fields hold the ID values passed to the constructor; the name of each comes
		/// from its constructor parameter.
		/// </summary>
		private uint bid;
		private uint wid;
		private uint nlvl;
		private uint prid;
		private uint dbid;
		private string text;
		private int line;
		private ExecutionState state;

		/// <summary>
		/// Initializes a new instance for the stored procedure.
		/// </summary>
		/// <param name="bid">Batch ID.</param>
		/// <param name="wid">Step ID.</param>
		/// <param name="nlvl">Nested level.</param>
		/// <param name="prid">Procedure ID.</param>
		/// <param name="dbid">Database ID.</param>
		/// <param name="state">Execution state.</param>
		/// <param name="line">Line position.</param>
		public DebugEventArgs(uint bid, uint wid, uint nlvl, uint prid, uint dbid, ExecutionState state, int line)
		{
			this.bid = bid;
			this.wid = wid;
			this.nlvl = nlvl;
			this.prid = prid;
			this.dbid = dbid;
			this.state = state;
			this.line = line;
		}

		/// <summary>
		/// Initializes a new instance for the stored procedure.
		/// </summary>
		/// <param name="bid">Batch ID.</param>
		/// <param name="wid">Step ID.</param>
		/// <param name="nlvl">Nested level.</param>
		/// <param name="text">Procedure text.</param>
		/// <param name="dbid">Database ID.</param>
		/// <param name="state">Execution state.</param>
		/// <param name="line">Line position.</param>
		public DebugEventArgs(uint bid, uint wid, uint nlvl, string text, uint dbid, ExecutionState state, int line)
		{
			this.bid = bid;
			this.wid = wid;
			// This overload never sets prid, so Prid stays 0 for dynamic text.
			this.text = text;
			this.nlvl = nlvl;
			this.dbid = dbid;
			this.state = state;			
			this.line = line;
		}

		/// <summary>
		/// Gets the procedure id.
		/// </summary>
		public uint Prid
		{
			get { return prid; }
		}

		/// <summary>
		/// Gets the database id.
		/// </summary>
		public uint Dbid
		{
			get { return dbid; }
		}

		/// <summary>
		/// Gets the nested level.
		/// </summary>
		public uint Nlvl
		{
			get { return nlvl; }
		}

		/// <summary>
		/// Gets the execution state.
		/// </summary>
		public ExecutionState State
		{
			get { return state; }
		}

		/// <summary>
		/// Gets the batch id.
		/// </summary>
		public uint Bid
		{
			get { return bid; }
		}

		/// <summary>
		/// Gets the step id.
		/// </summary>
		public uint Wid
		{
			get { return wid; }
		}

		/// <summary>
		/// Gets the procedure text.
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Gets a value indicating whether the stored procedure is dynamic (has text instead of an ID).
		/// </summary>
		public bool IsDynamic
		{
			// Dynamic means text was supplied; the ID constructor always leaves text null.
			get { return text != null; }
		}

		/// <summary>
		/// Gets the line position.
		/// </summary>
		public int Line
		{
			get { return line; }
		}
	}
}
