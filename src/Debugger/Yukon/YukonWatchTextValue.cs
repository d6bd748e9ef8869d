using System;
using System.Runtime.InteropServices;
using Quest.Toad.Debugger;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	/// <summary>
	/// Watch value of a text symbol. The text is read from the symbol when the watch is built;
	/// a new value goes back to the server through the setter callback of the debug client.
	/// </summary>
	internal sealed class YukonWatchTextValue : IWatchValue
	{
		#region fields

		private DebugSymbol symbol;
		private uint bid;
		private uint wid;
		private uint nlvl;
		private SetWatchTextDelegate setter;
		private string text;
		private bool valid;

		#endregion


		internal YukonWatchTextValue(DebugSymbol sym, uint bid, uint wid, uint nlvl, SetWatchTextDelegate setter)
		{
			this.symbol = sym;
			this.bid = bid;
			this.wid = wid;
			this.nlvl = nlvl;
			this.setter = setter;
			// The symbol's text lives in native memory owned by the caller of GetSyms, so it is
			// copied once, here. A null symbol has no text.
			if( (symbol.Properties & (uint)DebugSymbolProperties.Null) == (uint)DebugSymbolProperties.Null )
			{
				this.text = null;
				this.valid = true;
			}
			else if( symbol.Value != IntPtr.Zero )
			{
				try
				{
					this.text = Marshal.PtrToStringAuto(symbol.Value);
					this.valid = true;
				}
				catch( Exception e )
				{
					YukonTrace.Write("SqlServerWatchTextValue>ctor");
					YukonTrace.Write("SqlServerWatchTextValue>  Exception: " + e.Message);
				}
			}
		}


		public override string ToString()
		{
			return this.text;
		}


		public object Value
		{
			get
			{
				return this.text;
			}
			set
			{
				if( ReadOnly )
					return;
				string newText = (value == null) ? null : value.ToString();
				try
				{
					this.setter(this.symbol, newText, this.bid, this.wid, this.nlvl);
					this.text = newText;
				}
				catch( Exception e )
				{
					YukonTrace.Write("SqlServerWatchTextValue>Value");
					YukonTrace.Write("SqlServerWatchTextValue>  Exception: " + e.Message);
					throw;
				}
			}
		}


		public bool ReadOnly
		{
			get
			{
				// Read-only symbols and a value without a setter can't be written.
				return this.setter == null ||
					(symbol.Properties & (uint)DebugSymbolProperties.ReadOnly) == (uint)DebugSymbolProperties.ReadOnly;
			}
		}


		public string DatatypeDescription
		{
			get
			{
				return symbol.TypeName;
			}
		}


		public ContextType Context
		{
			get
			{
				// Same order as the binary value: global first, then parameter, else local.
				if( (symbol.Properties & (uint)DebugSymbolProperties.Global) == (uint)DebugSymbolProperties.Global )
					return ContextType.Global;
				else if( (symbol.Properties & (uint)DebugSymbolProperties.Parameter) == (uint)DebugSymbolProperties.Parameter )
					return ContextType.Par;
				else
					return ContextType.Local;
			}
		}

		public bool Valid
		{
			get
			{
				return this.valid;
			}
		}
	}
}
