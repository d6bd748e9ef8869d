using System.Data;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
	/// <summary>
	/// Parameter Child Trl for UDF's
	/// </summary>
	internal sealed class UdfParamChildTrl : ParameterChildTrl
	{
	    /// <summary>
	    /// Constructor
	    /// </summary>
	    /// <param name="location">The trl location</param>
	    /// <param name="connection">The sql server connection</param>
	    /// <param name="param">Child param</param>
	    public UdfParamChildTrl(string location, IConnection connection, ChildParam param)
            : base(location, connection, param, param.IsOutput ?
            ParameterDirection.InputOutput : ParameterDirection.Input)
	    {
	        // The icon follows the same IsOutput check as the direction passed to the base
	        // constructor.
	        this.ImageIndex = param.IsOutput
	                              ? (int)OneNoteImages.ImageIndex_MethodArgWriteRead_816x16
	                              : (int)OneNoteImages.ImageIndex_MethodArgReadOnly_816x16;
	    }


		/// <summary>
	    /// Gets the Description of the parameter
	    /// </summary>
	    /// <value>A string defining the parameter's uses</value>
		override public string Description
		{
			get
			{
				// An output flag maps to InputOutput, which has no case here and falls to the
				// default, so such parameters show an empty description.
				switch (Direction)
				{
					case ParameterDirection.Input:
						return Strings.GetLocalizedName("Input");
					// Output is never set by this constructor and gives an empty description.
					case ParameterDirection.Output:
						return string.Empty;
					case ParameterDirection.ReturnValue:
						return Strings.GetLocalizedName("Return Value");
				    
                    default:
				        return string.Empty;
				}
			}
		}
	}
}
