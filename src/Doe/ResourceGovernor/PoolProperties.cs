/*
 * Models a resource pool for a property grid and turns it into CREATE or ALTER RESOURCE POOL
 * script. The constructor decides the mode: Create starts from defaults of 0 and 100 percent,
 * while Alter and CreateLike load the pool through PoolPropertiesTrl and keep a cloned snapshot.
 * The grid edits the four percentages as strings, and their setters quietly keep the old value on
 * bad input. GetScript builds the body for the mode, comparing against the snapshot for Alter, and
 * wraps any non-empty body with an optional USE [master] header and a trailing resource governor
 * reconfigure.
 */
using System;
using System.ComponentModel;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Editors;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    public class PoolProperties : BaseSqlObjectProperties, ICloneable
    {
        private PoolPropertiesTrl  _poolPropTrl = null;
        /// <summary>
        /// Snapshot taken right after loading in Alter and CreateLike; GetAlterScript compares the
        /// current values with it to decide whether anything changed. It stays null for Create.
        /// </summary>
        private PoolProperties _poolPropOriginal = null;

        #region Fields

        private EnumActionType _actionType = EnumActionType.Create;
        private string _poolName;
        private int _minCPU;
        /// <summary>
        /// Max values start at 100 and min values at 0, which is what a Create script emits when
        /// the grid leaves them untouched.
        /// </summary>
        private int _maxCPU = 100;
        private int _minMemory;
        private int _maxMemory = 100;

        #endregion

        #region Properties

        /// <summary>
        /// True only when the pool was loaded and its Trl marks it as a system pool; the setter
        /// discards assignments, so the flag follows the loaded Trl.
        /// </summary>
        public override bool SystemObject
        {
            get
            {
                if (_poolPropTrl == null)
                    return false;
                else
                    return _poolPropTrl.IsSystem;
            }
            set
            {
            }
        }

        [GlobalizedName("Min CPU %")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(10)]
        [Editor(typeof(FillFactorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string MinCPU
        {
            get { return _minCPU.ToString(); }
            set 
            {
                int temp;
                // Input that is not an integer, such as "abc", is dropped and the old value stays,
                // with no error raised to the grid.
                if (!int.TryParse(value, out temp))
                    return;

                // Only 0 through 100 is accepted: "150" or "-1" leaves the old value, while "100"
                // is stored. The Max CPU setter and both memory setters below apply the same rule.
                if(temp<101 && temp> -1)
                this._minCPU = temp;
            }
        }

        [GlobalizedName("Max CPU %")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(11)]
        [Editor(typeof(FillFactorEditor),typeof(System.Drawing.Design.UITypeEditor))]
        public string MaxCPU 
        {
            get { return this._maxCPU.ToString(); }
            set 
            {
                int temp;
                if (!int.TryParse(value, out temp))
                    return;

                if(temp<101 && temp> -1)
                this._maxCPU = temp;
            }

        }


        [GlobalizedName("Min memory %")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(12)]
        [Editor(typeof(FillFactorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string MinMemory
        {
            get { return this._minMemory.ToString(); }
            set
            {
                int temp;
                if (!int.TryParse(value, out temp))
                    return;

                if (temp < 101 && temp > -1)
                    this._minMemory = temp;
            }

        }



        [GlobalizedName("Max memory %")]
        [GlobalizedCategoryAttribute("General")]
        [PropertyOrderAttribute(13)]
        [Editor(typeof(FillFactorEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string MaxMemory
        {
            get { return this._maxMemory.ToString(); }
            set
            {
                int temp;
                if (!int.TryParse(value, out temp))
                    return;

                if (temp < 101 && temp > -1)
                    this._maxMemory = temp;

            }
        }

        [Browsable(false)]
        public string PoolName
        {
            get { return this._poolName; }
            set
            {
                this._poolName = value;

            }
        }
        #endregion


		public PoolProperties(ITrl trl,EnumActionType actionType)
		{
			this._actionType = actionType;
			// Only Alter and CreateLike read the existing pool. A Create instance keeps a null Trl
			// and snapshot, which makes SystemObject false and every field editable.
			if(this._actionType == EnumActionType.Alter  || this._actionType == EnumActionType.CreateLike)
			{
				// The pool is looked up over the given connection using trl.Parser.Schema; those
				// are the only two values taken from trl.
				this._poolPropTrl = PoolPropertiesTrl.GetTrl(trl.Connection, trl.Parser.Schema);
				this._poolName = this._poolPropTrl.PoolName;
				this._maxCPU = this._poolPropTrl.MaxCPU;
				this._minCPU = this._poolPropTrl.MinCPU;
				this._maxMemory = this._poolPropTrl.MaxMemory;
				this._minMemory = this._poolPropTrl.MinMemory;
                // The snapshot is cloned only after every field is copied in. Cloning earlier
                // would make GetAlterScript compare against the defaults and report changes that
                // were never made.
                this._poolPropOriginal = this.Clone() as PoolProperties;
			}
		}
        #region ICloneable Members

        /// <summary>
        /// Copies only the name and the four percentages, going through the string setters. The
        /// copy keeps the Create action and has no Trl, and a source value outside 0..100 would
        /// leave the copy's field at its default.
        /// </summary>
        public PoolProperties(PoolProperties poolProp)
        {
            this.MinCPU = poolProp.MinCPU;
            this.MaxCPU = poolProp.MaxCPU;
            this.MinMemory = poolProp.MinMemory;
            this.MaxMemory = poolProp.MaxMemory;
            this.PoolName = poolProp.PoolName;
        }
        #endregion

        protected override void CalculateEditable()
        {


            bool isEditable = true;
            // A system pool locks all five grid fields; a newly created pool, which has no Trl, is
            // fully editable.
            if (this._poolPropTrl != null)
                isEditable = !_poolPropTrl.IsSystem;
            SetEditable("PoolName", isEditable);
            SetEditable("MinCPU",  isEditable);
            SetEditable("MaxCPU", isEditable); 
            SetEditable("MinMemory", isEditable);
            SetEditable("MaxMemory", isEditable);
            
        }

        protected override void CalculateVisible()
        {
            SetVisible("PoolName", true);
            SetVisible("MinCPU", true);
            SetVisible("MaxCPU", true);
            SetVisible("MinMemory", true);
            SetVisible("MaxMemory", true);
        }

        public string GetScript()
        {
            StringBuilder sbBodyScript = new StringBuilder();

            StringBuilder sbScript = new StringBuilder();

            // Create and CreateLike produce the same CREATE script; CreateLike differs only in
            // starting from the loaded pool's values, name included.
            if(this._actionType == EnumActionType.Create)
            {
                GetCreateScript(sbBodyScript);
                
            }
            else if( this._actionType == EnumActionType.CreateLike)
            {
                GetCreateScript(sbBodyScript);
            }
            else if (this._actionType == EnumActionType.Alter)
            {
                //alter
                GetAlterScript(sbBodyScript);
                

            }


            // The USE master header is added only when use statements are enabled and there is
            // a body. Any non-empty body is followed by the trailing RECONFIGURE.
            if (this.ScriptOptions.UseStatementEnabled && sbBodyScript.Length > 0)
            {
                // Example with use statements on and an Alter that changed MaxCPU: the output is
                // USE [master], the separator from AppendGo, the ALTER block, then the reconfigure
                // keyword with its semicolon and separator. If nothing changed, the body is empty
                // and the method returns an empty string.
                sbScript.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets("master"));
                ScriptUtils.AppendGo(sbScript, this.ScriptOptions);
                sbScript.AppendLine();
                sbScript.Append( sbBodyScript.ToString());
                sbScript.Append( ConstStrings.SqlKeyWord_ALTER_RESOURCE_GOVERNOR_RECONFIGURE);
                ScriptUtils.AppendSemicolumnAndGo(sbScript, this.ScriptOptions);
            }
            else if (sbBodyScript.Length > 0)
            {
                sbScript.Append(sbBodyScript.ToString());
                sbScript.Append( ConstStrings.SqlKeyWord_ALTER_RESOURCE_GOVERNOR_RECONFIGURE);
                ScriptUtils.AppendSemicolumnAndGo(sbScript, this.ScriptOptions);
            }
            return sbScript.ToString();
        }

        private void GetAlterScript(StringBuilder sbScript)
        {
            StringBuilder sbAlter = new StringBuilder();
            // Values are compared as their string forms. Changing MaxCPU from 100 to 80 alone is
            // enough to write all four settings, not just the one that changed.
            if (this.MinCPU != this._poolPropOriginal.MinCPU || this.MaxCPU != this._poolPropOriginal.MaxCPU ||
                this.MinMemory != this._poolPropOriginal.MinMemory || this.MaxMemory != this._poolPropOriginal.MaxMemory)
            {

                sbAlter.AppendLine().AppendFormat("min_cpu_percent = {0},", this.MinCPU);
                sbAlter.AppendLine().AppendFormat("max_cpu_percent = {0},", this.MaxCPU);
                sbAlter.AppendLine().AppendFormat("min_memory_percent = {0},", this.MinMemory);
                sbAlter.AppendLine().AppendFormat("max_memory_percent = {0}", this.MaxMemory);
            }
            
            // No percentage changed, so nothing is written and GetScript returns an empty script.
            if (sbAlter.Length == 0)
                return;
             
            
            
            // The name is never compared or changed here; the ALTER targets the current PoolName.
            sbScript.AppendFormat("ALTER RESOURCE POOL {0} WITH ", DoeUtils.EncloseInSquareBrackets(this.PoolName));
            sbScript.AppendLine();
            sbScript.Append("( ");
            sbScript.Append(sbAlter);
            sbScript.AppendLine();
            sbScript.Append(") ");

            ScriptUtils.AppendGo(sbScript, this.ScriptOptions);
            sbScript.AppendLine();
        }



        private void GetCreateScript(StringBuilder sbScript)
        {
              if (this.ScriptOptions.CheckForExistenceEnabled)
              {
                  // The existence check matches the name as a quoted string literal, while the
                  // CREATE statement uses the bracketed identifier form of the same name.
                  sbScript.AppendFormat("IF NOT EXISTS ( SELECT name FROM sys.resource_governor_resource_pools WHERE name = {0})", DoeUtils.EncloseInScriptString(this.PoolName));
                sbScript.AppendLine();
                sbScript.Append( "BEGIN");
                sbScript.AppendLine();
              }


            // Unlike Alter, Create writes all four settings every time, defaults included.
            sbScript.AppendFormat("CREATE RESOURCE POOL {0} WITH ", DoeUtils.EncloseInSquareBrackets(this.PoolName));
            sbScript.AppendLine();
            sbScript.Append("( ");
            sbScript.AppendLine().AppendFormat("min_cpu_percent = {0},", this.MinCPU);
            sbScript.AppendLine().AppendFormat("max_cpu_percent = {0},", this.MaxCPU);
            sbScript.AppendLine().AppendFormat("min_memory_percent = {0},", this.MinMemory);
            sbScript.AppendLine().AppendFormat("max_memory_percent = {0}", this.MaxMemory);
            sbScript.AppendLine();
            sbScript.Append(") ");

            // Closes the BEGIN opened above; both depend on the same option, so they are written
            // together or not at all.
            if (this.ScriptOptions.CheckForExistenceEnabled)
            {
                sbScript.AppendLine();
                sbScript.Append("END");
            }

            ScriptUtils.AppendGo(sbScript, this.ScriptOptions);
            sbScript.AppendLine();
        }
        #region ICloneable Members

        public object Clone()
        {
            return new PoolProperties(this);
        }

        #endregion
    }
}
