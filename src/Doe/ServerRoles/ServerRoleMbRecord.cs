using System;


using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
    /// <summary>
    /// Server role member information record that is used for displaying information
    /// about a member of server role.
    /// </summary>
    public class ServerRoleMbRecord
    {
        //
        // The test for valid member is done elsewhere.  The record may or may not
        // reference a valid member.
        //
        private ITrl _trl;
        private bool _checkBox;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">Trl</param>
        public ServerRoleMbRecord(ITrl trl)
        {
            _trl = trl;
        }

        /// <summary>
        /// Returns -1 when the referenced object does not expose images, so callers must treat a
        /// negative index as no image.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                int imageIndex = -1;
                ITrlImages imagedTrl = _trl as ITrlImages;

                if (imagedTrl != null)
                {
                    imageIndex = imagedTrl.ImageIndex;
                }

                return imageIndex;
            }
        }

        public ITrl Trl
        {
            get
            {
                return _trl;
            }
        }

        /// <summary>
        /// Server role member name
        /// </summary>
        public string MemberName
        {
            get
            {
                // A record may be built without an object, so a missing one yields an empty name
                // rather than a null.
                if (this.Trl != null)
                {
                    return this.Trl.Name;
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Privilege for this member with respect to a specific server role.
        /// </summary>
        public bool CheckBox
        {
            // Only holds the state shown in the grid; setting it changes no server role
            // membership.
            get
            {
                return _checkBox;
            }
            set
            {
                _checkBox = value;
            }
        }
    }
}
