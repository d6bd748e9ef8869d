/*
 * Property-grid options for dropping a Resource Governor classifier function, with one localized
 * flag that chooses whether the function itself is dropped.
 */
using Quest.Toad.GlobalizedProperties;

namespace Quest.Toad.SqlServer.Trl.ResourceGovernor
{
    /// <summary>
    /// Options class to be populated on Drop
    /// </summary>
    /// 
    public sealed class ClassifierFunctionDropOptions : Quest.Toad.GlobalizedProperties.GlobalizedObject
    {
        /// <summary>
        /// Defaults to false, so the function is kept unless this option is set.
        /// </summary>
        private bool dropFunction;



        [GlobalizedCategory("Drop Options")]
        [GlobalizedDescription("Drop function to Resource Governor")]
        [GlobalizedName("Drop function")]
        public bool DropFunction
        {
            get
            {
                return (dropFunction);
            }
            set
            {
                dropFunction = value;
            }
        }
    }
}
