/*
 * Shows one disk volume: a stacked bar of used against free space with a low-space warning, an I/O
 * summary panel, and a two-level tree of databases and their files on that volume, with aggregated
 * I/O stall figures. The constructor builds the tree columns and subscribes to the change list of
 * the DiskListControl. Init must then run with the database infos and the disk, before any change
 * arrives, to fill the chart, summary and tree. When a pending file change moves a file onto or
 * off this volume, the tree marks nodes as added or removed with composite icons, and the context
 * menu can cancel such changes through the same change list. Column layout is restored from a
 * layout file at construction and saved at disposal. Column edits go out through TreeColumnChanged
 * and come in through ColumnChanged.
 */
namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;

  using DevExpress.Skins;
  using DevExpress.XtraBars;
  using DevExpress.XtraCharts;
  using DevExpress.XtraTreeList;
  using DevExpress.XtraTreeList.Columns;
  using DevExpress.XtraTreeList.Nodes;

  using Quest.Toad.Controls;
  using Quest.Toad.Gui.Confirmations;
  using Quest.Toad.SqlServer.Doe.Utils;
  using Quest.Toad.SqlServer.Norlera.StorageManagement.Data;
  using Quest.Toad.SqlServer.Trl.Databases;
  using Quest.Toad.TreeList;
  using Quest.Toad.Trl;
  using Quest.Toad.Util;
  using Quest.Toad.Properties;

  public class DiskControl : BaseUserControl
  {
    /// <summary>
    /// Key passed to Global.LayoutFile. InitTree reads the file and Dispose rewrites it, so every
    /// DiskControl shares one saved column layout.
    /// </summary>
    private readonly string _layoutColumnsFileName = "StorageManagementDiskColumns";

    /// <summary>
    /// Gradient pair for the free-space bar, used when InitChart finds free space below 15% of the
    /// total.
    /// </summary>
    private readonly Color _warningColorMain = Color.FromArgb(240, 33, 41);
    private readonly Color _warningColorSecond = Color.FromArgb(211, 22, 41);

    /// <summary>
    /// Normal gradient pair for the free-space bar. _colorMain also paints the background of
    /// unfocused file rows.
    /// </summary>
    private readonly Color _colorMain = Color.FromArgb(228, 228, 227);
    private readonly Color _colorSecond = Color.FromArgb(207, 206, 207);

    /// <summary>
    /// Localized title format: {0} receives the formatted free space and {1} the formatted total,
    /// or "?" when the total is 0.
    /// </summary>
    private readonly string _freeSpace = Global.GetString(typeof(DiskControl), "{0} free of {1}");

    /// <summary>
    /// Each name becomes both Name and FieldName of a tree column. InitTree assigns these by
    /// position 0 to 12, and CreateFileNode supplies its 13 values in the same order, so reordering
    /// here means reordering both.
    /// </summary>
    private readonly string _columnDatabaseName = "DatabaseName";
    private readonly string _columnFileType = "FileType";
    private readonly string _columnPath = "Path";
    private readonly string _columnSize = "Size";

    private readonly string _columnIoStallReadMs = "IoStallReadMs";
    private readonly string _columnNumOfReads = "NumOfReads";
    private readonly string _columnAvgReadStallMs = "AvgReadStallMs";

    private readonly string _columnIoStallWriteMs = "IoStallWriteMs";
    private readonly string _columnNumOfWrites = "NumOfWrites";
    private readonly string _columnAvgWriteStallMs = "AvgWriteStallMs";

    private readonly string _columnIoStalls = "IoStalls";
    private readonly string _columnTotalIo = "TotalIo";
    private readonly string _columnAvgIoStallMs = "AvgIoStallMs";

    /// <summary>
    /// Set StorageManagementContainer before calling Init, because CreateDatabaseNode reads it for
    /// database icons.
    /// </summary>
    public DiskControl(Toad.Db.IConnection connection, DiskListControl diskListControl, FileChangesSession session)
    {
      _session = session;
      _diskListControl = diskListControl;
      _connection = connection;

      // Must run before InitTree, which adds columns to the tlDatabases instance created here.
      InitializeComponent();
      InitTree();

      // Re-reads the skin colour whenever the look and feel changes, so the chart background
      // follows the active skin.
      LookAndFeel.ActiveLookAndFeel.StyleChanged += (sender, e) => SetChartBackColor();
      // Keeps the disk icon and name centred when the title panel is resized.
      titlePanel.Resize += (sender, e) => ResizeTitlePanel();

      barManager.Images = Global.ImageList;

      popupMenu.BeforePopup      += PopupMenuBeforePopup;
      // Overrides the designer's AllowDrop = true.
      tlDatabases.AllowDrop      =  false;
      // FileChangesChanged compares volumes with _diskInfo, so Init has to run before this list
      // raises any change.
      diskListControl.FileChanges.Changed += FileChangesChanged;

      // Exactly one condition is kept at index 0. TlDatabasesOnFilterNode tests against it, and
      // FilterTextChanged only updates its Value1.
      tlDatabases.FilterConditions.Clear();
      tlDatabases.FilterConditions.Add(new FilterCondition(FilterConditionEnum.Contains, tlDatabases.Columns[_columnDatabaseName], string.Empty));
      tlDatabases.FilterNode += TlDatabasesOnFilterNode;
    }

    /// <summary>
    /// Judges a file row by its parent database, so a database and all its files show or hide
    /// together. Only the database node's Visible is set. e.Handled stops the tree's own filtering
    /// for nodes tagged with a DatabaseInfo; other nodes fall back to the default filter.
    /// </summary>
    private void TlDatabasesOnFilterNode(object sender, FilterNodeEventArgs e)
    {
      var node = e.Node;

      if (e.Node.Level != 0)
      {
        node = e.Node.ParentNode;
      }
      
      var info = node.Tag as DatabaseInfo;

      if (info != null)
      {
        node.Visible = tlDatabases.FilterConditions[0].CheckValue(info.Database);

        e.Handled = true;
      }
    }

    /// <summary>
    /// Add: a file leaving this volume (original here, changed elsewhere) gets its row marked
    /// removed, and a file arriving gets a new row marked added. A move within this volume, or
    /// between two other volumes, changes nothing. Remove undoes these: the original row loses its
    /// removed mark and the added row is dropped.
    /// </summary>
    private void FileChangesChanged(object sender, FileChangesEventArgs e)
    {
      if (e.Action == EnumChangeAction.Add)
      {
        if (e.FileChange.OriginalRecord.Volume == _diskInfo.Volume && e.FileChange.ChangedRecord.Volume != _diskInfo.Volume)
        {
          MarkRecordAsRemoved(e.FileChange.OriginalRecord);
        }

        if (e.FileChange.OriginalRecord.Volume != _diskInfo.Volume && e.FileChange.ChangedRecord.Volume == _diskInfo.Volume)
        {
          CreateNewNodeAsAdded(e.FileChange.ChangedRecord);
        }
      }

      if (e.Action == EnumChangeAction.Remove)
      {
        if (e.FileChange.OriginalRecord.Volume == _diskInfo.Volume)
        {
          CancelDeleteNode(e.FileChange.OriginalRecord);
        }

        if (e.FileChange.ChangedRecord.Volume == _diskInfo.Volume)
        {
          RemoveNewNode(e.FileChange.ChangedRecord);
        }
      }
    }

    /// <summary>
    /// Reverses MarkRecordAsRemoved. Clears Removed on the record passed in, puts back the plain
    /// file-type icon and, if the database was flagged removed, clears the flag and restores the
    /// database icon from StorageManagementContainer.
    /// </summary>
    private void CancelDeleteNode(DiskListRecord originalRecord)
    {
      var databaseNode = FindDatabaseNode(originalRecord.DatabaseName);
      if (databaseNode != null)
      {
        var fileNode = FindFileNode(databaseNode, originalRecord);
        if (fileNode != null)
        {
          originalRecord.Removed = false;
          fileNode.ImageIndex =
            fileNode.SelectImageIndex = fileNode.StateImageIndex = originalRecord.FileTypeImageIndex;

          var databaseInfo = databaseNode.Tag as DatabaseInfo;

          if (databaseInfo != null && databaseInfo.IsRemoved)
          {
            databaseInfo.IsRemoved = false;

            databaseNode.ImageIndex =
              databaseNode.SelectImageIndex =
              databaseNode.StateImageIndex = this.DiskListControl.StorageManagementContainer.GetDatabaseImageIndex(databaseInfo.Database);
          }
        }
      }
    }

    /// <summary>
    /// Drops the file row that CreateNewNodeAsAdded built. When that leaves the database node
    /// empty, for example a database that appeared only through this move, the database node goes
    /// as well.
    /// </summary>
    private void RemoveNewNode(DiskListRecord changedRecord)
    {
      var databaseNode = FindDatabaseNode(changedRecord.DatabaseName);
      if (databaseNode != null)
      {
        var fileNode = FindFileNode(databaseNode, changedRecord);

        databaseNode.Nodes.Remove(fileNode);

        if (databaseNode.Nodes.Count == 0)
        {
          tlDatabases.Nodes.Remove(databaseNode);
        }
      }
    }

    /// <summary>
    /// Flags the record as added before any node is built, so PopupMenuBeforePopup offers "Cancel
    /// changes" for it.
    /// </summary>
    private void CreateNewNodeAsAdded(DiskListRecord changedRecord)
    {
      changedRecord.Added = true;
      
      var databaseNode = FindDatabaseNode(changedRecord.DatabaseName);
      
      // If the database has no node yet, a new DatabaseInfo flagged IsAdded is built holding just
      // this record. CreateDatabaseNode then creates exactly one child, which is why Nodes[0] is
      // this file.
      if (databaseNode == null)
      {
        var databaseInfo = new DatabaseInfo { Database = changedRecord.DatabaseName };
        databaseInfo.IsAdded = true;
        databaseInfo.Files = new List<DiskListRecord> { changedRecord };

        databaseNode = CreateDatabaseNode(databaseInfo, databaseInfo.Files);

        databaseNode.ImageIndex = databaseNode.SelectImageIndex = databaseNode.StateImageIndex = MakeImageIndexForAddedObject(databaseNode.ImageIndex);

        databaseNode.Nodes[0].ImageIndex = 
          databaseNode.Nodes[0].StateImageIndex = 
            databaseNode.Nodes[0].SelectImageIndex = MakeImageIndexForAddedObject(changedRecord.FileTypeImageIndex);
      }
      else
      {
        // The database already has a node, so only a file row is appended and given the added
        // overlay.
        var node = CreateFileNode(databaseNode, changedRecord);

        node.ImageIndex = node.SelectImageIndex = node.StateImageIndex = MakeImageIndexForAddedObject(changedRecord.FileTypeImageIndex);
      }
    }

    /// <summary>
    /// Searches top-level nodes only, with a case-sensitive ordinal comparison. Returns null when
    /// no database node matches.
    /// </summary>
    private TreeListNode FindDatabaseNode(string databaseName)
    {
      foreach (TreeListNode node in tlDatabases.Nodes)
      {
        var dbInfo = node.Tag as DatabaseInfo;
        if (dbInfo != null)
        {
          if (dbInfo.Database.Equals(databaseName, StringComparison.Ordinal))
            return node;
        }
      }

      return null;
    }

    /// <summary>
    /// Matches children by DiskListRecord.Equals against each node's Tag. Returns null when none
    /// matches.
    /// </summary>
    private TreeListNode FindFileNode(TreeListNode databaseNode, DiskListRecord diskListRecord)
    {
      foreach (TreeListNode node in databaseNode.Nodes)
      {
        var dbInfo = node.Tag as DiskListRecord;
        if (dbInfo != null)
        {
          if (dbInfo.Equals(diskListRecord))
            return node;
        }
      }

      return null;
    }
    
    /// <summary>
    /// Example: a database with a data file and a log file on this volume. Moving the data file
    /// away marks only that row. Moving the log file too leaves no unremoved child, so the database
    /// node is flagged removed as well.
    /// </summary>
    private void MarkRecordAsRemoved(DiskListRecord originalRecord)
    {
      var databaseNode = FindDatabaseNode(originalRecord.DatabaseName);
      
      if (databaseNode != null)
      {
        var fileNode = FindFileNode(databaseNode, originalRecord);
        if (fileNode != null)
        {
          var diskListRecord = fileNode.Tag as DiskListRecord;
          if (diskListRecord != null)
          {
            // The flag goes on the record held in the node's Tag, which is the one FindFileNode
            // matched with Equals.
            diskListRecord.Removed = true;
			
            var index = MakeImageIndexForRemovedObject(diskListRecord.FileTypeImageIndex);
            fileNode.SelectImageIndex = fileNode.ImageIndex = fileNode.StateImageIndex = index;

            var containsFile = false;

            foreach (TreeListNode node in databaseNode.Nodes)
            {
              // Every child Tag must be a DiskListRecord, as CreateFileNode sets it. The loop
              // stops at the first file still present.
              if (!((DiskListRecord)node.Tag).Removed)
              {
                containsFile = true;
                break;
              }
            }

            if (!containsFile)
            {
              var databaseInfo = databaseNode.Tag as DatabaseInfo;
              if (databaseInfo != null)
              {
                databaseInfo.IsRemoved = true;

                var dbIndex = this.DiskListControl.StorageManagementContainer.GetDatabaseImageIndex(databaseInfo.Database);

                index = MakeImageIndexForRemovedObject(dbIndex);

                databaseNode.ImageIndex = databaseNode.SelectImageIndex = databaseNode.StateImageIndex = index;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds a composite of a fixed overlay image and the given image, returning its index in the
    /// shared image list. The added and removed variants differ only in the overlay index.
    /// </summary>
    private int MakeImageIndexForAddedObject(int originalImageIndex)
    {
      return CompositeImageManager.CompositeImageIndex(EnumBWConversionMode.ToColor, new[] { 62, originalImageIndex });
    }

    private int MakeImageIndexForRemovedObject(int originalImageIndex)
    {
      return CompositeImageManager.CompositeImageIndex(EnumBWConversionMode.ToColor, new[] { 138, originalImageIndex });
    }

    private void SetChartBackColor()
    {
      // Takes the skin's "Control" colour so the chart background matches the surrounding
      // controls. Called from InitChart and on every style change.
      var skin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
      diskChart.BackColor = skin.Colors["Control"];
    }

    /// <summary>
    /// Read directly by CreateDatabaseNode through _mainControl, so it must be set before Init.
    /// </summary>
    public MainStorageManagementControl StorageManagementContainer
    {
      get { return _mainControl; }
      set { _mainControl = value; }
    }

    /// <summary>
    /// Only files on this volume become tree rows, but each DatabaseInfo keeps its full Files list.
    /// The tooltip and CancelDatabaseChanges use that full list.
    /// </summary>
    public void Init(List<DatabaseInfo> infos, DiskInfo diskInfo)
    {
      _diskInfo = diskInfo;
      
      // A new preview control is created on every call and exposed through DiskPreviewControl.
      _diskPreviewControl = new DiskPreviewControl(diskInfo, this);

      InitChart(diskInfo);
      InitSummaryPanel(infos);

      foreach (var info in infos)
      {
        var filesInVolume = new List<DiskListRecord>();
        foreach (var dbInfo in info.Files)
        {
          if (dbInfo.Volume == diskInfo.Volume)
          {
            filesInVolume.Add(dbInfo);
          }
        }
        CreateDatabaseNode(info, filesInVolume);
      }
    }

    /// <summary>
    /// Totals every file of every info, with no volume filter. Counts are formatted with
    /// invariant-culture group separators (1234567 reads gives "1,234,567"). Stall labels go
    /// through string.Format, so they use the current culture.
    /// </summary>
    private void InitSummaryPanel(List<DatabaseInfo> infos)
    {
      long totalReads = 0, totalStallReads = 0, totalWrites = 0, totalStallWrites = 0;

      infos.ForEach(info => info.Files.ForEach(record =>
      {
        totalReads += record.NumOfReads;
        totalStallReads += record.IoStallReadMs;

        totalWrites += record.NumOfWrites;
        totalStallWrites += record.IoStallWriteMs;
      }));

      lblTotalReads.Text = totalReads.ToString("N0", CultureInfo.InvariantCulture);
      lblTotalStallReads.Text = string.Format("{0:N0} ms", totalStallReads);

      lblTotalWrites.Text = totalWrites.ToString("N0", CultureInfo.InvariantCulture);
      lblTotalStallWrites.Text = string.Format("{0:N0} ms", totalStallWrites);
      
      lblTotal.Text = (totalReads + totalWrites).ToString("N0", CultureInfo.InvariantCulture);
      lblTotalStall.Text = string.Format("{0:N0} ms", totalStallReads + totalStallWrites);
    }

    /// <summary>
    /// Creates the 13 columns, names and captions them, then restores the saved layout or applies
    /// default visibility. Event handlers are attached only after the restore, so restoring does
    /// not raise TreeColumnChanged.
    /// </summary>
    private void InitTree()
    {
      tlDatabases.SelectImageList = GlobalImageListManager.ImageList; 
      tlDatabases.OptionsView.ShowIndicator = false;
      tlDatabases.OptionsSelection.EnableAppearanceFocusedCell = false;

      // 13 matches the 13 column names and the 13 values CreateFileNode appends. VisibleIndex
      // starts at 1.
      for (var i = 0; i < 13; i++)
      {
        var column = tlDatabases.Columns.Add();
        column.VisibleIndex = i + 1;
        column.OptionsColumn.AllowEdit = false;
        column.OptionsColumn.AllowMove = true;
        column.OptionsColumn.AllowMoveToCustomizationForm = true;
        column.OptionsColumn.ReadOnly = true;
      }

      tlDatabases.Columns[0].Name = tlDatabases.Columns[0].FieldName = _columnDatabaseName;
      tlDatabases.Columns[1].Name = tlDatabases.Columns[1].FieldName = _columnFileType;
      tlDatabases.Columns[2].Name = tlDatabases.Columns[2].FieldName = _columnPath;
      tlDatabases.Columns[3].Name = tlDatabases.Columns[3].FieldName = _columnSize;

      tlDatabases.Columns[4].Name = tlDatabases.Columns[4].FieldName = _columnIoStallReadMs;
      tlDatabases.Columns[5].Name = tlDatabases.Columns[5].FieldName = _columnNumOfReads;
      tlDatabases.Columns[6].Name = tlDatabases.Columns[6].FieldName = _columnAvgReadStallMs;

      tlDatabases.Columns[7].Name = tlDatabases.Columns[7].FieldName = _columnIoStallWriteMs;
      tlDatabases.Columns[8].Name = tlDatabases.Columns[8].FieldName = _columnNumOfWrites;
      tlDatabases.Columns[9].Name = tlDatabases.Columns[9].FieldName = _columnAvgWriteStallMs;

      tlDatabases.Columns[10].Name = tlDatabases.Columns[10].FieldName = _columnIoStalls;
      tlDatabases.Columns[11].Name = tlDatabases.Columns[11].FieldName = _columnTotalIo;
      tlDatabases.Columns[12].Name = tlDatabases.Columns[12].FieldName = _columnAvgIoStallMs;
      
      // Captions are looked up by name, so they do not depend on the positional order above.
      tlDatabases.Columns[_columnDatabaseName].Caption = Global.GetString(typeof(DiskControl), "Name");
      tlDatabases.Columns[_columnFileType].Caption = Global.GetString(typeof(DiskControl), "File type");
      tlDatabases.Columns[_columnPath].Caption = Global.GetString(typeof(DiskControl), "Path");
      tlDatabases.Columns[_columnSize].Caption = Global.GetString(typeof(DiskControl), "Size");

      tlDatabases.Columns[_columnIoStallReadMs].Caption = Global.GetString(typeof(DiskControl), "Stall Read (ms)");
      tlDatabases.Columns[_columnNumOfReads].Caption = Global.GetString(typeof(DiskControl), "Reads");
      tlDatabases.Columns[_columnAvgReadStallMs].Caption = Global.GetString(typeof(DiskControl), "Avg Read Stall (ms)");

      tlDatabases.Columns[_columnIoStallWriteMs].Caption = Global.GetString(typeof(DiskControl), "Stall Write (ms)");
      tlDatabases.Columns[_columnNumOfWrites].Caption = Global.GetString(typeof(DiskControl), "Writes");
      tlDatabases.Columns[_columnAvgWriteStallMs].Caption = Global.GetString(typeof(DiskControl), "Avg Write Stall (ms)");

      tlDatabases.Columns[_columnIoStalls].Caption = Global.GetString(typeof(DiskControl), "Total Stall (ms)");
      tlDatabases.Columns[_columnTotalIo].Caption = Global.GetString(typeof(DiskControl), "Total I/O");
      tlDatabases.Columns[_columnAvgIoStallMs].Caption = Global.GetString(typeof(DiskControl), "Avg I/O Stall (ms)");

      var layoutFile = Global.LayoutFile(_layoutColumnsFileName);
      // A missing layout file or one that fails to load both fall back to
      // SetDefaultVIsibilityColumns.
      if (File.Exists(layoutFile))
      {
        try
        {
          using (var fs = File.OpenRead(layoutFile))
          {
            tlDatabases.RestoreLayoutFromStream(fs);   
          }
        }
        catch (Exception)
        {
          SetDefaultVIsibilityColumns();
        }
      }
      else
      {
        SetDefaultVIsibilityColumns();
      }

      tlDatabases.ColumnChanged += DatabasesColumnChanged;

      tlDatabases.CustomDrawNodeCell += DatabasesCustomDrawNodeCell;
      tlDatabases.ToolTipController.GetActiveObjectInfo += ToolTipControllerGetActiveObjectInfo;
    }

    /// <summary>
    /// Tooltips appear only over cells of the Name column. A database row lists file counts per
    /// type, and a file row shows its full path.
    /// </summary>
    private void ToolTipControllerGetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      var hit = tlDatabases.CalcHitInfo(e.ControlMousePosition);
      if (hit.HitInfoType == HitInfoType.Cell && hit.Column.Name == _columnDatabaseName)
      {
        if (hit.Node.ParentNode == null)
        {
          var info = hit.Node.Tag as DatabaseInfo;
          if (info != null)
          {
            var dataFiles = 0;
            var logFiles = 0;
            var filestreamFiles = 0;
            var fullTextFiles = 0;

            // Counts cover all of info.Files, including files on other volumes. FileType 0, 1 and
            // 2 are counted as data, log and filestream, and any other value as full-text.
            foreach (var file in info.Files)
            {
              if (file.FileType == 0)
              {
                dataFiles++;
              }
              else if (file.FileType == 1)
              {
                logFiles++;
              }
              else if (file.FileType == 2)
              {
                filestreamFiles++;
              }
              else
              {
                fullTextFiles++;
              }
            }

            var message = new StringBuilder();
            // Types with a zero count are left out, so a database with only data files shows a
            // single line.
            if (dataFiles > 0)
            {
              message.AppendLine(Global.GetString(typeof(DiskControl), "Data files: ") + dataFiles);
            }
            if (logFiles > 0)
            {
              message.AppendLine(Global.GetString(typeof(DiskControl), "Log files: ") + logFiles);
            }
            if (filestreamFiles > 0)
            {
              message.AppendLine(Global.GetString(typeof(DiskControl), "Filestreams: ") + filestreamFiles);
            }
            if (fullTextFiles > 0)
            {
              message.AppendLine(Global.GetString(typeof(DiskControl), "Full-text: ") + fullTextFiles);
            }

            e.Info = new DevExpress.Utils.ToolTipControlInfo(hit.Node, message.ToString());
          }
        }
        else
        {
          var info = hit.Node.Tag as DiskListRecord;
          if (info != null)
          {
            e.Info = new DevExpress.Utils.ToolTipControlInfo(hit.Node, info.FilePath);
          }
        }
      }
    }

    /// <summary>
    /// On database rows, Size holds the long total from CreateDatabaseNode and is shown with size
    /// units. File rows show file.Size as appended.
    /// </summary>
    private void DatabasesCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
    {
      if (e.Column.Name == _columnSize && e.Node.ParentNode == null)
      {
        // The cast needs a boxed long, which is what CreateDatabaseNode stores for the Size
        // column.
        e.CellText = DoeUtils.IntToStringWithKB_MB_GB((long)e.CellValue);
      }

      // Unfocused file rows get a fixed background that sets them apart from database rows.
      // Focused rows keep the normal focus look.
      if (e.Node.ParentNode != null && !e.Node.Focused)
      {
        e.Appearance.BackColor = _colorMain;
        e.Appearance.Options.UseBackColor = true;
      }
    }

    /// <summary>
    /// Re-raises every column change of the tree as TreeColumnChanged, with this control as sender.
    /// ColumnChanged uses that sender to ignore its own echo.
    /// </summary>
    private void DatabasesColumnChanged(object sender, ColumnChangedEventArgs e)
    {
      if (TreeColumnChanged != null)
      {
        TreeColumnChanged(this, e);
      }
    }

    /// <summary>
    /// Hides seven of the 13 columns. Name, Size, read and write stall, and the read and write
    /// counts stay visible.
    /// </summary>
    private void SetDefaultVIsibilityColumns()
    {
      tlDatabases.Columns[_columnFileType].Visible = false;
      tlDatabases.Columns[_columnPath].Visible = false;

      tlDatabases.Columns[_columnAvgReadStallMs].Visible = false;
      tlDatabases.Columns[_columnAvgWriteStallMs].Visible = false;

      tlDatabases.Columns[_columnIoStalls].Visible = false;
      tlDatabases.Columns[_columnTotalIo].Visible = false;
      tlDatabases.Columns[_columnAvgIoStallMs].Visible = false;
    }

    /// <summary>
    /// Series 0 holds used space and series 1 free space, one "Space" point each. Because the view
    /// is full-stacked, the bar shows their proportion rather than absolute sizes.
    /// </summary>
    private void InitChart(DiskInfo diskInfo)
    {
      diskChart.BeginInit();

      SetChartBackColor();

      lblDiskName.Text = string.Format("{0} ({1}:)", diskInfo.Label, diskInfo.Volume);
      // Points are cleared first so that only the real values remain alongside the placeholder
      // points from the designer.
      diskChart.Series[0].Points.Clear();
      diskChart.Series[1].Points.Clear();
      diskChart.Series[0].Points.Add(new SeriesPoint("Space", new[] { (double)diskInfo.UsedSpace }));
      diskChart.Series[1].Points.Add(new SeriesPoint("Space", new[] { (double)diskInfo.FreeSpace }));

      ((ChartTitle)diskChart.Titles[0]).Text = string.Format
        (
          _freeSpace,
          DoeUtils.IntToStringWithKB_MB_GB(diskInfo.FreeSpace),
          diskInfo.TotalSpace == 0 ? "?" : DoeUtils.IntToStringWithKB_MB_GB(diskInfo.TotalSpace)
        );
      
      // The integer division happens first. Example: total 500 and free 70 give 500 / 100 * 15 =
      // 75 > 70, so the warning is on. Any total below 100 gives 0, so the warning is never on.
      var warn = (diskInfo.TotalSpace / 100) * 15 > diskInfo.FreeSpace;
      diskChart.Series[1].View.Color = warn ? _warningColorMain : _colorMain;
      var view = (FullStackedBarSeriesView)diskChart.Series[1].View;
      ((RectangleGradientFillOptions)view.FillStyle.Options).Color2 = warn ? _warningColorSecond : _colorSecond;

      // The disk icon switches to its warning variant together with the bar colours.
      this.peDiskImage.EditValue = warn ? Resources.hdd32warn : Resources.hdd32;
      diskChart.EndInit();
      
      // Run after the label text is set, since the centring uses the label's new width.
      ResizeTitlePanel();
    }

    /// <summary>
    /// Centres the icon and the name as one group with a 4 px gap. Example: panel 490, icon 32,
    /// label 54 give length 90 and start 245 - 45 = 200, which puts the label at 236.
    /// </summary>
    private void ResizeTitlePanel()
    {
      var length = this.peDiskImage.Width + this.lblDiskName.Width + 4;
      var start = titlePanel.Width / 2 - length / 2;

      this.peDiskImage.Location = new Point(start, this.peDiskImage.Location.Y);
      this.lblDiskName.Location = new Point(start + this.peDiskImage.Width + 4, this.lblDiskName.Location.Y);
    }

    /// <summary>
    /// Builds a database row and one child per file on this volume. The totals are summed from
    /// those files only and written into the database row.
    /// </summary>
    private TreeListNode CreateDatabaseNode(DatabaseInfo info, List<DiskListRecord> filesInVolume)
    {
      // Only the name is set when the node is appended. The other cells are filled by SetValue
      // once the files have been summed.
      var dbNode = tlDatabases.AppendNode(new object[] { info.Database }, null);
      dbNode.ImageIndex = dbNode.SelectImageIndex = dbNode.StateImageIndex = _mainControl.GetDatabaseImageIndex(info.Database);
      dbNode.Tag = info;

      long size = 0, numOfReads = 0, numOfWrites = 0, ioStallReadMs = 0, ioStallWriteMs = 0;
      foreach (var file in filesInVolume)
      {
        size += file.SizeInt;
        numOfReads += file.NumOfReads;
        numOfWrites += file.NumOfWrites;
        ioStallReadMs += file.IoStallReadMs;
        ioStallWriteMs += file.IoStallWriteMs;

        CreateFileNode(dbNode, file);
      }

      dbNode.SetValue(_columnSize, size);
      dbNode.SetValue(_columnNumOfReads, numOfReads);
      dbNode.SetValue(_columnNumOfWrites, numOfWrites);
      dbNode.SetValue(_columnIoStallReadMs, ioStallReadMs);
      dbNode.SetValue(_columnIoStallWriteMs, ioStallWriteMs);
      dbNode.SetValue(_columnIoStalls, ioStallReadMs + ioStallWriteMs);
      dbNode.SetValue(_columnTotalIo, numOfReads + numOfWrites);
      // Adding 1 to each divisor avoids division by zero and slightly lowers every average.
      // Example: 100 ms over 4 reads gives 100 / 5 = 20, not 25. With zero reads the result is 0.
      dbNode.SetValue(_columnAvgReadStallMs, (double)ioStallReadMs / (1 + numOfReads));
      dbNode.SetValue(_columnAvgWriteStallMs, (double)ioStallWriteMs / (1 + numOfWrites));
      dbNode.SetValue(_columnAvgIoStallMs, (double)(ioStallReadMs + ioStallWriteMs) / (1 + numOfReads + numOfWrites));

      return dbNode;
    }

    /// <summary>
    /// The value order must match the column order assigned in InitTree. The Tag set below is what
    /// the find, mark, tooltip and menu code read back.
    /// </summary>
    private TreeListNode CreateFileNode(TreeListNode dbNode, DiskListRecord file)
    {
      var fileNode =
        tlDatabases.AppendNode(
          new object[]
          {
            file.DatabaseName, file.FileTypeStringBrowsable, file.FilePath, file.Size, file.IoStallReadMs, file.NumOfReads,
            file.AvgReadStallMs, file.IoStallWriteMs, file.NumOfWrites, file.AvgWriteStallMs, file.IoStalls, file.TotalIo,
            file.AvgIoStallMs
          }, dbNode);

      fileNode.ImageIndex = fileNode.SelectImageIndex = fileNode.StateImageIndex = file.FileTypeImageIndex;
      fileNode.Tag = file;

      return fileNode;
    }

    /// <summary>
    /// A file row reports its parent's database and a database row reports its own. Both casts
    /// assume root tags are DatabaseInfo. Returns an empty string when nothing is focused.
    /// </summary>
    internal string GetSelectedDatabase()
    {
      if (tlDatabases.FocusedNode != null)
      {
        if (tlDatabases.FocusedNode.ParentNode != null)
        {
          return ((DatabaseInfo)tlDatabases.FocusedNode.ParentNode.Tag).Database;
        }
        else
        {
          return ((DatabaseInfo)tlDatabases.FocusedNode.Tag).Database;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the logical name only when a file row is focused. A database row or no focus gives
    /// an empty string.
    /// </summary>
    internal string GetSelectedFileName()
    {
      if (tlDatabases.FocusedNode != null)
      {
        var info = tlDatabases.FocusedNode.Tag as DiskListRecord;
        if (info != null)
        {
          return info.LogicalFileName;
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns -1 when no file row is focused, which is not one of the 0 to 2 types the tooltip
    /// names.
    /// </summary>
    internal int GetSelectedFileType()
    {
      if (tlDatabases.FocusedNode != null)
      {
        var info = tlDatabases.FocusedNode.Tag as DiskListRecord;
        if (info != null)
        {
          return info.FileType;
        }
      }

      return -1;
    }
    
    /// <summary>
    /// Applies another control's column change to the column with the same FieldName. Events whose
    /// sender is this control are ignored.
    /// </summary>
    internal void ColumnChanged(object sender, ColumnChangedEventArgs e)
    {
      if (ReferenceEquals(this, sender))
        return;

      if (e.Column == null)
        return;

      // The handler is detached while changes are applied so they are not re-raised as
      // TreeColumnChanged and bounced back between controls.
      tlDatabases.ColumnChanged -= DatabasesColumnChanged;

      tlDatabases.Columns[e.Column.FieldName].Visible = e.Column.Visible;
      tlDatabases.Columns[e.Column.FieldName].VisibleIndex = e.Column.VisibleIndex;
      tlDatabases.Columns[e.Column.FieldName].Width = e.Column.Width;

      tlDatabases.ColumnChanged += DatabasesColumnChanged;
    }

    /// <summary>
    /// A database row gets its database actions plus, when the database is added or removed,
    /// "Cancel changes" inserted first. A file row gets only "Cancel changes", and only when it is
    /// added or removed. With no row focused the popup is cancelled.
    /// </summary>
    private void PopupMenuBeforePopup(object sender, CancelEventArgs e)
    {
      if (tlDatabases.FocusedNode != null)
      {
        var databaseInfo = tlDatabases.FocusedNode.Tag as DatabaseInfo;
        if (databaseInfo != null)
        {
          // The menu is rebuilt and a new item created on every popup, so items do not pile up
          // across openings.
          popupMenu.ItemLinks.Clear();

          var trl = DatabaseTrl.GetDatabaseTrl(_connection, databaseInfo.Database);
          TrlActions.RenderTrls(this, popupMenu, new ITrl[] { trl }, false);

          if (databaseInfo.IsAdded || databaseInfo.IsRemoved)
          {
            var barItem = new BarButtonItem(popupMenu.Manager, Global.GetString(GetType(), "Cancel changes"), (int)EnumImageIndex.Undo);
            barItem.ItemClick += CancelChangesOnItemClick;

            popupMenu.InsertItem(popupMenu.ItemLinks[0], barItem);
          }

          return;
        }

        var diskListRecord = tlDatabases.FocusedNode.Tag as DiskListRecord;
        if (diskListRecord != null)
        {
          popupMenu.ItemLinks.Clear();
          if (diskListRecord.Added || diskListRecord.Removed)
          {
            var barItem = new BarButtonItem(popupMenu.Manager, Global.GetString(GetType(), "Cancel changes"), (int)EnumImageIndex.Undo);
            barItem.ItemClick += CancelChangesOnItemClick;

            popupMenu.AddItem(barItem);
          }

          return;
        }
      }

      e.Cancel = true;
    }

    /// <summary>
    /// Cancelling is refused once the session step is past FileMoved. Tree updates happen in
    /// FileChangesChanged on Remove actions, not here.
    /// </summary>
    private void CancelChangesOnItemClick(object sender, ItemClickEventArgs itemClickEventArgs)
    {
      if (_session.CurrentStep > RequiresAction.FileMoved)
      {
        var caption = Global.GetString(GetType(), "Error");
        var text    = Global.GetString(GetType(), "You started moving file, please cancel all or finish all");

        ConfirmationForm.Show(caption, text);
        
        return;
      }

      if (tlDatabases.FocusedNode != null)
      {
        // A database row cancels every record in its DatabaseInfo. A file row cancels only its own
        // record.
        if (tlDatabases.FocusedNode.Tag is DatabaseInfo)
        {
          CancelDatabaseChanges((DatabaseInfo)tlDatabases.FocusedNode.Tag);
          return;
        }
        if (tlDatabases.FocusedNode.Tag is DiskListRecord)
        {
          CancelDiskListRecord((DiskListRecord)tlDatabases.FocusedNode.Tag);
        }
      }
    }

    /// <summary>
    /// Changes the value of the single Contains condition on the Name column that the constructor
    /// created.
    /// </summary>
    internal void FilterTextChanged(string filterValue)
    {
      tlDatabases.FilterConditions[0].Value1 = filterValue;
    }

    private void CancelDiskListRecord(DiskListRecord diskListRecord)
    {
      this.DiskListControl.FileChanges.Remove(diskListRecord);
    }

    /// <summary>
    /// Passes every file of the database, including files on other volumes and files with no
    /// pending change.
    /// </summary>
    private void CancelDatabaseChanges(DatabaseInfo databaseInfo)
    {
      foreach (var diskListRecord in databaseInfo.Files)
      {
        this.DiskListControl.FileChanges.Remove(diskListRecord);
      }
    }

    /// <summary>
    /// Saves the column layout whether or not disposing is true. The old file is deleted first,
    /// with any error ignored. Save errors are passed to NotificationManager instead of being
    /// thrown.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      if (tlDatabases != null)
      {
        var layoutFile = Global.LayoutFile(_layoutColumnsFileName);

        try { File.Delete(layoutFile); }
        catch { }

        try
        {
          using (var fileStream = new FileStream(layoutFile, FileMode.Create, FileAccess.Write, FileShare.None))
          { 
            tlDatabases.SaveLayoutToStream(fileStream);
          }
        }
        catch (Exception e)
        {
          Quest.Toad.Notification.NotificationManager.PreProcessException(e);
        }
      }

      base.Dispose(disposing);
    }

    public DiskPreviewControl DiskPreviewControl
    {
      get { return _diskPreviewControl; }
    }

    public DiskListControl DiskListControl
    {
      get { return _diskListControl; }
    }

    #region Win Form Designer generated code

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private Quest.Toad.TreeList.ToadTreeList tlDatabases;
    private Toad.Db.IConnection _connection;
    private MainStorageManagementControl _mainControl;
    private DevExpress.XtraCharts.ChartControl diskChart;
    private DevExpress.XtraEditors.PanelControl mainPanel;
    private DevExpress.XtraEditors.PictureEdit peDiskImage;
    private DevExpress.XtraEditors.PanelControl titlePanel;
    private DevExpress.XtraEditors.PanelControl upperPanel;
    private DevExpress.XtraEditors.LabelControl lblDiskName;
    private DevExpress.XtraEditors.PanelControl ioSummaryPanel;
    private DevExpress.XtraEditors.LabelControl lblTotal;
    private DevExpress.XtraEditors.LabelControl lblTotalStall;
    private DevExpress.XtraEditors.LabelControl lblTotalStallCaption;
    private DevExpress.XtraEditors.LabelControl lblTotalCaption;
    private DevExpress.XtraEditors.LabelControl lblTotalStallWrites;
    private DevExpress.XtraEditors.LabelControl lblTotalStallWritesCaption;
    private DevExpress.XtraEditors.LabelControl lblTotalWrites;
    private DevExpress.XtraEditors.LabelControl lblTotalStallReads;
    private DevExpress.XtraEditors.LabelControl lblTotalStallReadCaption;
    private DevExpress.XtraEditors.LabelControl lblTotalReads;
    private DevExpress.XtraEditors.LabelControl lblTotalWritesCaption;
    private DevExpress.XtraEditors.LabelControl lblTotalReadsCaption;
    private BarManager barManager;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private PopupMenu popupMenu;
    private DiskListControl _diskListControl;
    /// <summary>
    /// Set by Init. FileChangesChanged compares against its Volume.
    /// </summary>
    private DiskInfo _diskInfo;
    private DiskPreviewControl _diskPreviewControl;
    /// <summary>
    /// FileChangesSession whose CurrentStep CancelChangesOnItemClick checks before allowing a
    /// cancel.
    /// </summary>
    private FileChangesSession _session;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DevExpress.XtraCharts.ImageAnnotation imageAnnotation = new DevExpress.XtraCharts.ImageAnnotation();
      DevExpress.XtraCharts.PaneAnchorPoint paneAnchorPoint = new DevExpress.XtraCharts.PaneAnchorPoint();
      DevExpress.XtraCharts.FreePosition freePosition = new DevExpress.XtraCharts.FreePosition();
      DevExpress.XtraCharts.XYDiagram xyDiagram = new DevExpress.XtraCharts.XYDiagram();
      DevExpress.XtraCharts.Series series = new DevExpress.XtraCharts.Series();
      DevExpress.XtraCharts.FullStackedBarSeriesLabel fullStackedBarSeriesLabel = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
      DevExpress.XtraCharts.SeriesPoint seriesPoint = new DevExpress.XtraCharts.SeriesPoint(((object)("Space")), new object[] { ((object)(20D)) });
      DevExpress.XtraCharts.FullStackedBarSeriesView fullStackedBarSeriesView = new DevExpress.XtraCharts.FullStackedBarSeriesView();
      DevExpress.XtraCharts.RectangleGradientFillOptions rectangleGradientFillOptions = new DevExpress.XtraCharts.RectangleGradientFillOptions();
      DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
      DevExpress.XtraCharts.FullStackedBarSeriesLabel fullStackedBarSeriesLabel1 = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
      DevExpress.XtraCharts.SeriesPoint seriesPoint1 = new DevExpress.XtraCharts.SeriesPoint(((object)("Space")), new object[] { ((object)(30D)) });
      DevExpress.XtraCharts.FullStackedBarSeriesView fullStackedBarSeriesView1 = new DevExpress.XtraCharts.FullStackedBarSeriesView();
      DevExpress.XtraCharts.RectangleGradientFillOptions rectangleGradientFillOptions1 = new DevExpress.XtraCharts.RectangleGradientFillOptions();
      DevExpress.XtraCharts.FullStackedBarSeriesLabel fullStackedBarSeriesLabel2 = new DevExpress.XtraCharts.FullStackedBarSeriesLabel();
      DevExpress.XtraCharts.FullStackedBarSeriesView fullStackedBarSeriesView2 = new DevExpress.XtraCharts.FullStackedBarSeriesView();
      DevExpress.XtraCharts.ChartTitle chartTitle = new DevExpress.XtraCharts.ChartTitle();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiskControl));
      this.tlDatabases = new Quest.Toad.TreeList.ToadTreeList();
      this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.barManager = new DevExpress.XtraBars.BarManager(this.components);
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.diskChart = new DevExpress.XtraCharts.ChartControl();
      this.mainPanel = new DevExpress.XtraEditors.PanelControl();
      this.upperPanel = new DevExpress.XtraEditors.PanelControl();
      this.ioSummaryPanel = new DevExpress.XtraEditors.PanelControl();
      this.lblTotal = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStall = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStallCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStallWrites = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStallWritesCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalWrites = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStallReads = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalStallReadCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalReads = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalWritesCaption = new DevExpress.XtraEditors.LabelControl();
      this.lblTotalReadsCaption = new DevExpress.XtraEditors.LabelControl();
      this.titlePanel = new DevExpress.XtraEditors.PanelControl();
      this.lblDiskName = new DevExpress.XtraEditors.LabelControl();
      this.peDiskImage = new DevExpress.XtraEditors.PictureEdit();
      ((System.ComponentModel.ISupportInitialize)(this.tlDatabases)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.diskChart)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(imageAnnotation)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(xyDiagram)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(series)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).BeginInit();
      this.mainPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.upperPanel)).BeginInit();
      this.upperPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ioSummaryPanel)).BeginInit();
      this.ioSummaryPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.titlePanel)).BeginInit();
      this.titlePanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.peDiskImage.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // tlDatabases
      // 
      this.tlDatabases.AllowDrop = true;
      this.tlDatabases.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.tlDatabases.CustomPopupMenu = this.popupMenu;
      this.tlDatabases.Dock = System.Windows.Forms.DockStyle.Fill;
      this.helpTopicProvider.SetHelpFile(this.tlDatabases, null);
      this.helpTopicProvider.SetHelpTopic(this.tlDatabases, null);
      this.tlDatabases.Location = new System.Drawing.Point(5, 169);
      this.tlDatabases.MenuManager = this.barManager;
      this.tlDatabases.Name = "tlDatabases";
      this.tlDatabases.OptionsBehavior.AllowIncrementalSearch = true;
      this.tlDatabases.OptionsBehavior.AutoNodeHeight = false;
      this.tlDatabases.OptionsBehavior.DragNodes = true;
      this.tlDatabases.OptionsBehavior.EnableFiltering = true;
      this.tlDatabases.OptionsSelection.EnableAppearanceFocusedCell = false;
      this.tlDatabases.Size = new System.Drawing.Size(490, 324);
      this.tlDatabases.TabIndex = 0;
      this.tlDatabases.ToolTipController = this.toolTip;
      this.tlDatabases.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Solid;
      // 
      // popupMenu
      // 
      this.popupMenu.Manager = this.barManager;
      this.popupMenu.Name = "popupMenu";
      // 
      // barManager
      // 
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.DockControls.Add(this.barDockControlBottom);
      this.barManager.DockControls.Add(this.barDockControlLeft);
      this.barManager.DockControls.Add(this.barDockControlRight);
      this.barManager.Form = this;
      this.barManager.MaxItemId = 0;
      // 
      // barDockControlTop
      // 
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.helpTopicProvider.SetHelpFile(this.barDockControlTop, null);
      this.helpTopicProvider.SetHelpTopic(this.barDockControlTop, null);
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Size = new System.Drawing.Size(500, 0);
      // 
      // barDockControlBottom
      // 
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.helpTopicProvider.SetHelpFile(this.barDockControlBottom, null);
      this.helpTopicProvider.SetHelpTopic(this.barDockControlBottom, null);
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 498);
      this.barDockControlBottom.Size = new System.Drawing.Size(500, 0);
      // 
      // barDockControlLeft
      // 
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.helpTopicProvider.SetHelpFile(this.barDockControlLeft, null);
      this.helpTopicProvider.SetHelpTopic(this.barDockControlLeft, null);
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 498);
      // 
      // barDockControlRight
      // 
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.helpTopicProvider.SetHelpFile(this.barDockControlRight, null);
      this.helpTopicProvider.SetHelpTopic(this.barDockControlRight, null);
      this.barDockControlRight.Location = new System.Drawing.Point(500, 0);
      this.barDockControlRight.Size = new System.Drawing.Size(0, 498);
      // 
      // diskChart
      // 
      paneAnchorPoint.AxisXCoordinate.AxisValueSerializable = "0";
      paneAnchorPoint.AxisYCoordinate.AxisValueSerializable = "20";
      imageAnnotation.AnchorPoint = paneAnchorPoint;
      imageAnnotation.Border.Visible = false;
      imageAnnotation.ConnectorStyle = DevExpress.XtraCharts.AnnotationConnectorStyle.None;
      imageAnnotation.Name = "Image Annotation 1";
      freePosition.InnerIndents.Left = 0;
      freePosition.InnerIndents.Top = 0;
      imageAnnotation.ShapePosition = freePosition;
      this.diskChart.AnnotationRepository.AddRange(new DevExpress.XtraCharts.Annotation[] {
            imageAnnotation});
      this.diskChart.BackColor = System.Drawing.Color.Transparent;
      this.diskChart.BorderOptions.Thickness = 2;
      this.diskChart.BorderOptions.Visible = false;
      this.diskChart.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
      xyDiagram.AxisX.Alignment = DevExpress.XtraCharts.AxisAlignment.Near;
      xyDiagram.AxisX.GridSpacing = 0.1;
      xyDiagram.AxisX.GridSpacingAuto = false;
      xyDiagram.AxisX.Label.Visible = false;
      xyDiagram.AxisX.Range.AlwaysShowZeroLevel = true;
      xyDiagram.AxisX.Range.ScrollingRange.Auto = false;
      xyDiagram.AxisX.Range.ScrollingRange.MaxValueSerializable = "1.5";
      xyDiagram.AxisX.Range.ScrollingRange.MinValueSerializable = "0.5";
      xyDiagram.AxisX.Range.ScrollingRange.SideMarginsEnabled = true;
      xyDiagram.AxisX.Range.SideMarginsEnabled = true;
      xyDiagram.AxisX.Tickmarks.MinorVisible = false;
      xyDiagram.AxisX.Tickmarks.Visible = false;
      xyDiagram.AxisX.Title.Antialiasing = false;
      xyDiagram.AxisX.Visible = false;
      xyDiagram.AxisX.VisibleInPanesSerializable = "-1";
      xyDiagram.AxisY.GridLines.Visible = false;
      xyDiagram.AxisY.GridSpacing = 0.1;
      xyDiagram.AxisY.GridSpacingAuto = false;
      xyDiagram.AxisY.Range.AlwaysShowZeroLevel = true;
      xyDiagram.AxisY.Range.ScrollingRange.SideMarginsEnabled = true;
      xyDiagram.AxisY.Range.SideMarginsEnabled = false;
      xyDiagram.AxisY.Visible = false;
      xyDiagram.AxisY.VisibleInPanesSerializable = "-1";
      xyDiagram.DefaultPane.BackColor = System.Drawing.Color.Transparent;
      xyDiagram.DefaultPane.BorderVisible = false;
      xyDiagram.Margins.Bottom = 0;
      xyDiagram.Margins.Left = 0;
      xyDiagram.Margins.Right = 0;
      xyDiagram.Margins.Top = 0;
      xyDiagram.PaneDistance = 1;
      xyDiagram.PaneLayoutDirection = DevExpress.XtraCharts.PaneLayoutDirection.Horizontal;
      xyDiagram.Rotated = true;
      this.diskChart.Diagram = xyDiagram;
      this.diskChart.Dock = System.Windows.Forms.DockStyle.Fill;
      this.diskChart.EmptyChartText.Antialiasing = false;
      this.helpTopicProvider.SetHelpFile(this.diskChart, null);
      this.helpTopicProvider.SetHelpTopic(this.diskChart, null);
      this.diskChart.Legend.Visible = false;
      this.diskChart.Location = new System.Drawing.Point(0, 38);
      this.diskChart.Name = "diskChart";
      this.diskChart.Padding.Bottom = 10;
      this.diskChart.Padding.Left = 10;
      this.diskChart.Padding.Right = 10;
      this.diskChart.Padding.Top = 0;
      this.diskChart.PaletteName = "DiskPalette";
      this.diskChart.PaletteRepository.Add("DiskPalette", new DevExpress.XtraCharts.Palette("DiskPalette", DevExpress.XtraCharts.PaletteScaleMode.Fixed, new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(131)))), ((int)(((byte)(200))))), System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(131)))), ((int)(((byte)(200)))))), new DevExpress.XtraCharts.PaletteEntry(System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(227))))), System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(227))))))));
      series.CrosshairLabelPattern = "{S}";
      series.Label = fullStackedBarSeriesLabel;
      series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
      series.LegendText = "Disk space";
      series.Name = "Used Space";
      series.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint});
      series.ShowInLegend = false;
      series.ToolTipSeriesPattern = "";
      fullStackedBarSeriesView.Border.Thickness = 2;
      fullStackedBarSeriesView.Border.Visible = false;
      fullStackedBarSeriesView.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
      rectangleGradientFillOptions.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(109)))), ((int)(((byte)(169)))));
      rectangleGradientFillOptions.GradientMode = DevExpress.XtraCharts.RectangleGradientMode.LeftToRight;
      fullStackedBarSeriesView.FillStyle.Options = rectangleGradientFillOptions;
      series.View = fullStackedBarSeriesView;
      series1.CrosshairLabelPattern = "{S}";
      series1.Label = fullStackedBarSeriesLabel1;
      series1.LabelsVisibility = DevExpress.Utils.DefaultBoolean.False;
      series1.Name = "Free Space";
      series1.Points.AddRange(new DevExpress.XtraCharts.SeriesPoint[] {
            seriesPoint1});
      series1.ShowInLegend = false;
      series1.ToolTipSeriesPattern = "";
      fullStackedBarSeriesView1.Border.Thickness = 2;
      fullStackedBarSeriesView1.Border.Visible = false;
      fullStackedBarSeriesView1.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Gradient;
      rectangleGradientFillOptions1.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(206)))), ((int)(((byte)(207)))));
      rectangleGradientFillOptions1.GradientMode = DevExpress.XtraCharts.RectangleGradientMode.LeftToRight;
      fullStackedBarSeriesView1.FillStyle.Options = rectangleGradientFillOptions1;
      series1.View = fullStackedBarSeriesView1;
      this.diskChart.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series,
        series1};
      this.diskChart.SeriesTemplate.Label = fullStackedBarSeriesLabel2;
      this.diskChart.SeriesTemplate.View = fullStackedBarSeriesView2;
      this.diskChart.Size = new System.Drawing.Size(490, 89);
      this.diskChart.TabIndex = 1;
      chartTitle.Dock = DevExpress.XtraCharts.ChartTitleDockStyle.Top;
      chartTitle.Font = new System.Drawing.Font("Tahoma", 10F);
      chartTitle.Text = "Free 100 Mb of 5000";
      this.diskChart.Titles.AddRange(new DevExpress.XtraCharts.ChartTitle[] {
            chartTitle});
      // 
      // mainPanel
      // 
      this.mainPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.mainPanel.Appearance.Options.UseBackColor = true;
      this.mainPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.mainPanel.Controls.Add(this.tlDatabases);
      this.mainPanel.Controls.Add(this.upperPanel);
      this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.helpTopicProvider.SetHelpFile(this.mainPanel, null);
      this.helpTopicProvider.SetHelpTopic(this.mainPanel, null);
      this.mainPanel.Location = new System.Drawing.Point(0, 0);
      this.mainPanel.Name = "mainPanel";
      this.mainPanel.Padding = new System.Windows.Forms.Padding(5);
      this.mainPanel.Size = new System.Drawing.Size(500, 498);
      this.mainPanel.TabIndex = 2;
      // 
      // upperPanel
      // 
      this.upperPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.upperPanel.Appearance.Options.UseBackColor = true;
      this.upperPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.upperPanel.Controls.Add(this.diskChart);
      this.upperPanel.Controls.Add(this.ioSummaryPanel);
      this.upperPanel.Controls.Add(this.titlePanel);
      this.upperPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.helpTopicProvider.SetHelpFile(this.upperPanel, null);
      this.helpTopicProvider.SetHelpTopic(this.upperPanel, null);
      this.upperPanel.Location = new System.Drawing.Point(5, 5);
      this.upperPanel.Name = "upperPanel";
      this.upperPanel.Size = new System.Drawing.Size(490, 164);
      this.upperPanel.TabIndex = 2;
      // 
      // ioSummaryPanel
      // 
      this.ioSummaryPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.ioSummaryPanel.Appearance.Options.UseBackColor = true;
      this.ioSummaryPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.ioSummaryPanel.Controls.Add(this.lblTotal);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStall);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStallCaption);
      this.ioSummaryPanel.Controls.Add(this.lblTotalCaption);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStallWrites);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStallWritesCaption);
      this.ioSummaryPanel.Controls.Add(this.lblTotalWrites);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStallReads);
      this.ioSummaryPanel.Controls.Add(this.lblTotalStallReadCaption);
      this.ioSummaryPanel.Controls.Add(this.lblTotalReads);
      this.ioSummaryPanel.Controls.Add(this.lblTotalWritesCaption);
      this.ioSummaryPanel.Controls.Add(this.lblTotalReadsCaption);
      this.ioSummaryPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.helpTopicProvider.SetHelpFile(this.ioSummaryPanel, null);
      this.helpTopicProvider.SetHelpTopic(this.ioSummaryPanel, null);
      this.ioSummaryPanel.Location = new System.Drawing.Point(0, 127);
      this.ioSummaryPanel.Name = "ioSummaryPanel";
      this.ioSummaryPanel.Size = new System.Drawing.Size(490, 37);
      this.ioSummaryPanel.TabIndex = 4;
      // 
      // lblTotal
      // 
      this.lblTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotal, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotal, null);
      this.lblTotal.Location = new System.Drawing.Point(393, 1);
      this.lblTotal.Name = "lblTotal";
      this.lblTotal.Size = new System.Drawing.Size(30, 13);
      this.lblTotal.TabIndex = 11;
      this.lblTotal.Text = "10000";
      // 
      // lblTotalStall
      // 
      this.lblTotalStall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStall, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStall, null);
      this.lblTotalStall.Location = new System.Drawing.Point(393, 20);
      this.lblTotalStall.Name = "lblTotalStall";
      this.lblTotalStall.Size = new System.Drawing.Size(46, 13);
      this.lblTotalStall.TabIndex = 10;
      this.lblTotalStall.Text = "10000 ms";
      // 
      // lblTotalStallCaption
      // 
      this.lblTotalStallCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStallCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStallCaption, null);
      this.lblTotalStallCaption.Location = new System.Drawing.Point(337, 20);
      this.lblTotalStallCaption.Name = "lblTotalStallCaption";
      this.lblTotalStallCaption.Size = new System.Drawing.Size(50, 13);
      this.lblTotalStallCaption.TabIndex = 9;
      this.lblTotalStallCaption.Text = "Total stall:";
      // 
      // lblTotalCaption
      // 
      this.lblTotalCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalCaption, null);
      this.lblTotalCaption.Location = new System.Drawing.Point(337, 1);
      this.lblTotalCaption.Name = "lblTotalCaption";
      this.lblTotalCaption.Size = new System.Drawing.Size(28, 13);
      this.lblTotalCaption.TabIndex = 8;
      this.lblTotalCaption.Text = "Total:";
      // 
      // lblTotalStallWrites
      // 
      this.lblTotalStallWrites.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStallWrites, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStallWrites, null);
      this.lblTotalStallWrites.Location = new System.Drawing.Point(253, 20);
      this.lblTotalStallWrites.Name = "lblTotalStallWrites";
      this.lblTotalStallWrites.Size = new System.Drawing.Size(40, 13);
      this.lblTotalStallWrites.TabIndex = 7;
      this.lblTotalStallWrites.Text = "5000 ms";
      // 
      // lblTotalStallWritesCaption
      // 
      this.lblTotalStallWritesCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStallWritesCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStallWritesCaption, null);
      this.lblTotalStallWritesCaption.Location = new System.Drawing.Point(170, 20);
      this.lblTotalStallWritesCaption.Name = "lblTotalStallWritesCaption";
      this.lblTotalStallWritesCaption.Size = new System.Drawing.Size(77, 13);
      this.lblTotalStallWritesCaption.TabIndex = 6;
      this.lblTotalStallWritesCaption.Text = "Total stall write:";
      // 
      // lblTotalWrites
      // 
      this.lblTotalWrites.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalWrites, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalWrites, null);
      this.lblTotalWrites.Location = new System.Drawing.Point(253, 1);
      this.lblTotalWrites.Name = "lblTotalWrites";
      this.lblTotalWrites.Size = new System.Drawing.Size(24, 13);
      this.lblTotalWrites.TabIndex = 5;
      this.lblTotalWrites.Text = "5000";
      // 
      // lblTotalStallReads
      // 
      this.lblTotalStallReads.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStallReads, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStallReads, null);
      this.lblTotalStallReads.Location = new System.Drawing.Point(94, 20);
      this.lblTotalStallReads.Name = "lblTotalStallReads";
      this.lblTotalStallReads.Size = new System.Drawing.Size(40, 13);
      this.lblTotalStallReads.TabIndex = 4;
      this.lblTotalStallReads.Text = "5000 ms";
      // 
      // lblTotalStallReadCaption
      // 
      this.lblTotalStallReadCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalStallReadCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalStallReadCaption, null);
      this.lblTotalStallReadCaption.Location = new System.Drawing.Point(13, 20);
      this.lblTotalStallReadCaption.Name = "lblTotalStallReadCaption";
      this.lblTotalStallReadCaption.Size = new System.Drawing.Size(75, 13);
      this.lblTotalStallReadCaption.TabIndex = 3;
      this.lblTotalStallReadCaption.Text = "Total stall read:";
      // 
      // lblTotalReads
      // 
      this.lblTotalReads.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalReads, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalReads, null);
      this.lblTotalReads.Location = new System.Drawing.Point(94, 1);
      this.lblTotalReads.Name = "lblTotalReads";
      this.lblTotalReads.Size = new System.Drawing.Size(24, 13);
      this.lblTotalReads.TabIndex = 2;
      this.lblTotalReads.Text = "5000";
      // 
      // lblTotalWritesCaption
      // 
      this.lblTotalWritesCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalWritesCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalWritesCaption, null);
      this.lblTotalWritesCaption.Location = new System.Drawing.Point(170, 1);
      this.lblTotalWritesCaption.Name = "lblTotalWritesCaption";
      this.lblTotalWritesCaption.Size = new System.Drawing.Size(60, 13);
      this.lblTotalWritesCaption.TabIndex = 1;
      this.lblTotalWritesCaption.Text = "Total writes:";
      // 
      // lblTotalReadsCaption
      // 
      this.lblTotalReadsCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpTopicProvider.SetHelpFile(this.lblTotalReadsCaption, null);
      this.helpTopicProvider.SetHelpTopic(this.lblTotalReadsCaption, null);
      this.lblTotalReadsCaption.Location = new System.Drawing.Point(13, 1);
      this.lblTotalReadsCaption.Name = "lblTotalReadsCaption";
      this.lblTotalReadsCaption.Size = new System.Drawing.Size(58, 13);
      this.lblTotalReadsCaption.TabIndex = 0;
      this.lblTotalReadsCaption.Text = "Total reads:";
      // 
      // titlePanel
      // 
      this.titlePanel.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.titlePanel.Appearance.Options.UseBackColor = true;
      this.titlePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.titlePanel.Controls.Add(this.lblDiskName);
      this.titlePanel.Controls.Add(this.peDiskImage);
      this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.helpTopicProvider.SetHelpFile(this.titlePanel, null);
      this.helpTopicProvider.SetHelpTopic(this.titlePanel, null);
      this.titlePanel.Location = new System.Drawing.Point(0, 0);
      this.titlePanel.Name = "titlePanel";
      this.titlePanel.Size = new System.Drawing.Size(490, 38);
      this.titlePanel.TabIndex = 3;
      // 
      // lblDiskName
      // 
      this.lblDiskName.Appearance.Font = new System.Drawing.Font("Tahoma", 12F);
      this.helpTopicProvider.SetHelpFile(this.lblDiskName, null);
      this.helpTopicProvider.SetHelpTopic(this.lblDiskName, null);
      this.lblDiskName.Location = new System.Drawing.Point(115, 8);
      this.lblDiskName.Name = "lblDiskName";
      this.lblDiskName.Size = new System.Drawing.Size(54, 19);
      this.lblDiskName.TabIndex = 3;
      this.lblDiskName.Text = "Volume";
      // 
      // peDiskImage
      // 
      this.peDiskImage.EditValue = ((object)(resources.GetObject("peDiskImage.EditValue")));
      this.helpTopicProvider.SetHelpFile(this.peDiskImage, null);
      this.helpTopicProvider.SetHelpTopic(this.peDiskImage, null);
      this.peDiskImage.Location = new System.Drawing.Point(77, 4);
      this.peDiskImage.Name = "peDiskImage";
      this.peDiskImage.Properties.AllowFocused = false;
      this.peDiskImage.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.peDiskImage.Properties.Appearance.Options.UseBackColor = true;
      this.peDiskImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.peDiskImage.Properties.InitialImage = null;
      this.peDiskImage.Properties.ReadOnly = true;
      this.peDiskImage.Properties.ShowMenu = false;
      this.peDiskImage.Size = new System.Drawing.Size(32, 28);
      this.peDiskImage.TabIndex = 2;
      // 
      // DiskControl
      // 
      this.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.Appearance.Options.UseBackColor = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.mainPanel);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.helpTopicProvider.SetHelpFile(this, null);
      this.helpTopicProvider.SetHelpTopic(this, null);
      this.Name = "DiskControl";
      this.Size = new System.Drawing.Size(500, 498);
      ((System.ComponentModel.ISupportInitialize)(this.tlDatabases)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(imageAnnotation)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(xyDiagram)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(series)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesLabel2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.diskChart)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).EndInit();
      this.mainPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.upperPanel)).EndInit();
      this.upperPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ioSummaryPanel)).EndInit();
      this.ioSummaryPanel.ResumeLayout(false);
      this.ioSummaryPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.titlePanel)).EndInit();
      this.titlePanel.ResumeLayout(false);
      this.titlePanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.peDiskImage.Properties)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Raised from DatabasesColumnChanged with this control as sender, so ColumnChanged can skip
    /// changes that came from itself.
    /// </summary>
    public event DevExpress.XtraTreeList.ColumnChangedEventHandler TreeColumnChanged;
    #endregion
  }
}
