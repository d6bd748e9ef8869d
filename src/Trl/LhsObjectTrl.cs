/*
 * Base for tree objects whose children and icon come from subclasses. GetTrls forwards to the
 * abstract GetListOfTrls. ImageIndex calls the abstract GetImageIndex when no icon has been set
 * yet, or when this object's live cache holds different data than at the last read, so refreshed
 * cache data leads to a fresh icon lookup.
 */
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl
{
	public abstract class LhsObjectTrl : ObjectTrl
	{
		private bool isCLRType = false;
		/// <summary>
		/// Remembers the cache data seen at the last ImageIndex read; it is compared by reference.
		/// </summary>
		private object imageIndexData = null;

		#region ITrl overrides

		protected abstract TrlCollection GetListOfTrls();
		protected abstract int GetImageIndex();

		#endregion

		#region Public Properties

		public virtual bool IsCLRType
		{
			get { return this.isCLRType; }
			set { this.isCLRType = value; }
		}

		#endregion

		#region ImageIndex override stuff

		public override int ImageIndex
		{
			get
			{
				bool loadImage = false;

				// The cache stays locked while its Data is compared and saved, and it is released
				// in finally even if that step throws.
				ILiveCache c = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
				try
				{
					loadImage = (base.ImageIndex == -1) ||
                        (c != null && c.Data != this.imageIndexData);

					if (c != null)
						this.imageIndexData = c.Data;
				}
				finally
				{
					if (c != null)
						c.Release();
				}

				if (loadImage)
					base.ImageIndex = this.GetImageIndex();

				return base.ImageIndex;
			}
			set
			{
				base.ImageIndex = value;
			}
		}

		public override int SelectedImageIndex
		{
			// Returns the stored icon without the reload check that ImageIndex performs.
			get { return base.ImageIndex; }
		}

		#endregion

		#region overrided methods

		public override TrlCollection GetTrls()
		{
			return GetListOfTrls();
		}

		#endregion overrided methods

		#region Constractors

		protected LhsObjectTrl(string trl, IConnection conn) : base(trl, conn)
		{
		}

		protected LhsObjectTrl(ITrlParser parser, IConnection conn) : base(parser, conn)
		{
		}

		#endregion

        #region Static Methods

        /// <summary>
        /// Creates Trl object by specified location and Connection
        /// </summary>
        /// <param name="sLhsObjectTrlLocation">TRL location</param>
        /// <param name="iconnection">Connection associated with this TRL</param>
        /// <returns>Created trl object</returns>
        public static LhsObjectTrl GetTrl(string sLhsObjectTrlLocation, IConnection iconnection)
        {
            // The cast throws if the scheme creates a Trl that is not an LhsObjectTrl.
            LhsObjectTrl trl = (LhsObjectTrl)TrlScheme.CreateTrl(sLhsObjectTrlLocation, iconnection);

            return trl;
        }

        #endregion
	}
}
