/*
 * Presents a table's general storage, option and script settings to a globalized property grid,
 * reading and writing each value straight through to a shared TableProperties instance. Most
 * setters ignore unchanged values, consult awfulTest or TableProperties.AwfulTest before
 * assigning, and call notifyAboutChanges so OnPropertiesUpdated reaches listeners. The three
 * filegroup drop-downs share one EditorData object, which prepare_fileGroupEData refills from the
 * database's filegroup list on every read. CalculateVisible and CalculateEditable use the server
 * version, Azure, the action type and the original table's partitioning to decide which properties
 * the grid shows and lets the user change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.Controls;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Doe.Common.Converters;

namespace Quest.Toad.SqlServer.Doe.Tables
{
	public sealed class TableGeneralProperties : BaseGlobalizedObject
	{
		/// <summary>
		/// Supplied by the caller and shared: every property below reads and writes it, so changes
		/// made here are seen by anything else holding the same TableProperties.
		/// </summary>
		TableProperties _tableProperties;

        public TableGeneralProperties( TableProperties tableProperties ) : base()
        {
			_tableProperties = tableProperties;
            // Runs in the constructor, so the filestream filegroup gets its default before the
            // grid first reads it; that assignment goes through the FilestreamFG setter's test and
            // notification.
            SetupFStreamFG();
		}

		private void activePageUIChanged( object sender, EventArgs e )
		{
			notifyAboutChanges();
		}

		[PropertyOrder( 10 ),
		TypeConverter( typeof( BoolConverter ) ),
		GlobalizedCategory( " Storage" ),
		Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ),
		Browsable( false ),
		GlobalizedName( "Partitioned" )]
		public bool TableIsPartitioned
		{
			get 
            {
                return _tableProperties.IsPartitioned;
            }
			set 
            {
				if( value != _tableProperties.IsPartitioned )
                {
                    // When awfulTest refuses, the value is not stored, but notifyAboutChanges
                    // still runs, so listeners refresh and see the unchanged value.
                    if( this.awfulTest() )
                    {
                        _tableProperties.IsPartitioned = value;
                    }

					notifyAboutChanges();
				}
            }
		}

		/// <summary>
		/// One instance serves all three Browsable filegroup properties; each getter refills its
		/// list and overwrites its values, so the returned object reflects whichever getter ran
		/// last.
		/// </summary>
		EditorData _fileGroupEData = null;

		[PropertyOrder( 20 ),
		Editor( typeof( DropDownEditorSimple ), typeof( UITypeEditor ) ),
		GlobalizedName( "Filegroup" ),
		GlobalizedCategory( " Storage" ),
		Browsable( false )]
		public EditorData FilegroupBrowsable
		{
			get
			{
                prepare_fileGroupEData( false );
				_fileGroupEData.ToStringValue = Filegroup;
				_fileGroupEData.ObjectValue = Filegroup;
				return _fileGroupEData;
			}
            set 
            {
                if( value != null )
                {
                    // Only the chosen item's ObjectValue is used, a null EditorData is ignored,
                    // and the assignment goes through Filegroup's own checks.
                    Filegroup = value.ObjectValue.ToString();
                }
            }
		}

		[Browsable( false )]
		public string Filegroup
		{
			get 
            {
                return _tableProperties.StorageFG;
            }
			set 
            {
                bool checkTest = true;

				if( value != _tableProperties.StorageFG )
                {
                    // The test is consulted only when the table lacks a clustered constraint or is
                    // a filestream object; otherwise any different filegroup is accepted without
                    // it.
                    if( !_tableProperties.HasClusteredConstraint || _tableProperties.IsFilestreamObject )
                    {
                        checkTest = this.awfulTest();
                    }

                    if( checkTest )
                    {
                        _tableProperties.StorageFG = value;
                        notifyAboutChanges();
                    }
                }
            }
        }


		[PropertyOrder( 30 ),
		GlobalizedCategory( " Storage" ),
		Browsable( false ),
		GlobalizedName( "Text filegroup" ),
		Editor( typeof( DropDownEditorSimple ), typeof( UITypeEditor ) )]
		public EditorData TextfilegroupBrowsable
		{
			get
			{
                prepare_fileGroupEData( false );
				_fileGroupEData.ToStringValue = Textfilegroup;
				_fileGroupEData.ObjectValue = Textfilegroup;
				return _fileGroupEData;
			}
            set 
            {
                if( value != null )
                {
                    Textfilegroup = value.ObjectValue.ToString();
                }
            }
		}

		[Browsable( false )]
		public string Textfilegroup
		{
			get 
            {
                return _tableProperties.StorageFGTxt;
            }
			set 
            {
				// Short-circuits, so awfulTest is called only for an actual change.
				if( value != _tableProperties.StorageFGTxt && this.awfulTest() )
				{
					_tableProperties.StorageFGTxt = value;
					notifyAboutChanges();
				}
			}
		}

		[PropertyOrder( 40 ),
		Editor( typeof( DropDownEditorSimple ), typeof( UITypeEditor ) ),
		GlobalizedCategory( " Storage" ),
		GlobalizedName( "Filestream filegroup" ),
		Browsable( false )]
		public EditorData FilestreamFGBrowsable
		{
			get
            {
                // Passing true lists only filestream filegroups, so this list differs from the two
                // regular filegroup lists.
                prepare_fileGroupEData( true );
				_fileGroupEData.ToStringValue = FilestreamFG;
				_fileGroupEData.ObjectValue = FilestreamFG;
				return _fileGroupEData;
			}
            set 
            {
                if( value != null )
                {
                    string valueStr = value.ObjectValue.ToString();
                    if( valueStr != FilestreamFG )
                    {
                        // This test runs before the FilestreamFG setter, which tests again and
                        // calls notifyAboutChanges itself, so an accepted change notifies twice.
                        if( this.awfulTest() )
                        {
		        		    FilestreamFG = valueStr;
				            notifyAboutChanges();
                        }
                    }
                }
            }
		}

		[Browsable( false )]
		public string FilestreamFG
		{
			get 
            {
                return _tableProperties.StorageFGFilestream;
            }
			set 
            {
                // There is no equality check, so every assignment that passes the test notifies,
                // even with the same value.
                if( _tableProperties.AwfulTest() )
                {
				    _tableProperties.StorageFGFilestream = value;
				    notifyAboutChanges();
                }
            }
		}

		[PropertyOrder( 50 ),
		GlobalizedName( "Partition scheme" ),
		GlobalizedCategory( " Storage" ),
		Browsable( false )]
		public string PartitionScheme 
		{
			get
			{
                // A non-partitioned table reports an empty scheme whatever StoragePS holds; the
                // partition column and filestream scheme below follow the same rule.
                if( TableIsPartitioned )
                {
    				return _tableProperties.StoragePS;
                }

                return string.Empty;
			}
			set
			{
                // Stores and notifies with no change check and no test.
                _tableProperties.StoragePS = value;
				notifyAboutChanges();
			}
		}

		[PropertyOrder( 60 ),
		GlobalizedName( "Partition column" ),
		GlobalizedCategory( " Storage" ),
		Browsable( false )]
		public string PartitionColumn 
		{
			get
			{
                if( TableIsPartitioned )
                {
    				return _tableProperties.PartitionColumn;
                }

                return string.Empty;
			}
			set
			{
				if( value != _tableProperties.PartitionColumn )
				{
                    if( this.awfulTest() )
                    {
					    _tableProperties.PartitionColumn = value;
                    }

					notifyAboutChanges();
				}
			}
		}


		[PropertyOrder( 70 ),
		GlobalizedName( "Filestream partition scheme" ),
        Browsable( false ),
		GlobalizedCategory( " Storage" )]
		public string FilestreamPS 
		{
			get
            {
                if( TableIsPartitioned )
                {
    				return _tableProperties.StoragePSFilestream;
                }

                return string.Empty;
			}
			set 
            {
	    		_tableProperties.StoragePSFilestream = value;
	    		notifyAboutChanges();
			}
		}

        [Browsable( false )]
        public string Description
        {
            get
            {
                return _tableProperties.Description;
            }
            set
            {
                if( value != _tableProperties.Description )
                {
                    _tableProperties.Description = value;
                    notifyAboutChanges();
                }
            }
        }
		
		[PropertyOrder( 80 ),
		Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ),
		TypeConverter( typeof( BoolConverter ) ),
		GlobalizedCategory( "Options" ),
		GlobalizedName( "ANSI NULLs" )]
		public bool AnsiNulls 
		{
			get 
            {
                return _tableProperties.AnsiNulls;
            }
			set 
            {
				if( value != _tableProperties.AnsiNulls )
				{

                    if( this.awfulTest() )
                    {
					    _tableProperties.AnsiNulls = value;
                    }

					notifyAboutChanges();
				}
			}
		}
    
		[PropertyOrder( 90 ),
		TypeConverter( typeof( BoolConverter ) ),
		Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ),
		GlobalizedCategory( "Options" ),
		GlobalizedName( "Quoted identifier" )]
		public bool QuotedIdentifier 
		{
			get 
            {
                return _tableProperties.QuotedIdentifier;
            }
			set 
            {
				if( value != _tableProperties.QuotedIdentifier )
				{
					_tableProperties.QuotedIdentifier = value;
					notifyAboutChanges();
				}
			}
		}

		[PropertyOrder( 100 ),
		TypeConverter( typeof( Quest.Toad.SqlServer.Doe.Common.Converters.EnumCustomConverter ) ),
		GlobalizedCategory( "Options" ),
		GlobalizedName( "Lock Escalation" )]
		public EnumTableLockEscalation LockEscalation 
		{
			get 
            {
                return _tableProperties.LockEscalation;
            }
			set 
            {
                // No notifyAboutChanges here, so a lock escalation change is stored without
                // raising OnPropertiesUpdated.
                if( value != _tableProperties.LockEscalation )
                {
    				_tableProperties.LockEscalation = value;
                }
			}
		}
		
		[PropertyOrder( 200 ),
        TypeConverter( typeof( Quest.Toad.SqlServer.Doe.Common.Converters.BoolConverter ) ),
		Editor( typeof( BoolEditor ), typeof( UITypeEditor ) ),
		GlobalizedCategory( "Script Options" ),
		GlobalizedName( "Keep data" ),
        Browsable( true  )]
		public bool KeepData 
		{
			get { return _tableProperties.KeepData; }
			// Written straight through, with no test and no notification.
			set { _tableProperties.KeepData = value; }
		}

		private void notifyAboutChanges()
		{
			// Passes null as the event arguments to OnPropertiesUpdated from BaseGlobalizedObject.
			OnPropertiesUpdated( this, null );
		}


        private void prepare_fileGroupEData( bool filestream )
        {
            if( _fileGroupEData == null )
            {
                _fileGroupEData = new EditorData();
            }
            // Reuses the list when present, and clearing it first stops names piling up across
            // repeated getter calls.
            if( _fileGroupEData.ValuesList == null )
            {
                _fileGroupEData.ValuesList = new ArrayList();
            }
            else
            {
                _fileGroupEData.ValuesList.Clear();
            }

            // Fetches filegroups for the table's connection and database on every call, so each
            // getter read goes back to this source.
            DatabaseFilegroupsTrl dbFilegroupsTrl = DatabaseFilegroupsTrl.GetDatabaseFilegroupsTrl( 
                _tableProperties.Connection, 
                _tableProperties.TableDatabase );
            foreach( FilegroupProperties fg in dbFilegroupsTrl.Filegroups )
            {
                // Exactly one side matches per filegroup: with PRIMARY and a filestream group FS1,
                // true yields [FS1] and false yields [PRIMARY].
                if( (filestream && fg.Filestream) ||
                    !filestream && !fg.Filestream )
                {
			        _fileGroupEData.ValuesList.Add( fg.Name );
                }
            }
        }

        public void SetupFStreamFG()
        {
            prepare_fileGroupEData( true );
            // Only a null or empty value is replaced, so a filestream filegroup already set on the
            // table is kept.
            if( string.IsNullOrEmpty( this.FilestreamFG ) )
            {
                this.FilestreamFG = _tableProperties.DefaultFilestreamFG;
            }
        }

        private bool awfulTest()
        {
            // A null _tableProperties counts as passing, so a missing properties object is treated
            // like an approved change.
            return _tableProperties == null || _tableProperties.AwfulTest();
        }

        protected override void CalculateEditable()
        {
            // Both regular filegroup choices lock while the table is partitioned, and the text
            // filegroup also needs AllowFGTxt.
            SetEditable( "FilegroupBrowsable", !TableIsPartitioned);
            SetEditable( "TextfilegroupBrowsable", _tableProperties.AllowFGTxt && !TableIsPartitioned);
            SetEditable( "Description", true );
            SetEditable( "AnsiNulls", true );
            SetEditable( "QuotedIdentifier", true );
            SetEditable( "LockEscalation", true );

            // Editable only when the action is not Create, the original table was partitioned, and
            // NotPartitionedForever is not set; a Create action always leaves it read-only.
            bool tableIsPartitionedEditable = 
                _tableProperties.ActionType != EnumActionType.Create &&
                _tableProperties.TablePropertiesOriginal.IsPartitioned &&
                !_tableProperties.NotPartitionedForever;

            SetEditable( "TableIsPartitioned", tableIsPartitionedEditable );
            // Scheme, column and filestream scheme are display-only here.
            SetEditable( "PartitionScheme", false );
            SetEditable( "PartitionColumn", false );
            SetEditable( "FilestreamPS", false );
            // The filestream filegroup choice needs a filestream table that is not partitioned.
            SetEditable( "FilestreamFGBrowsable", !TableIsPartitioned && _tableProperties.IsFilestreamObject );
            SetEditable( "KeepData", true );
        }

        protected override void CalculateVisible()
        {
            // All flags start false, so without a connection every version-dependent entry is
            // hidden.
            bool is2005OrLater = false;
            bool is2008OrLater = false;
            bool isAzure = false;
            if( _tableProperties != null && _tableProperties.Connection != null )
            {
                SSSqlPlatforms platfrom = _tableProperties.SSPlatforms;
                isAzure = platfrom.IsAzure;
                // Azure counts as both 2005-or-later and 2008-or-later; an Azure connection
                // therefore shows TableIsPartitioned but hides LockEscalation through the !isAzure
                // check.
                is2005OrLater = (platfrom.Is2005OrLater || isAzure);
                is2008OrLater = (platfrom.Is2008OrLater || isAzure);
            }
            // Partition details appear only on 2005 or later, for a Create or CreateLike action,
            // when the original table is partitioned.
            bool partitionScriptPropertiesVisible = is2005OrLater && 
                _tableProperties.TablePropertiesOriginal != null &&
                (_tableProperties.ActionType == EnumActionType.Create ||
                 _tableProperties.ActionType == EnumActionType.CreateLike) &&
                 _tableProperties.TablePropertiesOriginal.IsPartitioned;

            SetVisible("FilegroupBrowsable", true );
            SetVisible("TextfilegroupBrowsable", true );
            SetVisible("Description", true );
            SetVisible("AnsiNulls", true );
            SetVisible("QuotedIdentifier", true );
            SetVisible("LockEscalation", is2008OrLater && !isAzure );
            SetVisible("TableIsPartitioned", is2005OrLater );
            SetVisible("PartitionScheme", partitionScriptPropertiesVisible );
            SetVisible("PartitionColumn", partitionScriptPropertiesVisible );
            SetVisible("FilestreamPS", is2008OrLater && _tableProperties.IsFilestreamObject && partitionScriptPropertiesVisible );
            SetVisible("FilestreamFGBrowsable", is2008OrLater && _tableProperties.IsFilestreamObject );
            // KeepData is shown only for Alter actions.
            SetVisible("KeepData", _tableProperties.ActionType == EnumActionType.Alter);
        }
	}
}
