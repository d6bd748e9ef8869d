/*
 * Shape of a callback that returns a list of constraint types, given the forcePK flag.
 */
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Tables.Constraints
{
    public delegate List<ConstraintTypeClass> GetConstraintTypesListDelegate(bool forcePK);
}
