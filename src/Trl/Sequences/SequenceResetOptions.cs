/*
 * Holds the two reset settings for a sequence's alter script, shown in a property grid: reset to
 * the initial value, or restart at a custom number. Whether the custom number can be edited
 * follows the reset flag and is recomputed in CalculateEditable.
 */
using System.ComponentModel;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Trl.Sequences
{
	/// <summary>
	/// Implements all necessary properties and logic for Sequence's alter syntax reset behavior
	/// </summary>
	internal sealed class SequenceResetOptions : BaseGlobalizedObject
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public SequenceResetOptions()
			: base()
		{
			this.DefaultEditable = true;
			this.DefaultVisible = true;
		}

		#region properties

		[GlobalizedName("Reset current value to default")]
		[GlobalizedDescription("Reset sequence's current value to initial one")]
		[Browsable(true),
		 PropertyOrder(0),
		 GlobalizedCategory("General")]
		public bool ResetMode
		{
			get { return resetMode; }
			// Raises OnPropertiesUpdated after storing the value; ResetToNumber's editability
			// depends on this flag.
			set { resetMode = value; this.OnPropertiesUpdated(); }
		}

		[GlobalizedCategory("General")]
		[GlobalizedDescription("Note new start value should be withing boundries of the sequence")]
		[Browsable(true)]
		[PropertyOrder(10)]
		[GlobalizedName("Custom start value")]
		public int ResetToNumber
		{
			get { return resetToNumber; }
			set { resetToNumber = value; }
		}

		#endregion

		#region Member functions

		protected override void CalculateVisible()
		{
			base.CalculateVisible();
			return;
		}

		protected override void CalculateEditable()
		{
			base.CalculateEditable();
			// The custom value is editable only while ResetMode is false, so with the default of
			// true it starts locked.
			this.SetEditable("ResetToNumber", !this.ResetMode);
			return;
		}
		#endregion

		#region Data members

		int resetToNumber = 0;
		/// <summary>
		/// The defaults are reset mode on and a custom start of 0.
		/// </summary>
		bool resetMode = true;
		#endregion
	}
}
