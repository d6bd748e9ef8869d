/*
 * Turns a SQL Server showplan XML document, or the rows of a data reader, into a tree of plan
 * steps and writes that tree back out as plan XML. LoadXMLPlan parses the text and hands each
 * Batch to AssignNode. AssignNode passes through container elements and sends statement and
 * operator elements to LoadStep, which numbers them depth-first through a shared ref counter,
 * fills a SQLServerPlanStepInfo from the element's attributes and links it to its parent with
 * AddToList. The fChildren list and each step's Parent and Children links are the state these
 * methods share. When the tree is written out, each step works out its own cost and cost share in
 * BeforeFormatXML and then fills the PlanFormatXML template.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Globalization;
using Quest.Toad.ExplainPlan;
using Quest.Toad.SqlServer.Common.Attributes;

namespace Quest.Toad.SqlServer
{
    /// <summary>
    /// Showplan converter for SQL Server. Its steps only come from LoadXMLPlan or LoadFromDataRead,
    /// because LoadPlan always throws.
    /// </summary>
    public sealed class SqlServerPlanConverter : BaseExplainPlanConverter
    {
        /// <summary>
        /// Element names that FindOperationDetailNode accepts as the operator detail child of a
        /// RelOp element, such as IndexScan, Sort or NestedLoops.
        /// </summary>
        private static string[] C_OperationNodeList = new string[] {
            "Assert", "BatchHashTableBuild", "Bitmap", "Collapse",
            "ComputeScalar", "Concat", "ConstantScan", "CreateIndex",
            "DeletedScan", "Extension", "Filter", "Generic", "Hash",
            "IndexScan", "InsertedScan", "LogRowScan", "Merge",
            "MergeInterval", "NestedLoops", "OnlineIndex", "Parallelism",
            "ParameterTableScan", "PrintDataflow", "RemoteFetch",
            "RemoteModify", "RemoteQuery", "RemoteRange", "RemoteScan",
            "RowCountSpool", "ScalarInsert", "Segment", "Sequence",
            "SequenceProject", "SimpleUpdate", "Sort", "Split",
            "Spool", "StreamAggregate", "Switch", "TableScan",
            "TableValuedFunction", "Top", "TopSort", "Update",
            "WindowSpool"};

        /// <summary>
        /// Builds the plan XML from the root step.
        /// </summary>
        public override string ToPlanXML()
        {
            // The root step writes itself and its whole subtree. InsertPlanRoot runs on that text
            // first, and RemoveEmptyCDATA then runs on the wrapped result.
            string aXML = RootStep.ToPlanXML();
            aXML = RemoveEmptyCDATA(InsertPlanRoot(aXML));
            return aXML;
        }

        /// <summary>
        /// Stores a step in fChildren and links it to an earlier step whose NodeId equals this
        /// step's Parent value. A parent must already be in the list when its child arrives, or the
        /// child stays unlinked. LoadStep keeps this order because it adds each step before it
        /// loads any of that step's children.
        /// </summary>
        private void AddToList(BasePlanStepInfo info)
        {
            fChildren.Add(info);

            // A null or DBNull Parent means the step has no parent, so it is stored but not
            // linked.
            object aNodeID = info.GetValue(SQLServerPlanStepInfo.C_Parent);
            if (aNodeID != null && !(aNodeID is DBNull))
            {
                // Probe step that holds only a NodeId. The lookup finds a match through the
                // overridden Equals, which compares NodeId values alone.
                BasePlanStepInfo tmpInfo = new SQLServerPlanStepInfo();
                tmpInfo.AddProperty(SQLServerPlanStepInfo.C_NodeId, aNodeID);

                // On the XML path, top-level steps carry Parent 0. No step is ever numbered 0, so
                // this lookup returns -1 for them and they stay roots.
                int tmpIndex = fChildren.IndexOf(tmpInfo);
                if (tmpIndex != -1)
                {
                    // Links both ways: the child points to its parent, and the parent lists the
                    // child.
                    info.Parent = fChildren[tmpIndex];
                    fChildren[tmpIndex].Children.Add(info);
                }
            }
        }

        /// <summary>
        /// Do not call this method of SqlServerPlanConverter directly, instead of call LoadXMLPlan()
        /// </summary>
        [DoNotUse("DON'T USE this method. Call LoadXMLPlan() isntead of")]
        public override void LoadPlan(string aSQL)
        {
            // Plan steps come only from parsed showplan XML or from a data reader, so this entry
            // point refuses every call.
            throw new NotSupportedException("LoadPlan() isn't supported for SQL Server. Use LoadXMLPlan() instead of.");
        }

        /// <summary>
        /// Makes one step for each row and links rows by their Parent column. A row whose parent
        /// row comes later in the reader is not linked.
        /// </summary>
        public void LoadFromDataRead(IDataReader dr)
        {
            while (dr.Read())
            {
                BasePlanStepInfo info = new SQLServerPlanStepInfo();

                // Reads every name in AllProperty by column name, so the reader must expose a
                // column for each of those names.
                foreach (string propName in info.AllProperty)
                {
                    info.AddProperty(propName, dr[propName]);
                }

                AddToList(info);
            }
        }

        /// <summary>
        /// Load Statement_List section of the execution plan XML
        /// </summary>
        /// <param name="aXML"></param>
        public void LoadXMLPlan(string aXML)
        {
            // Any parse error from LoadXml reaches the caller, and no steps are added in that
            // case.
            XmlDocument tmpDoc = new XmlDocument();
            // With no resolver, external DTDs or entities named in the plan text are not fetched
            // while parsing.
            tmpDoc.XmlResolver = null;
            tmpDoc.LoadXml(aXML);

            // Only a document whose root element is ShowPlanXML is accepted. Any other root throws
            // before anything is loaded.
            if (tmpDoc.DocumentElement.Name == SQLServerPlanStepInfo.C_XMLPlan_Root_ShowPlanXML)
            {
                // When no BatchSequence element is found, the method returns without adding steps
                // and without an error.
                XmlNode tmpBatchSequenceNode = FindElement(tmpDoc.DocumentElement, SQLServerPlanStepInfo.C_XMLPlan_BatchSequence);

                // The node counter is passed by ref through every batch, so step ids keep counting
                // upward across batches and never restart at 1.
                int tmpNodeID = 0;
                // Parent id 0 marks the statements of every batch as top-level steps. LoadStep
                // also uses 0 to choose the statement-level cost attributes.
                int tmpNodeStartID = 0;
                if (tmpBatchSequenceNode != null)
                {
                    foreach (XmlNode tmpBatchNode in FindElements(tmpBatchSequenceNode, SQLServerPlanStepInfo.C_XMLPlan_BatchSequence_Batch))
                    {
                        // Each Batch goes through AssignNode's container case, which walks its
                        // children with the same parent id.
                        AssignNode(ref tmpNodeID, tmpNodeStartID, tmpBatchNode);
                    }
                }
            }
            else
            {
                throw new Exception("Not a valid Virtual Index Plan XML.");
            }
        }

        #region base on XML template
        /// <summary>
        /// Sends each element down one of three paths. Container elements are walked with the
        /// parent id unchanged, step elements become a new step through LoadStep, and all other
        /// nodes are skipped. Text and whitespace nodes fall into the default case and add nothing.
        /// </summary>
        private void AssignNode(ref int aID, int aPID, XmlNode aNode)
        {
            if (aNode != null)
            {
                switch (aNode.Name)
                {
                    // These wrapper elements add no step of their own, so the steps inside them
                    // attach to the nearest enclosing step.
                    case SQLServerPlanStepInfo.C_XMLPlan_Statements:
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCond_Condition:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCond_Else:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCond_Then:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtReceive_ReceivePlan:
                    case SQLServerPlanStepInfo.C_XMLPlan_BatchSequence_Batch:
                        foreach (XmlNode tmpChildLoop in aNode.ChildNodes)
                        {
                            AssignNode(ref aID, aPID, tmpChildLoop);
                        }
                        break;
                    // Each of these elements becomes one numbered step, and LoadStep then carries
                    // on into its children.
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtSimple:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtUseDb:
                    case SQLServerPlanStepInfo.C_XMLPlan_RelOp:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCond:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCursor:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtCursor_CursorPlan:
                    case SQLServerPlanStepInfo.C_XMLPlan_StmtReceive:
                    case SQLServerPlanStepInfo.C_XMLPlan_UDF:
                        LoadStep(ref aID, aPID, aNode);
                        break;
                    // An Operation element counts as a step only directly under CursorPlan.
                    // Anywhere else it is treated as a wrapper, and its children are walked with
                    // the same parent.
                    case SQLServerPlanStepInfo.C_XMLPlan_Operation:
                        if (aNode.ParentNode.Name == SQLServerPlanStepInfo.C_XMLPlan_StmtCursor_CursorPlan)
                        {
                            LoadStep(ref aID, aPID, aNode);
                        }
                        else
                        {
                            foreach (XmlNode tmpChildLoop in aNode.ChildNodes)
                            {
                                AssignNode(ref aID, aPID, tmpChildLoop);
                            }
                        }
                        break;
                    // These QueryPlan parts are skipped, along with everything inside them, so a
                    // RelOp nested in one of them never becomes a step.
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan_InternalInfo:
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan_MissingIndexes:
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan_GuessedSelectivity:
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan_UnmatchedIndexes:
                    case SQLServerPlanStepInfo.C_XMLPlan_QueryPlan_ParameterList:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the step for one element, then loads the steps below it. Ids are handed out in
        /// depth-first order. For example, StmtSimple gets id 1 with parent 0, its top RelOp gets 2
        /// with parent 1, and two child RelOps get 3 and then 4 with parent 2, unless the first
        /// child has children of its own, which take 4 onward first.
        /// </summary>
        private void LoadStep(ref int aID, int aPID, XmlNode aOperationNode)
        {
            // Must be read before anything else changes, because a step with parent 0 is a
            // statement that takes its cost and row count from the statement-level attributes.
            bool tmpIsRootSibling = (aPID == 0);

            // The counter moves first, so the first step gets id 1. Because aID is passed by ref,
            // the callers see the new value.
            aID = aID + 1;

            BasePlanStepInfo tmpStepInfo = new SQLServerPlanStepInfo();
            // StmtId, DefinedValues and Argument are stored as null on the XML path. Later,
            // ArgumentObject and ArgumentWhere are parsed out of Argument only when no value was
            // stored for them directly.
            tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_StmtId, null);

            tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_DefinedValues, null);
            tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_Argument, null);
            // NodeId is the internal sequential id used for parent lookups. The plan's own NodeId
            // attribute is kept apart, under NodeIdForDisplay.
            tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_NodeId, aID);
            tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_Parent, aPID);

            // Simple Load Propery as the XML attribute directly
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_PhysicalOp, SQLServerPlanStepInfo.C_PhysicalOp, tmpStepInfo);
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_LogicalOp, SQLServerPlanStepInfo.C_LogicalOp, tmpStepInfo);
            // StatementType fills Type first. For Operation and CursorPlan elements, the switch
            // below then replaces it.
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_FirstNode_StatementType, SQLServerPlanStepInfo.C_Type, tmpStepInfo);
            string tmpOPType = string.Empty;
            // Elements other than Operation and CursorPlan keep whatever Type the StatementType
            // attribute gave.
            switch (aOperationNode.Name)
            {
                case SQLServerPlanStepInfo.C_XMLPlan_Operation:
                    tmpOPType = ReadAttributeValue(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_OperationType);
                    switch (tmpOPType)
                    {
                        // The three known operation types are turned into spaced labels. For
                        // example, FetchQuery becomes "Fetch Query", and any other value is copied
                        // as it is.
                        case "FetchQuery":
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, "Fetch Query");
                            break;
                        case "PopulateQuery":
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, "Population Query");
                            break;
                        case "RefreshQuery":
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, "Refresh Query");
                            break;
                        default:
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, tmpOPType);
                            break;
                    }
                    break;
                case SQLServerPlanStepInfo.C_XMLPlan_StmtCursor_CursorPlan:
                    tmpOPType = ReadAttributeValue(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_CursorActualType);
                    switch (tmpOPType)
                    {
                        // Only FastForward is renamed, to "Fast_Forward". Snapshot, Keyset,
                        // Dynamic and any other value are copied as they are.
                        case "FastForward":
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, "Fast_Forward");
                            break;
                        case "Snapshot":
                        case "Keyset":
                        case "Dynamic":
                        default:
                            tmpStepInfo.SetValue(SQLServerPlanStepInfo.C_Type, tmpOPType);
                            break;
                    }

                    // Concurrency and requested type are read only for CursorPlan steps.
                    LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_CursorConcurrency, SQLServerPlanStepInfo.C_CursorConcurrency, tmpStepInfo);
                    LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_CursorRequestedType, SQLServerPlanStepInfo.C_CursorRequestedType, tmpStepInfo);
                    break;
            }
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_FirstNode_StatementText, SQLServerPlanStepInfo.C_StmtText, tmpStepInfo);
            // NodeIdForDisplay holds the plan's own NodeId attribute, which statement elements may
            // not carry.
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_NodeId, SQLServerPlanStepInfo.C_NodeIdForDisplay, tmpStepInfo);
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateCPU, SQLServerPlanStepInfo.C_EstimateCPU, tmpStepInfo);
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateIO, SQLServerPlanStepInfo.C_EstimateIO, tmpStepInfo);
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_AvgRowSize, SQLServerPlanStepInfo.C_AvgRowSize, tmpStepInfo);
            LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_Parallel, SQLServerPlanStepInfo.C_Parallel, tmpStepInfo);

            // A top-level statement takes StatementSubTreeCost and StatementEstRows. A nested step
            // takes EstimatedTotalSubtreeCost and EstimateRows. Both end up under the same
            // property names.
            if (tmpIsRootSibling)
            {
                LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_FirstNode_StatementSubTreeCost, SQLServerPlanStepInfo.C_TotalSubtreeCost, tmpStepInfo);
                LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_FirstNode_StatementEstRows, SQLServerPlanStepInfo.C_EstimateRows, tmpStepInfo);
            }
            else
            {
                LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_EstimatedTotalSubtreeCost, SQLServerPlanStepInfo.C_TotalSubtreeCost, tmpStepInfo);
                LoadPropertyValueFromAttribute(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateRows, SQLServerPlanStepInfo.C_EstimateRows, tmpStepInfo);
            }

            // Both attributes must be present, or the estimated execution count stays null.
            if (aOperationNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateRebinds] != null &&
                aOperationNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateRewinds] != null )
            {
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_EstimateExecutions,
                                        (XmlConvert.ToDouble(aOperationNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateRebinds].Value) +
                                        1 +
                                        XmlConvert.ToDouble(aOperationNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Data_EstimateRewinds].Value)));
            }
            else
            {
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_EstimateExecutions, null);
            }
            // Output columns are joined with ", ". When there is no OutputList element, null is
            // stored instead of an empty string.
            XmlNode tmpOutputListNode = FindElement(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_OutputList);
            if (tmpOutputListNode != null)
            {
                List<string> tmpOutputListStr = LoadColumnReferenceTypeNode(tmpOutputListNode);
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_OutputList, string.Join(", ", tmpOutputListStr.ToArray()));
            }
            else
            {
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_OutputList, null);
            }

            // Warnings become one text value. A true NoJoinPredicate comes first as "No Join
            // Predicate", followed by any column references, for example "No Join Predicate,
            // [T].[A]".
            XmlNode tmpWarningsNode = FindElement(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_Warnings);
            if (tmpWarningsNode != null)
            {
                List<string> tmpWarningsStr = new List<string>();
                // XmlConvert.ToBoolean accepts true, false, 1 or 0, and throws on any other value.
                if (tmpWarningsNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Warnings_NoJoinPredicate] != null && XmlConvert.ToBoolean(tmpWarningsNode.Attributes[SQLServerPlanStepInfo.C_XMLPlan_Warnings_NoJoinPredicate].Value))
                {
                    tmpWarningsStr.Add("No Join Predicate");
                }
                tmpWarningsStr.AddRange(LoadColumnReferenceTypeNode(tmpWarningsNode));
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_Warnings, string.Join(", ", tmpWarningsStr.ToArray()));
            }
            else
            {
                tmpStepInfo.AddProperty(SQLServerPlanStepInfo.C_Warnings, null);
            }
            // The step joins the list before its children are loaded, so AddToList can find it as
            // their parent. Properties set on it after this point still end up on the stored step,
            // because the same object is used.
            AddToList(tmpStepInfo);

            // update the pid to current node id
            aPID = aID;
            // Statement, cursor and UDF elements are walked through AssignNode. A RelOp instead
            // goes straight to the RelOp elements inside its operator detail node.
            if (aOperationNode.Name != SQLServerPlanStepInfo.C_XMLPlan_RelOp)
            {
                // The QueryPlan size is added to the step that was stored a moment ago, so it
                // still appears in that step's output.
                XmlNode tmpQueryPlanNode = FindElement(aOperationNode, SQLServerPlanStepInfo.C_XMLPlan_QueryPlan);
                if (tmpQueryPlanNode != null)
                {
                    // Only a QueryPlan element found by FindElement under a non-RelOp step
                    // provides CachedPlanSize.
                    LoadPropertyValueFromAttribute(tmpQueryPlanNode, SQLServerPlanStepInfo.C_XMLPlan_Data_CachedPlanSize, SQLServerPlanStepInfo.C_CachedPlanSize, tmpStepInfo);
                }

                // aPID now holds this step's id, so every step found below becomes its child.
                foreach (XmlNode tmpChildLoop in aOperationNode.ChildNodes)
                {
                    AssignNode(ref aID, aPID, tmpChildLoop);
                }
            }
            else
            {
                // The operator detail node is the last child of the RelOp whose name appears in
                // C_OperationNodeList.
                XmlNode tmpOperationNode = FindOperationDetailNode(aOperationNode);

                // can't use recursive because, We need know the logical flow between node !!
                LoadOperationStepDetail(tmpStepInfo, tmpOperationNode);

                // Each nested RelOp becomes a child step of this RelOp, and its id is taken from
                // the shared counter.
                foreach (XmlNode tmpRelOpNode in FindElements(tmpOperationNode, SQLServerPlanStepInfo.C_XMLPlan_RelOp))
                {
                    LoadStep(ref aID, aPID, tmpRelOpNode);
                }
            }
        }

        /// <summary>
        /// Copies the operator details of a RelOp step: the object name, the filter text, the TOP
        /// expression and the sort columns.
        /// </summary>
        private void LoadOperationStepDetail(BasePlanStepInfo aStepInfo, XmlNode aOperationDetailNode)
        {
            // <IndexScan>
            //      <Object /> *
            //      <Predicate /> or <Residual/>
            // </IndexScan>
            aStepInfo.AddProperty(SQLServerPlanStepInfo.C_ArgumentObject, LoadObjectTypeNode(aOperationDetailNode));

            // Predicate is tried before Residual, and the first of the two that is present wins.
            XmlNode tmpPredicateNode = null;
            foreach (string predicateNodeName in SQLServerPlanStepInfo.C_XMLPlan_Predicate)
            {
                tmpPredicateNode = FindElement(aOperationDetailNode, predicateNodeName);
                if (tmpPredicateNode != null)
                {
                    // When the predicate element holds no ScalarOperator, the search stops and
                    // ArgumentWhere is left unset, so Residual is not tried.
                    tmpPredicateNode = FindElement(tmpPredicateNode, SQLServerPlanStepInfo.C_XMLPlan_ScalarOperator);
                    if (tmpPredicateNode == null)
                    {
                        break;
                    }

                    // The filter text is the ScalarString attribute of the predicate's
                    // ScalarOperator.
                    aStepInfo.AddProperty(SQLServerPlanStepInfo.C_ArgumentWhere, ReadAttributeValue(tmpPredicateNode, SQLServerPlanStepInfo.C_XMLPlan_ScalarOperator_ScalarString));
                    break;
                }
            }

            // <Top>
            //  <TopExpression />
            // </TopExpression
            XmlNode tmpTopExpressNode = FindElement(aOperationDetailNode, SQLServerPlanStepInfo.C_XMLPlan_TopExpression);
            // Unlike the predicate step, this one sets TopExpression only when both TopExpression
            // and its ScalarOperator are present.
            if (tmpTopExpressNode != null)
            {
                tmpTopExpressNode = FindElement(tmpTopExpressNode, SQLServerPlanStepInfo.C_XMLPlan_ScalarOperator);
                if (tmpTopExpressNode != null)
                {
                    aStepInfo.AddProperty(SQLServerPlanStepInfo.C_TopExpression, ReadAttributeValue(tmpTopExpressNode, SQLServerPlanStepInfo.C_XMLPlan_ScalarOperator_ScalarString));
                }
            }

            // <Sort>
            //  <OrderBy />
            // </Sort>
            XmlNode tmpOrderNode = FindElement(aOperationDetailNode, SQLServerPlanStepInfo.C_XMLPlan_Sort_OrderBy);
            // Builds the sort list, for example "[T].[A] Ascending, [T].[B] Descending".
            if (tmpOrderNode != null)
            {
                string tmpOrderBy = string.Empty;
                List<string> tmpOrderByList = new List<string>();
                List<string> tmpTempOrderByList = null;
                foreach (XmlNode tmpColumnNode in FindElements(tmpOrderNode, SQLServerPlanStepInfo.C_XMLPlan_Sort_OrderByColumn))
                {
                    // Only the first column reference of each OrderByColumn is used. A column with
                    // no reference is left out of the list.
                    tmpTempOrderByList = LoadColumnReferenceTypeNode(tmpColumnNode);
                    if (tmpTempOrderByList.Count > 0)
                    {
                        tmpOrderBy = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_Sort_Ascending);
                        // XmlConvert.ToBoolean throws if the Ascending attribute is anything other
                        // than true, false, 1 or 0.
                        if (XmlConvert.ToBoolean(tmpOrderBy))
                        {
                            tmpOrderBy = tmpTempOrderByList[0] + " Ascending";
                        }
                        else
                        {
                            tmpOrderBy = tmpTempOrderByList[0] + " Descending";
                        }
                        tmpOrderByList.Add(tmpOrderBy);
                    }
                }

                // An OrderBy element with no usable columns still stores an empty string.
                aStepInfo.AddProperty(SQLServerPlanStepInfo.C_OrderBy, string.Join(", ", tmpOrderByList.ToArray()));
            }

            // OuterReferences column names are joined with ", ", and the result is stored under
            // the OrderBy property key.
            XmlNode tmpOuterReferencesNode = FindElement(aOperationDetailNode, SQLServerPlanStepInfo.C_XMLPlan_Data_OUTERREFERENCES);
            if (tmpOuterReferencesNode != null)
            {
                List<string> tmpORefsStr = LoadColumnReferenceTypeNode(tmpOuterReferencesNode);
                aStepInfo.AddProperty(SQLServerPlanStepInfo.C_OrderBy, string.Join(", ", tmpORefsStr.ToArray()));
            }
        }

        /// <summary>
        /// Builds a dotted object name from the first Object element. When there is no Object
        /// element, it returns an empty string.
        /// </summary>
        private string LoadObjectTypeNode(XmlNode aParentNode)
        {
            string tmpResult = string.Empty;
            string tmpServer, tmpDatabase, tmpSchema, tmpTable, tmpAlia, tmpIndex;
            tmpResult = tmpServer = tmpDatabase = tmpSchema =
            tmpTable = tmpAlia = tmpIndex = string.Empty;

            XmlNode tmpObjectNode = FindElement(aParentNode, SQLServerPlanStepInfo.C_XMLPlan_Object);
            if (tmpObjectNode != null)
            {
                tmpServer = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Server);
                tmpDatabase = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Database);
                tmpSchema = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Schema);
                tmpTable = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Table);
                tmpAlia = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Alia);
                tmpIndex = ReadAttributeValue(tmpObjectNode, SQLServerPlanStepInfo.C_XMLPlan_Object_Index);

                // The alias is added to the table part after a space, for example "[T] [t]".
                if (!string.IsNullOrEmpty(tmpAlia))
                {
                    tmpTable += " " + tmpAlia;
                }

                // The parts are joined as server.database.schema.table.index. For example, an
                // empty server, "[db]", "[dbo]", "[T]" and "[IX]" give ".[db].[dbo].[T].[IX]".
                tmpResult = string.Join(".", new string[] { tmpServer, tmpDatabase, tmpSchema, tmpTable, tmpIndex });
                // Trimming removes the dots left by empty leading or trailing parts, so the
                // example becomes "[db].[dbo].[T].[IX]". An empty part in the middle still leaves
                // two dots next to each other.
                tmpResult = tmpResult.Trim(new char[] { '.' });
            }

            return tmpResult;
        }

        /// <summary>
        /// Makes one dotted name for each ColumnReference found, in the same way as
        /// LoadObjectTypeNode but ending in the column. The list is empty when none are found.
        /// </summary>
        private List<string> LoadColumnReferenceTypeNode(XmlNode aParentNode)
        {
            List<string> tmpReferences = new List<string>();
            string tmpResult, tmpServer, tmpDatabase, tmpSchema, tmpTable, tmpAlia, tmpColumn;
            tmpResult = tmpServer = tmpDatabase = tmpSchema =
            tmpTable = tmpAlia = tmpColumn = string.Empty;

            // All the part variables are set again on every pass, so nothing carries over from one
            // column to the next.
            foreach (XmlNode tmpColumnNode in FindElements(aParentNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference))
            {
                tmpServer = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Server);
                tmpDatabase = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Database);
                tmpSchema = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Schema);
                tmpTable = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Table);
                tmpAlia = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Alias);
                tmpColumn = ReadAttributeValue(tmpColumnNode, SQLServerPlanStepInfo.C_XMLPlan_ColumnReference_Column);

                if (!string.IsNullOrEmpty(tmpAlia))
                {
                    tmpTable += " " + tmpAlia;
                }

                // For example, an empty server and database with "[dbo]", "[T]" and "[A]" give
                // "..[dbo].[T].[A]", which the trim below turns into "[dbo].[T].[A]".
                tmpResult = string.Join(".", new string[] { tmpServer, tmpDatabase, tmpSchema, tmpTable, tmpColumn });
                tmpResult = tmpResult.Trim(new char[] { '.' });
                tmpReferences.Add(tmpResult);
            }

            return tmpReferences;
        }

        /// <summary>
        /// Returns the last child of a RelOp whose name is in C_OperationNodeList, or null if no
        /// child matches.
        /// </summary>
        private XmlNode FindOperationDetailNode(XmlNode aOperationNode)
        {
            XmlNode tmpNode = null;
            // Children are checked from the last one back, so the first match found is the last
            // matching child.
            for (int i = aOperationNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                XmlNode tmpChildNode = aOperationNode.ChildNodes[i];
                foreach (string tmpChildNodeName in C_OperationNodeList)
                {
                    if (tmpChildNode.Name == tmpChildNodeName)
                    {
                        tmpNode = tmpChildNode;
                        break;
                    }
                }

                // The break above leaves only the inner name loop, so this check is what ends the
                // scan of children.
                if (tmpNode != null) break;
            }

            return tmpNode;
        }
        #endregion
        #region SQLServerPlanStepInfo

        /// <summary>
        /// One step of a SQL Server plan. It holds the property key names and showplan tag names
        /// used above, and it works out the step's cost figures just before the step is written as
        /// XML.
        /// </summary>
        internal sealed class SQLServerPlanStepInfo : BasePlanStepInfo
        {
            #region Defined Data Struct of ShowPlanLogic.PLAN_ROW and ShowPlanLogic.PLAN_TABLE
            /// <summary>
            /// Property keys. The keys in AllProperty double as the column names read by
            /// LoadFromDataRead.
            /// </summary>
            internal const string C_StmtText = "StmtText";
            internal const string C_StmtId = "StmtId";
            internal const string C_NodeId = "NodeId";
            internal const string C_NodeIdForDisplay = "NodeIdForDisplay";
            internal const string C_Parent = "Parent";
            internal const string C_PhysicalOp = "PhysicalOp";
            internal const string C_LogicalOp = "LogicalOp";
            internal const string C_Argument = "Argument";
            internal const string C_ArgumentObject = "ArgumentObject";
            internal const string C_ArgumentWhere = "ArgumentWhere";
            internal const string C_DefinedValues = "DefinedValues";
            internal const string C_EstimateRows = "EstimateRows";
            internal const string C_EstimateIO = "EstimateIO";
            internal const string C_EstimateCPU = "EstimateCPU";
            internal const string C_AvgRowSize = "AvgRowSize";
            internal const string C_TotalSubtreeCost = "TotalSubtreeCost";
            internal const string C_OutputList = "OutputList";
            internal const string C_Warnings = "Warnings";
            internal const string C_OuterReferences = "OuterReferences";
            internal const string C_Type = "Type";
            internal const string C_Parallel = "Parallel";
            internal const string C_EstimateExecutions = "EstimateExecutions";
            internal const string C_CachedPlanSize = "CachedPlanSize";
            internal const string C_TopExpression = "TopExpression";
            internal const string C_OrderBy = "OrderBy";
            internal const string C_Cost = "Cost";
            internal const string C_CostPercent = "CostPercent";
            internal const string C_CursorConcurrency = "CursorConcurrency";
            internal const string C_CursorRequestedType = "CursorRequestedType";

            #endregion
            #region SQL Server Execution Plan XML tags & defined nake
            /// <summary>
            /// XML element and attribute names that the converter looks up in the showplan
            /// document.
            /// </summary>
            internal const string C_XMLPlan_Root_ShowPlanXML = "ShowPlanXML";
            // Statements
            internal const string C_XMLPlan_BatchSequence = "BatchSequence";
            internal const string C_XMLPlan_BatchSequence_Batch = "Batch";
            internal const string C_XMLPlan_Statements = "Statements";
            internal const string C_XMLPlan_StmtSimple = "StmtSimple";
            internal const string C_XMLPlan_StmtCond = "StmtCond";
            internal const string C_XMLPlan_StmtCond_Condition = "Condition";
            internal const string C_XMLPlan_StmtCond_Then = "Then";
            internal const string C_XMLPlan_StmtCond_Else = "Else";
            internal const string C_XMLPlan_StmtCursor = "StmtCursor";
            internal const string C_XMLPlan_StmtCursor_CursorPlan = "CursorPlan";
            internal const string C_XMLPlan_StmtReceive = "StmtReceive";
            internal const string C_XMLPlan_StmtReceive_ReceivePlan = "ReceivePlan";
            internal const string C_XMLPlan_StmtUseDb = "StmtUseDb";
            internal const string C_XMLPlan_QueryPlan = "QueryPlan";
            internal const string C_XMLPlan_Operation = "Operation";
            internal const string C_XMLPlan_UDF = "UDF";
            // OperationDetail
            internal const string C_XMLPlan_RelOp = "RelOp";
            //  OperationDetail -> OutputList
            internal const string C_XMLPlan_OutputList = "OutputList";
            //  OperationDetail -> Warnings
            internal const string C_XMLPlan_Warnings = "Warnings";
            internal const string C_XMLPlan_Warnings_NoJoinPredicate = "NoJoinPredicate";
            internal const string C_XMLPlan_ColumnReference = "ColumnReference";
            internal const string C_XMLPlan_ColumnReference_Server = "Server";
            internal const string C_XMLPlan_ColumnReference_Database = "Database";
            internal const string C_XMLPlan_ColumnReference_Schema = "Schema";
            internal const string C_XMLPlan_ColumnReference_Table = "Table";
            internal const string C_XMLPlan_ColumnReference_Alias = "Alias";
            internal const string C_XMLPlan_ColumnReference_Column = "Column";
            //  OperationDetail -> Top
            internal const string C_XMLPlan_TopExpression = "TopExpression";
            //  OperationDetail -> Sort, OrderBy
            internal const string C_XMLPlan_Sort_OrderBy = "OrderBy";
            internal const string C_XMLPlan_Sort_OrderByColumn = "OrderByColumn";
            internal const string C_XMLPlan_Sort_Ascending = "Ascending";
            internal const string C_XMLPlan_ScalarOperator = "ScalarOperator";
            internal const string C_XMLPlan_ScalarOperator_ScalarString = "ScalarString";
            // OperationDetail -> Objects
            internal const string C_XMLPlan_Object = "Object";
            internal const string C_XMLPlan_Object_Server = "Server";
            internal const string C_XMLPlan_Object_Database = "Database";
            internal const string C_XMLPlan_Object_Schema = "Schema";
            internal const string C_XMLPlan_Object_Table = "Table";
            internal const string C_XMLPlan_Object_Index = "Index";
            internal const string C_XMLPlan_Object_Alia = "Alias";
            /// <summary>
            /// The order matters: LoadOperationStepDetail uses the first of these names that it
            /// finds.
            /// </summary>
            internal static string[] C_XMLPlan_Predicate = { "Predicate", "Residual" };
            // Data
            internal const string C_XMLPlan_Data_FirstNode_StatementSubTreeCost = "StatementSubTreeCost";
            internal const string C_XMLPlan_Data_FirstNode_StatementEstRows = "StatementEstRows";
            internal const string C_XMLPlan_Data_FirstNode_StatementText = "StatementText";
            internal const string C_XMLPlan_Data_FirstNode_StatementType = "StatementType";
            internal const string C_XMLPlan_Data_FirstNode_CachedPlanSize = "CachedPlanSize";
            internal const string C_XMLPlan_Data_PhysicalOp = "PhysicalOp";
            internal const string C_XMLPlan_Data_LogicalOp = "LogicalOp";
            internal const string C_XMLPlan_Data_DefinedValues = "DefinedValues";
            internal const string C_XMLPlan_Data_EstimatedTotalSubtreeCost = "EstimatedTotalSubtreeCost";
            internal const string C_XMLPlan_Data_EstimateRows = "EstimateRows";
            internal const string C_XMLPlan_Data_EstimateIO = "EstimateIO";
            internal const string C_XMLPlan_Data_EstimateCPU = "EstimateCPU";
            internal const string C_XMLPlan_Data_EstimateRebinds = "EstimateRebinds";
            internal const string C_XMLPlan_Data_EstimateRewinds = "EstimateRewinds";
            internal const string C_XMLPlan_Data_AvgRowSize = "AvgRowSize";
            internal const string C_XMLPlan_Data_Parallel = "Parallel";
            internal const string C_XMLPlan_Data_CachedPlanSize = "CachedPlanSize";
            internal const string C_XMLPlan_Data_NodeId = "NodeId";
            internal const string C_XMLPlan_Data_OperationType = "OperationType";
            internal const string C_XMLPlan_Data_CursorActualType = "CursorActualType";
            internal const string C_XMLPlan_Data_CursorConcurrency = "CursorConcurrency";
            internal const string C_XMLPlan_Data_CursorRequestedType = "CursorRequestedType";
            internal const string C_XMLPlan_Data_OUTERREFERENCES = "OuterReferences";
            // QueryPlan
            internal const string C_XMLPlan_QueryPlan_InternalInfo = "InternalInfo";
            internal const string C_XMLPlan_QueryPlan_MissingIndexes = "MissingIndexes";
            internal const string C_XMLPlan_QueryPlan_GuessedSelectivity = "GuessedSelectivity";
            internal const string C_XMLPlan_QueryPlan_UnmatchedIndexes = "UnmatchedIndexes";
            internal const string C_XMLPlan_QueryPlan_ParameterList = "ParameterList";
            #endregion

            #region internal Operation
            /// <summary>
            /// Cost of this step alone, without its children. CalculateCost sets it, and
            /// LoadSpecialProperty stores it as the Cost property.
            /// </summary>
            private double fCost;
            /// <summary>
            /// This step's share of the root cost, as a percent with two decimals. It stays at its
            /// previous value when the root cost is not positive.
            /// </summary>
            private double fCostPercent;

            /// <summary>
            /// Pulls one bracketed part out of the Argument text. It finds the prefix, then copies
            /// characters up to the first ')' that is reached while MatchStringCount gives equal
            /// counts of '(' and ')' in the text copied so far. A nested pair such as "(1)" in
            /// "WHERE:([a]=(1))" therefore stays in the result "[a]=(1)".
            /// </summary>
            private string GetArgumentDetail(string aSearchParameter)
            {
                string tmpResult = string.Empty;
                string tmpArgument = string.Concat(GetValue(SQLServerPlanStepInfo.C_Argument));
                // A missing Argument becomes an empty string through string.Concat, so no prefix
                // is found and an empty string is returned.
                int tmpIndex = tmpArgument.IndexOf(aSearchParameter);
                if (tmpIndex != -1)
                {
                    // Copying starts just after the prefix, which ends with the opening
                    // parenthesis. If no closing parenthesis ends the part, the rest of the text
                    // is returned.
                    tmpArgument = tmpArgument.Substring(tmpIndex + aSearchParameter.Length);
                    char tmpChar;
                    foreach (char charLoop in tmpArgument)
                    {
                        tmpChar = charLoop;
                        if ((tmpChar == ')') && (CommonExplainUtils.MatchStringCount(tmpResult, "(") == CommonExplainUtils.MatchStringCount(tmpResult, ")")))
                        {
                            break;
                        }

                        tmpResult += tmpChar;
                    }
                }

                return tmpResult;
            }

            /// <summary>
            /// The object part of the Argument value, following "OBJECT:("
            /// </summary>
            private string ArgumentObject
            {
                get
                {
                    // Used only when no ArgumentObject value was stored, for example for rows from
                    // LoadFromDataRead.
                    string tmpResult = GetArgumentDetail("OBJECT:(");
                    return tmpResult;
                }
            }

            /// <summary>
            /// The where part of the Argument value, following "WHERE:("
            /// </summary>
            private string ArgumentWhere
            {
                get
                {
                    string tmpResult = GetArgumentDetail("WHERE:(");
                    return tmpResult;
                }
            }

            /// <summary>
            /// Get total cost of all children nodes
            /// </summary>
            private double TotalChildrenCost
            {
                get
                {
                    // Adds up the TotalSubtreeCost values of the direct children only.
                    double tmpResult = 0;
                    double tmpChildCost;
                    string tmpChildValue;
                    foreach (BasePlanStepInfo tmpChildLoop in Children)
                    {
                        tmpChildValue = Convert.ToString(tmpChildLoop.GetValue(C_TotalSubtreeCost), CultureInfo.InvariantCulture);
                        // A child cost that is missing or cannot be parsed counts as 0, because
                        // TryParse sets the out value to 0 when it fails. This parse uses the
                        // invariant culture.
                        double.TryParse(tmpChildValue, NumberStyles.Float, CultureInfo.InvariantCulture, out tmpChildCost);
                        tmpResult += tmpChildCost;
                    }

                    return tmpResult;
                }
            }

            /// <summary>
            /// The step's own cost is its subtree cost minus its children's subtree costs, and its
            /// share is that cost over the root cost. For example, a subtree cost of 0.5, children
            /// totalling 0.3 and a root cost of 2.0 give a cost of 0.2 and a share of 10.
            /// </summary>
            private void CalculateCost(double aSubCost, double aTopCost)
            {
                fCost = TotalSubtreeCost - aSubCost;

                // A negative difference is clamped, and both cost and percent become 0.
                if (fCost < 0)
                {
                    fCost = 0;
                    fCostPercent = 0;
                }
                else
                {
                    // A root cost of zero or less leaves fCostPercent unchanged instead of
                    // dividing by it.
                    if (aTopCost > 0)
                    {
                        fCostPercent = Math.Round((fCost / aTopCost) * 100, 2);
                    }
                }
            }

            /// <summary>
            /// Parsed with the invariant culture each time it is read. A missing or unparseable
            /// value reads as 0.
            /// </summary>
            public double TotalSubtreeCost
            {
                get
                {
                    double result;
                    double.TryParse(Convert.ToString(GetValue(C_TotalSubtreeCost), CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
                    return result;
                }
            }
            #endregion

            #region implement abstract
            public override string[] AllProperty
            {
                get
                {
                    // LoadFromDataRead reads exactly these columns, and their order is the start
                    // of PropertiesForGenerateXML.
                    return new string[] {
                    C_StmtText,
                    C_StmtId,
                    C_NodeId,
                    C_Parent,
                    C_PhysicalOp,
                    C_LogicalOp,
                    C_Argument,
                    C_DefinedValues,
                    C_EstimateRows,
                    C_EstimateIO,
                    C_EstimateCPU,
                    C_AvgRowSize,
                    C_TotalSubtreeCost,
                    C_OutputList,
                    C_Warnings,
                    C_Type,
                    C_Parallel,
                    C_EstimateExecutions,
                };
                }
            }

            /// <summary>
            /// The order sets the placeholder numbers in PlanFormatXML: the 18 AllProperty keys
            /// take slots 0 to 17, then Cost 18, CostPercent 19, ArgumentObject 20, ArgumentWhere
            /// 21 and ChildrenNodes 22.
            /// </summary>
            public override string[] PropertiesForGenerateXML
            {
                get
                {
                    List<string> tmpResult = new List<string>(AllProperty);
                    // These extra keys are filled by LoadSpecialProperty just before the step is
                    // formatted.
                    tmpResult.AddRange(new string[] { C_Cost, C_CostPercent, C_ArgumentObject, C_ArgumentWhere, "ChildrenNodes" });

                    return tmpResult.ToArray();
                }
            }

            /// <summary>
            /// Two steps are equal when the other step has a non-null NodeId equal to this one's.
            /// AddToList relies on this to find a parent by id.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                BasePlanStepInfo tmpInfo = obj as BasePlanStepInfo;
                if (tmpInfo != null && tmpInfo.GetValue(C_NodeId) != null && tmpInfo.GetValue(C_NodeId).Equals(GetValue(C_NodeId)))
                {
                    result = true;
                }

                return result;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            protected override string PlanFormatXML
            {
                get
                {
                    // The placeholder numbers line up with positions in PropertiesForGenerateXML,
                    // so reordering either list means reordering the other. Slot 4, PhysicalOp,
                    // becomes the operation attribute, and slot 22 holds the children's XML inside
                    // this element.
                    string tmpResult = "<PlanElement StatementId=\"{1:d}\" id=\"{2:d}\" pid=\"{3:d}\" operation=\"{4}\" EstimateRows=\"{8:0.0}\" EstimateIO=\"{9:0.000000000}\" EstimateCPU=\"{10:0.000000000}\" AverageRowSize=\"{11:d}\" TotalSubtreeCost=\"{12:0.000000000}\" Parallel=\"{16}\" EstimateExecutions=\"{17:f}\" Cost=\"{18:0.000000000}\" CostPercent=\"{19:000.00}\">\r\n" +
                        "    <Argument><![CDATA[{6}]]></Argument>\r\n" +
                        "    <Text><![CDATA[{0}]]></Text>\r\n" +
                        "    <LogicalOperator_h><![CDATA[{5}]]></LogicalOperator_h>\r\n" +
                        "    <ArgumentObject_h><![CDATA[{20}]]></ArgumentObject_h>\r\n" +
                        "    <ArgumentWhere_h><![CDATA[{21}]]></ArgumentWhere_h>\r\n" +
                        "    <DefinedValues><![CDATA[{7}]]></DefinedValues>\r\n" +
                        "    <OutputList><![CDATA[{13}]]></OutputList>\r\n" +
                        "    <Warnings><![CDATA[{14}]]></Warnings>\r\n" +
                        "    <Type><![CDATA[{15}]]></Type>\r\n" +
                        "\r\n{22}\r\n</PlanElement>\r\n";
                    return tmpResult;
                }
            }
            #endregion
            /// <summary>
            /// Runs before the template is filled. Derived values are computed first, and the text
            /// properties are then prepared for their CDATA sections.
            /// </summary>
            protected override void BeforeFormatXML()
            {
                // This must come first, because it adds the Cost, CostPercent, ArgumentObject,
                // ArgumentWhere and ChildrenNodes values the template needs.
                LoadSpecialProperty();

                string[] tmpStr2ConvertList = new string[]{
                    C_StmtText,
                    C_Argument,
                    C_LogicalOp,
                    C_DefinedValues,
                    C_OutputList,
                    C_Warnings,
                    C_Type,
                };

                // Each text property that goes into a CDATA section in the template is passed
                // through ConvertToValidCDATAValue.
                foreach (string strLoop in tmpStr2ConvertList)
                {
                    fPropertyList[strLoop] = ConvertToValidCDATAValue(fPropertyList[strLoop]);
                }

                string[] tmpStr2EncodeDataList = new string[]{
                    C_LogicalOp
                };

                // LogicalOp alone also goes through EncodeCData, after the CDATA conversion above.
                foreach (string strLoop in tmpStr2EncodeDataList)
                {
                    fPropertyList[strLoop] = EncodeCData(fPropertyList[strLoop]);
                }
            }

            /// <summary>
            /// Fills the derived properties: cost, cost percent, the argument parts and the nested
            /// XML of the children.
            /// </summary>
            private void LoadSpecialProperty()
            {
                double tmpRootCost;
                // A step with no RootParent is the root, so its own subtree cost is the total that
                // percentages are measured against.
                if (RootParent == null)
                {
                    tmpRootCost = TotalSubtreeCost;
                }
                else
                {
                    // An unparseable root cost gives 0, and CalculateCost then leaves the percent
                    // unchanged.
                    double.TryParse(Convert.ToString(RootParent.GetValue(C_TotalSubtreeCost), CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out tmpRootCost);
                }

                // The cost is computed before the zero-cost fallback below. A step whose subtree
                // cost was 0 therefore gets Cost 0 and CostPercent 0.
                CalculateCost(TotalChildrenCost, tmpRootCost);

                // A step with no subtree cost takes one from its first-child chain, so the written
                // TotalSubtreeCost is not 0 when a descendant has a cost.
                if (TotalSubtreeCost == 0 && Children.Count > 0)
                {
                    BasePlanStepInfo tmpInfo = this;
                    // Moves down through first children, copying each child's cost into this step,
                    // until a non-zero cost is copied or a leaf is reached.
                    while (TotalSubtreeCost == 0 && tmpInfo.Children.Count > 0)
                    {
                        tmpInfo = tmpInfo.Children[0];
                        SetValue(C_TotalSubtreeCost, tmpInfo.GetValue(C_TotalSubtreeCost));
                    }
                }

                AddProperty(C_Cost, fCost);
                AddProperty(C_CostPercent, fCostPercent);
                // The direct value from LoadOperationStepDetail is used when present. Otherwise
                // the value is parsed from the Argument text and then encoded with EncodeCData.
                if (GetValue(C_ArgumentObject) == null)
                {
                    AddProperty(C_ArgumentObject, EncodeCData(ArgumentObject));
                }

                if (GetValue(C_ArgumentWhere) == null)
                {
                    AddProperty(C_ArgumentWhere, EncodeCData(ArgumentWhere));
                }

                // The children are written before this step's template is filled, so the nested
                // XML lands in slot 22 of this step's element.
                AddProperty("ChildrenNodes", Children.ToPlanXML());
            }
        }
        #endregion
    }
}
