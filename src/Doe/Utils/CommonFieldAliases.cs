namespace Quest.Toad.SqlServer.Doe.Utils
{
    /// <summary>
    /// Column aliases that queries give their result columns and that code reads them by
    /// (Query.Operators.OperatorJobsList: a job's notification settings against each operator).
    /// </summary>
    public static class CommonFieldAliases
    {
        public const string JobName = "Job_Name";
        public const string EmailLevel = "Email_Level";
        public const string NetSendLevel = "Net_Send_Level";
        public const string PagerLevel = "Pager_Level";
        public const string OperatorId = "Operator_Id";
        public const string EmailId = "Email_Id";
        public const string NetSendId = "Net_Send_Id";
        public const string PagerId = "Pager_Id";
    }
}
