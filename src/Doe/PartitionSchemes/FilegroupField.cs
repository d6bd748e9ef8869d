/*
 * Holds one filegroup name together with flags that mark it as a filestream filegroup or as an
 * empty slot. ToString yields the shared None text for an empty item and the name otherwise, so a
 * list that displays these objects shows the name directly.
 */
using Quest.Toad.SqlServer.Doe.Common;
using System;

namespace Quest.Toad.SqlServer.Doe.PartitionSchemes
{
    public class FilegroupField
    {
        // has been added for ability to mark empty items and hide them from output
        private bool _isEmpty = false;

        // has been added for ability to mark filestream filegroups
        private bool _isFilestream = false;

        private string _filegroup = String.Empty;
        public FilegroupField(String name, bool isFilestream)
        {
            // The constructor replaces the String.Empty default, so Filegroup is null if null is
            // passed.
            _filegroup = name;
            _isFilestream = isFilestream;
        }

        public String Filegroup
        {
            get
            {
                return _filegroup;
            }

            set
            {
                _filegroup = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return _isEmpty;
            }

            set
            {
                _isEmpty = value;
            }
        }

        public bool IsFilestream
        {
            get
            {
                return _isFilestream;
            }

            set
            {
                _isFilestream = value;
            }
        }

        public override string ToString()
        {
            // IsEmpty takes precedence over the name: an item marked empty shows None even when
            // Filegroup holds text.
            if (IsEmpty)
            {
                return ConstStrings.None;
            }

            return _filegroup;
        }
    }
}
