/*
 * Builds right-hand tab TRLs whose content is a grid of related objects, and turns grid rows back
 * into object TRLs. CreateTrl appends the tab caption to the parent location and has
 * CreateObjectTrl instantiate the requested TRL class by reflection, handing it CreateControl as
 * its control-creation callback. When the view is needed, CreateControl supplies a
 * BaseDataTableViewControl wired to CreateChildTrl, which maps each row to a TableTrl, ViewTrl or
 * other object TRL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Filter;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Sequences;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl
{
    /// <summary>
    /// Summary description for BaseDataTableTrl
    /// </summary>
    public abstract class BaseDataTableTrl : BaseObjectModelTrl, ITrlShowExtended
    {
        protected BaseDataTableTrl(string trl, IConnection conn, ControlCreationCallback baseDataTableCallback, object parentObjectRef)
            : base(trl, conn, "", baseDataTableCallback, parentObjectRef)
        {
        }

        protected BaseDataTableTrl(string trl, IConnection conn, ControlCreationCallback baseDataTableCallback)
            : base(trl, conn, "", baseDataTableCallback)
        {
        }

        /// <summary>
        /// Example: uri "L" with caption "Deps" gives location "L/Deps". Parameters hold the
        /// database object and schema parsed from the parent uri rather than the new location,
        /// followed by the TRL class name and the raw caption. Name gets the display form of the
        /// caption.
        /// </summary>
        public static ITrl CreateTrl(string uri, IConnection conn, Type trlClass, string caption)
        {
            BaseDataTableTrl trl = CreateObjectTrl(uri + "/" + caption, conn, trlClass);
            TrlParser parser = new TrlParser(uri);
            trl.Name = Utils.TrlRhsTabNameToDisplayName(caption);
            trl.Parameters = new object[] { parser.DatabaseObject, parser.Schema, trlClass.Name, caption };
            return trl;
        }

        /// <summary>
        /// Looks up a public constructor whose parameters accept (string, Connection,
        /// ControlCreationCallback). If trlClass has none, nothing is created and null is returned.
        /// </summary>
        private static BaseDataTableTrl CreateObjectTrl(string uri, IConnection conn, Type trlClass)
        {
            ConstructorInfo constructor = trlClass.GetConstructor(
                new Type[] { typeof(string), typeof(Connection), typeof(ControlCreationCallback) });
            BaseDataTableTrl retValue = null;
            if (constructor != null)
            {
                // The static CreateControl becomes the callback the new TRL uses to build its
                // view.
                ControlCreationCallback baseDataTableCallback = CreateControl;
                retValue = (BaseDataTableTrl)constructor.Invoke(
                    new object[] { uri, conn, baseDataTableCallback });
            }
            return retValue;
        }

        /// <summary>
        /// Expects column 0 to be the localized type label and column 1 the object name. Column 2
        /// goes into the second Extra slot, after an empty first one. The parser starts from the
        /// parent's location, and only DatabaseObject, Extra and Type are overwritten. Labels are
        /// compared with localized strings, so they must match in the current UI language.
        /// </summary>
        public static ITrl CreateChildTrl(ITrl parent, FastRow row)
        {
            TrlParser parser = new TrlParser(parent);
            parser.DatabaseObject = row[1].ToString();
            parser.Extra = new string[2] { string.Empty, row[2].ToString() };

            // Each branch sets Type before reading parser.Trl, so the built location names the
            // matching object kind.
            if (row[0].ToString() == Strings.GetLocalizedName("Table"))
            {
                parser.Type = ObjectTypesEnum.TABLE.ToString();
                return new TableTrl(
                    parser.Trl, parent.Connection);
            }

            else if (row[0].ToString() == Strings.GetLocalizedName("View"))
            {
                parser.Type = ObjectTypesEnum.VIEW.ToString();
                return new ViewTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("Stored Proc"))
            {
                parser.Type = ObjectTypesEnum.STOREDPROC.ToString();
                return new StoredProcTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("UDF"))
            {
                parser.Type = ObjectTypesEnum.UDF.ToString();
                return new UdfTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("UDDT"))
            {
                parser.Type = ObjectTypesEnum.UDDT.ToString();
                return new UddtTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("Rule"))
            {
                parser.Type = ObjectTypesEnum.RULE.ToString();
                return new RuleTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("Default"))
            {
                parser.Type = ObjectTypesEnum.DEFAULT.ToString();
                return new DefaultTrl(
                    parser.Trl, parent.Connection);
            }
            else if (row[0].ToString() == Strings.GetLocalizedName("Sequence"))
            {
                parser.Type = ObjectTypesEnum.SEQUENCE.ToString();
                return new SequenceTrl(
                    parser.Trl, parent.Connection);
            }

            // An unrecognised type label yields no child TRL.
            return null;
        }

        /// <summary>
        /// If the old control is already a BaseDataTableViewControl, it is reused and retargeted to
        /// the new TRL. Otherwise, including when old is null, a new view is built with
        /// CreateChildTrl as its row-to-TRL factory.
        /// </summary>
        private static Control CreateControl(BaseObjectModelTrl trl, Control old)
        {
            BaseDataTableViewControl control = old as BaseDataTableViewControl;
            if (control == null)
            {
                control = new BaseDataTableViewControl(trl,
                    CreateChildTrl);
            }
            else
            {
                control.Trl = trl;
            }
            return control;
        }
    }
}
