// Stand-in for the host IDE's image resources (blank placeholder images of the sizes the views use).
using System.Drawing;

namespace Quest.Toad.Properties
{
	/// <summary>The host's image resources.</summary>
	public static class Resources
	{
		private static Bitmap s_availabilityGroup101;
		private static Bitmap s_availabilityGroupAttention101;

		/// <summary>The availability group state image (blank placeholder).</summary>
		public static Bitmap AvailabilityGroup101
		{
			get { return s_availabilityGroup101 ?? (s_availabilityGroup101 = new Bitmap(32, 32)); }
		}

		/// <summary>The availability group "needs attention" state image (blank placeholder).</summary>
		public static Bitmap AvailabilityGroup_Attention101
		{
			get { return s_availabilityGroupAttention101 ?? (s_availabilityGroupAttention101 = new Bitmap(32, 32)); }
		}

		private static Bitmap s_hdd32;
		private static Bitmap s_hdd32warn;

		/// <summary>The disk image (blank placeholder).</summary>
		public static Bitmap hdd32
		{
			get { return s_hdd32 ?? (s_hdd32 = new Bitmap(32, 32)); }
		}

		/// <summary>The disk image with a warning mark (blank placeholder).</summary>
		public static Bitmap hdd32warn
		{
			get { return s_hdd32warn ?? (s_hdd32warn = new Bitmap(32, 32)); }
		}
	}
}
