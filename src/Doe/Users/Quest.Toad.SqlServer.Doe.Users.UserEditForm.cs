/*
 * Holds one name entry: a text, a detail and a yes/no label, with a permanent flag that forces the
 * label on. The label can be read and written as a bool or as a 0/1 integer. A separate original
 * label value is stored beside it and is not tied to the current one.
 */
namespace Quest.Toad.SqlServer.Doe.Users
{
    public sealed class NameRecord
    {
        private bool _label;
        private bool _isPermanent;
        /// <summary>
        /// Read and written only through LabelOriginal; no other member of this class copies it to
        /// or from _label.
        /// </summary>
        private bool _labelOrig;
        private string _text = "";
        private string _detail = "";

        public NameRecord(bool label, bool isPermanent, string text)
        {
            _label = label;
            _isPermanent = isPermanent;
            _text = text;
        }

        /// <summary>
        /// Any nonzero integer counts as set, so -1 and 2 both give true and only 0 gives false.
        /// </summary>
        public NameRecord(int label, bool isPermanent, string text)
        {
            _label = (label == 0 ? false : true);
            _isPermanent = isPermanent;
            _text = text;
        }

        /// <summary>
        /// Leaves Text and Detail as empty strings and both flags false.
        /// </summary>
        public NameRecord()
        {
        }

        /// <summary>
        /// The getter returns true whenever IsPermanent is set, whatever is stored. The setter
        /// still stores its value, so a false written while permanent shows up only after
        /// IsPermanent is cleared.
        /// </summary>
        public bool Label
        {
            get
            {
                if (IsPermanent)
                    return true;
                return _label;
            }
            set
            {
                _label = value;
            }
        }

        public bool LabelOriginal
        {
            get { return _labelOrig; }
            set { _labelOrig = value; }
        }

        /// <summary>
        /// Goes through Label in both directions, so a permanent record reads 1. Writing 5 sets
        /// Label true, and reading it back gives 1.
        /// </summary>
        public int LabelInt
        {
            get
            {
                if (Label)
                    return 1;
                return 0;
            }
            set
            {
                Label = (value == 0 ? false : true);
            }
        }

        public bool IsPermanent
        {
            get
            {
                return _isPermanent;
            }
            set
            {
                _isPermanent = value;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
        public string Detail
        {
            get
            {
                return _detail;
            }
            set
            {
                _detail = value;
            }
        }
    }
}
