using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.Operators
{
    /// <summary>
    /// Option shown in the property grid when an operator is dropped.
    /// </summary>
    public sealed class OperatorDropOptions : GlobalizedObject
    {
        private string reassignOperator;

        /// <summary>
        /// The name of an operator to whom the specified operator's alerts can be reassigned
        /// </summary>
        [GlobalizedCategory("Drop Options")]
        [GlobalizedDescription("The name of an operator to whom the specified operator's alerts can be reassigned")]
        [GlobalizedName("Reassign to operator")]
        public string ReassignOperator
        {
            get { return this.reassignOperator; }
            set { this.reassignOperator = value; }
        }
    }
}
