/*
 * Holds plan elements in a SortedList ordered by key, reads them back in key order through one
 * cursor, and writes them out as a single XML fragment. First resets the cursor and Next walks it,
 * so ToXml, which calls both, moves the same cursor a caller may be using.
 */
using System;
using System.Collections;
using System.Text;

namespace Quest.Toad.SqlServer
{
    public sealed class ExplainPlanList
    {
        readonly SortedList _planList;
        int _index;

        public ExplainPlanList()
        {
            _planList = new SortedList();
        }

        public void Add(object key, PlanElement planStep)
        {
            _planList.Add(key, planStep);
        }

        public void AddChild(PlanElement planStep, int index)
        {
            // The int is boxed and used as a key, not a position, so it must equal a key passed to
            // Add; a missing key gives null and the exception below.
            PlanElement parent = _planList[index] as PlanElement;
            if (parent != null)
                parent.AddChild(planStep);
            else
                throw new SqlServerExplainException("Parent ID invalid");
        }

        public void First()
        {
            _index = 0;
        }

        /// <summary>
        /// Returns the element at the cursor in key order and advances it; past the end it returns
        /// null, which ends the loop in ToXml.
        /// </summary>
        public PlanElement Next()
        {
            PlanElement retValue = null;
            if (_index < _planList.Count)
            {
                retValue = _planList.GetByIndex(_index) as PlanElement;
                _index++;
            }
            return retValue;
        }
        public String ToXml()
        {
            PlanElement retValue;
            System.Text.StringBuilder sb = new StringBuilder();
            // An empty list yields an empty string, not an empty PlanElements element.
            if (_planList.Count > 0)
            {
                sb.Append("<PlanElements>");
                First();
                while ((retValue = Next()) != null)
                {
                    sb.Append(retValue.ToXml());
                }
                sb.Append("</PlanElements>");
            }
            return sb.ToString();
        }

        public int Count
        {
            get
            {
                return _planList.Count;
            }
        }
    }
}
