using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// One step of a SQL Server 2000 plan, read from a row of SET SHOWPLAN_ALL (or SET STATISTICS
    /// PROFILE) output. Steps are linked into a tree through NodeId and Parent, and the tree is
    /// written out in the same PlanElement XML the 2005 plan converter produces.
    /// </summary>
    public sealed class PlanElement
    {
        readonly List<PlanElement> _children = new List<PlanElement>();

        string _statementText = String.Empty;
        int _statementId;
        int _nodeId;
        int _parentId;
        string _physicalOperator = String.Empty;
        string _logicalOperator = String.Empty;
        string _argument = String.Empty;
        string _definedValues = String.Empty;
        double _estimateRows;
        double _estimateIO;
        double _estimateCPU;
        int _averageRowSize;
        double _totalSubtreeCost;
        string _outputList = String.Empty;
        string _warnings = String.Empty;
        string _type = String.Empty;
        bool _parallel;
        double _estimateExecutions;
        double _cost;
        double _costPercent;

        #region properties
        public int StatementId
        {
            get { return _statementId; }
        }

        public int NodeId
        {
            get { return _nodeId; }
        }

        /// <summary>
        /// The NodeId of the parent step; 0 for a statement (root) row.
        /// </summary>
        public int ParentId
        {
            get { return _parentId; }
        }

        public string PhysicalOperator
        {
            get { return _physicalOperator; }
            set { _physicalOperator = value ?? String.Empty; }
        }

        public string LogicalOperator
        {
            get { return _logicalOperator; }
        }

        /// <summary>
        /// The row type: SELECT, INSERT and so on for a statement row, PLAN_ROW for an operator.
        /// </summary>
        public string Type
        {
            get { return _type; }
        }

        public string Text
        {
            get { return _statementText; }
        }

        public double TotalSubtreeCost
        {
            get { return _totalSubtreeCost; }
        }

        /// <summary>
        /// The cost of this step alone, set by CalculateCost.
        /// </summary>
        public double Cost
        {
            get { return _cost; }
        }

        /// <summary>
        /// The cost of this step as a percentage of the whole plan, set by CalculateCost.
        /// </summary>
        public double CostPercent
        {
            get { return _costPercent; }
        }

        public IList<PlanElement> Children
        {
            get { return _children; }
        }
        #endregion

        #region loading
        /// <summary>
        /// Reads the step from one row of showplan output. Missing columns and nulls leave the
        /// default values.
        /// </summary>
        public void LoadRowData(DataRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            _statementText = ReadString(row, "StmtText");
            _statementId = ReadInt(row, "StmtId");
            _nodeId = ReadInt(row, "NodeId");
            _parentId = ReadInt(row, "Parent");
            _physicalOperator = ReadString(row, "PhysicalOp");
            _logicalOperator = ReadString(row, "LogicalOp");
            _argument = ReadString(row, "Argument");
            _definedValues = ReadString(row, "DefinedValues");
            _estimateRows = ReadDouble(row, "EstimateRows");
            _estimateIO = ReadDouble(row, "EstimateIO");
            _estimateCPU = ReadDouble(row, "EstimateCPU");
            _averageRowSize = ReadInt(row, "AvgRowSize");
            _totalSubtreeCost = ReadDouble(row, "TotalSubtreeCost");
            _outputList = ReadString(row, "OutputList");
            _warnings = ReadString(row, "Warnings");
            _type = ReadString(row, "Type");
            _parallel = ReadInt(row, "Parallel") != 0;
            _estimateExecutions = ReadDouble(row, "EstimateExecutions");
        }

        static object ReadValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column))
            {
                return null;
            }
            object value = row[column];
            // The plan table may hold either CLR values or SqlTypes values.
            INullable nullable = value as INullable;
            if (value == null || value == DBNull.Value || (nullable != null && nullable.IsNull))
            {
                return null;
            }
            if (value is SqlInt32) return ((SqlInt32)value).Value;
            if (value is SqlInt16) return ((SqlInt16)value).Value;
            if (value is SqlInt64) return ((SqlInt64)value).Value;
            if (value is SqlByte) return ((SqlByte)value).Value;
            if (value is SqlBoolean) return ((SqlBoolean)value).Value;
            if (value is SqlDouble) return ((SqlDouble)value).Value;
            if (value is SqlSingle) return ((SqlSingle)value).Value;
            if (value is SqlDecimal) return ((SqlDecimal)value).Value;
            if (value is SqlString) return ((SqlString)value).Value;
            return value;
        }

        static string ReadString(DataRow row, string column)
        {
            object value = ReadValue(row, column);
            return value == null ? String.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static int ReadInt(DataRow row, string column)
        {
            object value = ReadValue(row, column);
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        static double ReadDouble(DataRow row, string column)
        {
            object value = ReadValue(row, column);
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
        #endregion

        #region tree and cost
        public void AddChild(PlanElement child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// The sum of the subtree costs of the direct children.
        /// </summary>
        public double GetTotalSubCost()
        {
            double result = 0;
            foreach (PlanElement child in _children)
            {
                result += child.TotalSubtreeCost;
            }
            return result;
        }

        /// <summary>
        /// Sets the cost of this step (its subtree cost less that of its children) and its share
        /// of the plan's total cost, then does the same for every step below it.
        /// </summary>
        /// <param name="subCost">The summed subtree costs of the direct children.</param>
        /// <param name="topCost">The subtree cost of the root step.</param>
        public void CalculateCost(double subCost, double topCost)
        {
            _cost = _totalSubtreeCost - subCost;
            if (_cost < 0)
            {
                _cost = 0;
                _costPercent = 0;
            }
            else if (topCost > 0)
            {
                _costPercent = Math.Round((_cost / topCost) * 100, 2);
            }

            foreach (PlanElement child in _children)
            {
                if (child.PhysicalOperator.Length == 0)
                {
                    child.PhysicalOperator = child.LogicalOperator;
                }
                child.CalculateCost(child.GetTotalSubCost(), topCost);
            }
        }
        #endregion

        #region xml
        /// <summary>
        /// The text that follows <paramref name="search"/> in the Argument column, up to the
        /// bracket that closes it.
        /// </summary>
        string GetArgumentDetail(string search)
        {
            int index = _argument.IndexOf(search, StringComparison.Ordinal);
            if (index < 0)
            {
                return String.Empty;
            }
            StringBuilder sb = new StringBuilder();
            int depth = 0;
            foreach (char c in _argument.Substring(index + search.Length))
            {
                if (c == ')' && depth == 0)
                {
                    break;
                }
                if (c == '(') depth++;
                if (c == ')') depth--;
                sb.Append(c);
            }
            return sb.ToString();
        }

        static string CData(string value)
        {
            // "]]>" would end the section early, so it is split over two sections.
            return "<![CDATA[" + (value ?? String.Empty).Replace("]]>", "]]]]><![CDATA[>") + "]]>";
        }

        static string Attribute(string value)
        {
            return System.Security.SecurityElement.Escape(value ?? String.Empty);
        }

        /// <summary>
        /// Writes the step and, nested inside it, all its children.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(CultureInfo.InvariantCulture,
                "<PlanElement StatementId=\"{0:d}\" id=\"{1:d}\" pid=\"{2:d}\" operation=\"{3}\" EstimateRows=\"{4:0.0}\" EstimateIO=\"{5:0.000000000}\" EstimateCPU=\"{6:0.000000000}\" AverageRowSize=\"{7:d}\" TotalSubtreeCost=\"{8:0.000000000}\" Parallel=\"{9}\" EstimateExecutions=\"{10:f}\" Cost=\"{11:0.000000000}\" CostPercent=\"{12:000.00}\">\r\n",
                _statementId, _nodeId, _parentId, Attribute(_physicalOperator), _estimateRows, _estimateIO, _estimateCPU,
                _averageRowSize, _totalSubtreeCost, _parallel ? 1 : 0, _estimateExecutions, _cost, _costPercent);
            sb.Append("    <Argument>").Append(CData(_argument)).Append("</Argument>\r\n");
            sb.Append("    <Text>").Append(CData(_statementText)).Append("</Text>\r\n");
            sb.Append("    <LogicalOperator_h>").Append(CData(_logicalOperator)).Append("</LogicalOperator_h>\r\n");
            sb.Append("    <ArgumentObject_h>").Append(CData(GetArgumentDetail("OBJECT:("))).Append("</ArgumentObject_h>\r\n");
            sb.Append("    <ArgumentWhere_h>").Append(CData(GetArgumentDetail("WHERE:("))).Append("</ArgumentWhere_h>\r\n");
            sb.Append("    <DefinedValues>").Append(CData(_definedValues)).Append("</DefinedValues>\r\n");
            sb.Append("    <OutputList>").Append(CData(_outputList)).Append("</OutputList>\r\n");
            sb.Append("    <Warnings>").Append(CData(_warnings)).Append("</Warnings>\r\n");
            sb.Append("    <Type>").Append(CData(_type)).Append("</Type>\r\n");
            foreach (PlanElement child in _children)
            {
                sb.Append(child.ToXml());
            }
            sb.Append("</PlanElement>\r\n");
            return sb.ToString();
        }
        #endregion
    }
}
