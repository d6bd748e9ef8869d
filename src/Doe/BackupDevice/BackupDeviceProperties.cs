/*
 * Property-grid model for creating a backup device. It holds the device type, the logical name and
 * the destination path, and produces the sp_addumpdevice script. The constructor uses the
 * connection to read the server's media locations and tape devices, and DeviceType can be edited
 * only when tapes exist. In automatic mode the path is derived from the first media location plus
 * the name and ".bak". A non-empty value written to PathFile switches to manual entry.
 * CalculateVisible shows PathFile for disk devices and PathTape for tape devices, and changes call
 * OnPropertiesUpdated to refresh the grid.
 */
namespace Quest.Toad.SqlServer.Doe.BackupDevice
{
using System;
using System.Collections;
using System.Collections.Generic;
using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Common.Columns;
using System.Text;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.ServerBrowse;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Trl.BackupDevice;
using Quest.Toad.SqlServer.Doe.Utils;

   public sealed class BackupDeviceProperties : BaseGlobalizedObject
   {
      public BackupDeviceProperties(string location, IConnection connection)
      {
         m_devicetype = EnumDeviceType.Disk;
         AutomaticInput = true;
         m_location = location;
         m_namedevice = string.Empty;
         BrowseMediaListTrl b = new BrowseMediaListTrl(connection);
         // The first media location is the base folder for derived paths, so MediaList needs at
         // least one entry.
         m_physicallocation = b.MediaList[0];
         m_path = string.Empty;
         m_connection = connection;
         m_enabledtypedevice = false;
         m_tapedevice = new List<string>();
         m_tapedevice = GetListTapeDevice();
         // The tape list decides whether the device type may be switched away from Disk.
         if (m_tapedevice.Count != 0)
         {
            m_enabledtypedevice = true;
         }
      }

      [Browsable(false)]	
      public string Name
      {
         get
         {
            return m_namedevice;
         }
         set
         {
            m_namedevice = value;
         }
      }

      [Browsable(false)]	
      public string Path
      {
         get
         {
            return m_path;
         }
         set 
         {
            m_path = value;
         }
      }

      [GlobalizedCategory("Destination")]
      [GlobalizedName("Type device")]
      [PropertyOrder(0)]
      public EnumDeviceType DeviceType
      {
         get
         {
            return m_devicetype;
         }
         set
         {
            // Clearing the path makes the next PathFile read derive it again for the new type.
            m_devicetype = value;
            m_path = string.Empty;
            OnPropertiesUpdated(this,null);
         }
      }

      [PropertyOrder(5)]
      [GlobalizedCategory("Destination")]
      [GlobalizedName("File")]
      [Editor(typeof(NetworkFileEditor),typeof(System.Drawing.Design.UITypeEditor))]
      public EditorData PathFile
      {
         get
         {
            // An empty path is derived and cached. With location "C:\Backup\" and name "Dev1" it
            // becomes "C:\Backup\Dev1.bak", and with no name it is the location alone. The
            // location and name are joined directly, with no separator added.
            if (string.IsNullOrEmpty(m_path))
            {
               m_path = string.IsNullOrEmpty(m_namedevice) ? m_physicallocation : string.Format("{0}.bak", m_physicallocation + m_namedevice);
            }
            return new EditorData(m_path) { Connection = m_connection, ObjectValue = m_path, ToStringValue = m_path };
         }
         set
         {
            // Any non-empty value ends automatic mode. Nothing in this class sets AutomaticInput
            // back to true after construction.
            if (!string.IsNullOrEmpty((string)value.ObjectValue))
            {
               AutomaticInput = false;

            }
            if (!AutomaticInput)
            {
               m_path = (string)value.ObjectValue;
            }
            else
            {
               // In automatic mode the written value is ignored and only a grid refresh is
               // requested.
               OnPropertiesUpdated(this, null);
            }
         }
      }

      [GlobalizedName("Tape")]
      [PropertyOrder(10)]
      [Editor(typeof(DropDownEditorSimple), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedCategory("Destination")]
      public EditorData PathTape
      {
         get
         {
            // Builds the drop-down from the tape names. ObjectValue ends as the last item, or null
            // when no tapes exist, while the displayed text is the current Path.
            EditorData showData = new EditorData();
            showData.ObjectValue = null;
            showData.ValuesList = new ArrayList();
            EditorData itemData = new EditorData();
            foreach(string path in m_tapedevice)
            {
               itemData = new EditorData();
               itemData.ToStringValue = path;
               itemData.ObjectValue = path;
               showData.ValuesList.Add(itemData);
               showData.ObjectValue = itemData;
            }
            showData.ToStringValue = this.Path;
            return showData;
         }
         set
         {
            // Accepts either a wrapper whose ObjectValue is the chosen item or the item itself.
            // The path is taken from its ToString.
            EditorData val = value.ObjectValue as EditorData;
            if (val == null)
            {
               val = value;
            }
            m_path = val.ToString();
         }
      }

      [Browsable(false)]
      public bool AutomaticInput
      {
         get
         {
            return m_automaticinput;
         }
         set
         {
            m_automaticinput = value;
         }
      }

      private List<string> GetListTapeDevice()
      {
         BackupDeviceInfoTrl DevicesInfo = BackupDeviceInfoTrl.GetTapeBackuprDeviceListTrl(m_location, m_connection);
         return DevicesInfo.TapeDevice;
      }

      public string GetScript()
      {
         StringBuilder output = new StringBuilder();
         if(ScriptOptions.UseStatementEnabled)
         {
            output.AppendLine("USE [master];");
         }
         ScriptUtils.AppendGoCommand(output, ScriptOptions);
         output.AppendFormat("exec master.dbo.sp_addumpdevice  @devtype = N'{0}', @logicalname = {1}, @physicalname = {2}",
            (this.DeviceType == EnumDeviceType.Tape ? "tape" : "disk"),
            DoeUtils.EncloseInScriptString(m_namedevice),
            DoeUtils.EncloseInScriptString(m_path));
         ScriptUtils.AppendGoCommand(output, ScriptOptions);
         return output.ToString();
      }

      /// <summary>
      /// Re-reads the tape devices. If none remain, the type falls back to Disk and the path is
      /// cleared, so it is derived again.
      /// </summary>
      public void Refresh()
      {
         m_tapedevice = GetListTapeDevice();
         if ( m_tapedevice.Count != 0 )
         {
            m_enabledtypedevice = true;
         }
         else
         {
            m_devicetype = EnumDeviceType.Disk;
            m_path = string.Empty;
            m_enabledtypedevice = false;
         }
         OnPropertiesUpdated(this, null);
         return;
      }

      /// <summary>
      /// Derives the path as in the PathFile getter, then passes text through the PathFile setter.
      /// A non-empty ObjectValue there ends automatic mode and replaces m_path with that value.
      /// </summary>
      public void SetAutomaticInput(EditorData text)
      {
         // The typed name is kept, so PathFile can rebuild the path after a device type switch.
         m_namedevice = text.ToString();
         if (!string.IsNullOrEmpty(text.ToString()))
         {
            m_path = string.Format("{0}.bak", m_physicallocation + text.ToString());
         }
         else
         {
            m_path = m_physicallocation;
         }
         PathFile = text;
         return;
      }


      protected override void CalculateEditable()
      {
         // DeviceType can be edited only when tape devices were found.
         SetEditable("DeviceType", m_enabledtypedevice);
         SetEditable("PathFile", true);
         SetEditable("PathTape", true);
      }

      protected override void CalculateVisible()
      {
         SetVisible("DeviceType", true);
         SetVisible("PathFile", (DeviceType == EnumDeviceType.Tape ? false : true));
         SetVisible("PathTape", (DeviceType == EnumDeviceType.Disk ? false : true));
      }
      
      /// <summary>
      /// An empty m_path means it is derived on the next PathFile read.
      /// </summary>
      private bool m_enabledtypedevice;
      private EnumDeviceType m_devicetype;
      private IConnection m_connection;
      private string m_location;
      private List<string> m_tapedevice;
      private string m_physicallocation;
      private bool m_automaticinput;
      private string m_path;
      private string m_namedevice;
     }
}
