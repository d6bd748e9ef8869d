/*
 * Holds the option values for a database consistency check, shown in a property grid with
 * globalized names, descriptions and categories. CalculateEditable derives which fields can be
 * edited from the current values. NoIndex stays editable only while RepairType is NO_REPAIR, and
 * RepairType is locked when NoIndex or PhysicalOnly is set. Setting PhysicalOnly also forces
 * LogicalCheck off and RepairType to NO_REPAIR. CheckForWith tells the caller whether the chosen
 * options need a WITH clause.
 */
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using System;
using System.ComponentModel;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	/// <summary>
	/// Container class for check database options
	/// </summary>
	sealed class CheckDatabaseOptions : BaseGlobalizedObject
	{
		#region Private properties
		private bool noIndex;
		private CheckDatabaseRepairTypes repairType;
		private bool logicalCheck;
		private bool physicalOnly;
		/// <summary>
		/// Starts at reporting all error messages, and CheckForWith counts only NO_INFOMSGS as a
		/// change from this.
		/// </summary>
		private CheckDatabaseMessagingType messagingType = CheckDatabaseMessagingType.ALL_ERRORMSGS;
		private bool setSingleUser;
		#endregion

	    protected override void CalculateEditable()
	    {
	        base.CalculateEditable();
	        // For example, choosing any repair type other than NO_REPAIR makes NoIndex read-only
	        // but keeps its current value.
	        SetEditable("NoIndex", RepairType == CheckDatabaseRepairTypes.NO_REPAIR);
	        SetEditable("LogicalCheck", !physicalOnly);
	        // For example, with PhysicalOnly true RepairType is read-only, and the PhysicalOnly
	        // setter has already reset it to NO_REPAIR.
	        SetEditable("RepairType", !NoIndex && !physicalOnly);
	    }

		public CheckDatabaseOptions(IConnection connection)
		{
			this.DefaultVisible = true;
			this.DefaultEditable = true;
			// Major versions below 10 hide LogicalCheck, but the field still defaults to false, so
			// CheckForWith is unaffected unless code sets it.
			if (connection.Version.Major < 10)
			{
				SetVisible("LogicalCheck", false);
			}
		}

		[PropertyOrder(0), Browsable(true), GlobalizedCategory("General"), GlobalizedName("No index"), GlobalizedDescription("Intensive checks of nonclustered indexes for user tables should not be performed")]
		public bool NoIndex
		{
			get { return noIndex; }
			// The notification comes after the field is written, so anything reacting to it sees
			// the new value.
			set { noIndex = value; OnPropertiesUpdated(); }
		}

		[Browsable(true), PropertyOrder(10), GlobalizedCategory("General"), GlobalizedName("Repair type"), GlobalizedDescription("Type of repair founded errors")]
		public CheckDatabaseRepairTypes RepairType
		{
			get { return repairType; }
			set { repairType = value; OnPropertiesUpdated(); }
		}

		[PropertyOrder(20), GlobalizedCategory("General"), GlobalizedName("Logical check"), GlobalizedDescription("Performs logical consistency checks on an indexed view, XML indexes, and spatial indexes")]
		public bool LogicalCheck
		{
			get { return logicalCheck; }
			// Unlike NoIndex, RepairType and PhysicalOnly, this setter does not call
			// OnPropertiesUpdated, and neither do MessagingType and SetSingleUser.
			set { logicalCheck = value; }
		}

		[GlobalizedName("Physical only"), GlobalizedDescription("Checks only integrity of the physical structure of the page and record headers and the allocation consistency"), Browsable(true), PropertyOrder(30), GlobalizedCategory("General")]
		public bool PhysicalOnly
		{
			get { return physicalOnly; }
			set
			{
				physicalOnly = value;
				// Writes the backing fields directly, so clearing PhysicalOnly later does not
				// bring back the earlier LogicalCheck or repair values.
				if (physicalOnly)
				{
					logicalCheck = false;
					repairType = CheckDatabaseRepairTypes.NO_REPAIR;
				}
				OnPropertiesUpdated();
			}
		}

		[GlobalizedCategory("General"), Browsable(true), PropertyOrder(40), GlobalizedName("Show messages"), GlobalizedDescription("Displays all reported errors per object or suppresses all informational messages.")]
		public CheckDatabaseMessagingType MessagingType
		{
			get { return messagingType; }
			set { messagingType = value; }
		}

		[Browsable(true), GlobalizedCategory("General"), GlobalizedDescription("Set database in single user mode for executing script"), PropertyOrder(60), GlobalizedName("Set single user mode")]
		public bool SetSingleUser
		{
			get { return setSingleUser; }
			set { setSingleUser = value; }
		}

		public bool CheckForWith()
		{
			// Returns true when any option departs from its default and so needs a WITH clause.
			// NoIndex, RepairType and SetSingleUser are not part of this test; Default messages add
			// no option.
			if (physicalOnly || logicalCheck || messagingType == CheckDatabaseMessagingType.NO_INFOMSGS)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
