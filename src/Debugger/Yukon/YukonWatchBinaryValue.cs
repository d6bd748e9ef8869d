/*
 * Shows a debugger symbol whose value is a COM binary object as text in the watch window. The
 * value is read-only, the type name comes from the symbol, and the context is derived from the
 * symbol's property flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Quest.Toad.Debugger;
using Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp;

namespace Quest.Toad.SqlServer.Debugger.Yukon
{
	internal sealed class YukonWatchBinaryValue : IWatchValue
	{
		#region fields

		private DebugSymbol symbol;
		private Quest.Toad.SqlServer.Debugger.Yukon.COMInterOp.IHostDebugBinary binary;

		#endregion


		internal YukonWatchBinaryValue(DebugSymbol sym)
		{
			this.symbol = sym;
			// symbol.Value is treated as an IUnknown pointer and cast to the binary interface
			// once, here; Value and Valid both rely on this cached wrapper.
			this.binary = (IHostDebugBinary)Marshal.GetTypedObjectForIUnknown(symbol.Value, typeof(IHostDebugBinary));
		}

		
		public override string ToString()
		{
			return (string)this.Value;
		}


		public object Value 
		{
			get
			{
                uint length = 0;
				StringBuilder result = new StringBuilder(500);
				try
				{
					// Reads from offset 0 up to the builder's capacity of 500 characters, so
					// longer data is cut at that size.
					this.binary.Get((ulong)0, (uint)result.Capacity, result, out length);
					return result.ToString();
				}
				catch(Exception e)
				{
					YukonTrace.Write("SqlServerWatchBinaryValue>Value");
					YukonTrace.Write("SqlServerWatchBinaryValue>  Exception: " + e.Message);
					// Any failure is traced and shown as the literal text "binary[]" instead of
					// throwing.
					return string.Format("binary[]", new object[] { });
				}
			}
			set
			{
			}
		}


		public bool ReadOnly
		{
			get 
			{
				return true;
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
			    // Flags are tested in order, so a symbol with both the read-only and tracepoint
			    // bits reports Global, and one with none of the three bits falls through to Local.
			    if ((symbol.Properties & (uint)DbgSymbolProperties.CONTEXT_PROPERTIES_READONLY) ==(uint) DbgSymbolProperties.CONTEXT_PROPERTIES_READONLY)
			        return ContextType.Global;
			    else if ((symbol.Properties & (uint)DbgSymbolProperties.CONTEXT_PROPERTIES_TRACEPOINT) == (uint)DbgSymbolProperties.CONTEXT_PROPERTIES_TRACEPOINT)
			        return ContextType.Script;
			    else if ((symbol.Properties & (uint)DbgSymbolProperties.CONTEXT_PROPERTIES_PROCEDURE) == (uint)DbgSymbolProperties.CONTEXT_PROPERTIES_PROCEDURE)
			        return ContextType.Local;
                else
                    return ContextType.Local;

			}
		}

		public bool Valid
		{
			get
			{
				return (Marshal.IsComObject(this.symbol) && this.binary != null && Marshal.IsComObject(this.binary));
			}
		}
	}
}
