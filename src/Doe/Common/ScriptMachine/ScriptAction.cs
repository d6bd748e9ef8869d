using System.Collections.Generic;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base.Tree;

namespace Quest.Toad.SqlServer.Doe.Common.ScriptMachine
{
    /// <summary>
    /// An action of a script tree: when made, it writes its part of the script into the script
    /// builder the actions of its tree share (ScriptActionDBObject.PropertyID.SBScript).
    /// </summary>
    public class ScriptAction : BaseAction
    {
        public ScriptAction(BaseAction baseTreeItemParent, IDictionary<int, object> idicnTPropertyTypeProperties)
            : base(baseTreeItemParent, idicnTPropertyTypeProperties ?? new Dictionary<int, object>())
        {
        }

        /// <summary>
        /// The script builder of the action's tree; null when it has none.
        /// </summary>
        public StringBuilder ScriptBuilder
        {
            get
            {
                object objectPropertyValue = null;
                if (ItemProperties != null &&
                    ItemProperties.TryGetValue((int)ScriptActionDBObject.PropertyID.SBScript, out objectPropertyValue))
                {
                    return objectPropertyValue as StringBuilder;
                }
                return null;
            }
        }

        /// <summary>
        /// The script the tree has written so far (after Make, the whole script); empty when the
        /// tree has no script builder.
        /// </summary>
        public string GetScriptResult()
        {
            StringBuilder sb = ScriptBuilder;
            return sb == null ? string.Empty : sb.ToString();
        }
    }

    /// <summary>
    /// An action that writes fixed texts (a USE statement and its delimiters) into the script.
    /// </summary>
    public class ScriptActionSimple : ScriptAction
    {
        private readonly IList<string> _ilstTexts;

        public ScriptActionSimple(BaseAction baseTreeItemParent, IDictionary<int, object> idicnTPropertyTypeProperties, IList<string> ilstTexts)
            : base(baseTreeItemParent, idicnTPropertyTypeProperties)
        {
            _ilstTexts = ilstTexts ?? new List<string>();
        }

        /// <summary>
        /// The texts, in their order.
        /// </summary>
        public IList<string> Texts
        {
            get { return _ilstTexts; }
        }

        protected override bool OnMake(IConnection iconnectionGetData)
        {
            StringBuilder sb = ScriptBuilder;
            if (sb != null)
            {
                foreach (string sText in _ilstTexts)
                {
                    sb.Append(sText);
                }
            }
            return true;
        }
    }
}
