/*
 * Shows the Windows directory object picker through COM and returns what the user selected. The
 * constructor and the property setters fill an init-info structure that points at one scope
 * structure. Setters and Reset mark these settings dirty, so the next RunDialog passes them to
 * Initialize again while the scope is pinned. The instance RunDialog creates the picker on first
 * use and shows it, then copies the selection list out of an HGLOBAL into ReturnValues in one of
 * several formats. The static RunDialog wraps this for a connection's server and turns the first
 * chosen ADsPath into a "parent\name" login, falling back to the caller's previous value.
 */
using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace Quest.Toad.SqlServer.Doe.Utils.ADPicker
{
	public sealed class ADPicker
    {
        #region internal structures and interfaces
		/// <summary>
		/// Registered as a clipboard format in the constructor; the id it yields tells GetData
		/// which data format to hand back.
		/// </summary>
		private const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";

		[ComImport, Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IDSObjectPicker
		{
			/// <summary>
			/// Takes the options by reference; the scope array they point to is read during this
			/// call, so that memory must not move until it returns.
			/// </summary>
			void Initialize([In] ref dsopInitInfo InitInfo);
			void InvodeDialog([In] IntPtr hwndParent, ref IDataObject ppdoSelection);
		};

		private struct Formatetc
		{
			public int cfFormat;
			public IntPtr ptd;
			public int dwAspect;
			public int lindex;
			public int tymed;
		}

		[ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IDataObject
		{
			void GetData(ref Formatetc pFormatc, ref StgMedium pStg);
			void GetDataHere(ref Formatetc pFormatc, ref StgMedium pStg);
			void QueryGetData(ref Formatetc pFormatc);
			void GetCanonicalFormatEtc(ref Formatetc pFormatcIn, ref Formatetc pFormatcOut);
			void SetData(ref Formatetc pFormatc, ref StgMedium pStg, bool fRelease);
			void EnumFormatEtc(int dwDirection, ref IntPtr ppEnumFormat);
			void DAdvise(ref Formatetc pFormat, int advf, ref IntPtr pAdvSink, ref int pdfConnection);
			void DUnadvise(int dwConnection);
			void EnumDAdvise(ref IntPtr ppEnumAdvise);
		}

		private struct dsopUplevelFilter
		{
			public int flBothModes;
			public int flMixedModeOnly;
			public int flNativeModeOnly;
		}

		private struct dsopFilter
		{
			public dsopUplevelFilter Uplevel;
			public uint flDownlevel;
		}

		unsafe private struct dsopScopeInitInfo
		{
			public int cbSize;
			public int flType;
			public int flScope;
			public dsopFilter FilterFlags;
			public short* pwzDcName;
			public short* pwzADZPath;
			public void* hr;
		}

		/// <summary>
		/// Sequential Unicode layout makes pwzTargetComputer marshal as a wide-character string,
		/// and cbSize is filled from Marshal.SizeOf of this same layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		unsafe private struct dsopInitInfo
		{
			public int cbSize;
			public string pwzTargetComputer;
			public int cDsScopeInfos;
			public dsopScopeInitInfo* aDsScopeInfos;
			public int flOptions;
			public int cAttributesToFetch;
			public short* apwzAttributeNames;
		}

        #endregion

        #region Variables

        private dsopInitInfo m_Options;
		private dsopScopeInitInfo m_Scope;
		/// <summary>
		/// Set by the constructor, Reset and every setter except ReturnFormat, and cleared once
		/// Initialize has returned; while true, the next RunDialog initializes the picker again.
		/// </summary>
		private bool m_MustInit;
		/// <summary>
		/// Created lazily by the instance RunDialog and reused by later calls on the same ADPicker.
		/// </summary>
		private IDSObjectPicker m_Picker;
		private int m_Clipboard;
		/// <summary>
		/// Selection from the last RunDialog, as strings or, in Object format, directory objects;
		/// null after a run that fails or returns nothing.
		/// </summary>
		private object[] m_dsObject;
		/// <summary>
		/// Read only while the selection is unpacked, so changing it needs no new Initialize.
		/// </summary>
		private EnumAdPickerReturnFormat m_ReturnFormat;

        #endregion

        #region Constructor

        unsafe public ADPicker()
		{
			m_MustInit = true;
			m_ReturnFormat = EnumAdPickerReturnFormat.Name;

			m_Options.cbSize = Marshal.SizeOf(m_Options);
			// Exactly one scope entry is described, the m_Scope field.
			m_Options.cDsScopeInfos = 1;
			m_Options.cAttributesToFetch = 0;
			m_Options.apwzAttributeNames = null;

			m_Scope.cbSize = Marshal.SizeOf(m_Scope);
			m_Scope.pwzADZPath = null;
			m_Scope.pwzDcName = null;
			m_Scope.hr = null;
			m_Scope.flType = 3;
			m_Scope.flScope = 1;
			m_Scope.FilterFlags.flDownlevel = 0x80000007;
			m_Scope.FilterFlags.Uplevel.flBothModes = 0x282;
			m_Scope.FilterFlags.Uplevel.flMixedModeOnly = 0x282;
			m_Scope.FilterFlags.Uplevel.flNativeModeOnly = 0x282;

            // The pointer is taken only while m_Scope is pinned; the object can move afterwards,
            // which is why RunDialog takes it again and keeps m_Scope pinned while Initialize runs.
            fixed (dsopScopeInitInfo* pDsopScopeInitInfo = &m_Scope)
            {
                m_Options.aDsScopeInfos = pDsopScopeInitInfo;

            }
			// The returned id goes into Formatetc.cfFormat when RunDialog asks the data object for
			// the selection list.
			m_Clipboard = UnmanagedCode.RegisterClipboardFormat(CFSTR_DSOP_DS_SELECTION_LIST);
		}

        #endregion

        #region Methods

        /// <summary>
        /// Restores the scope and filter values the constructor sets and forces a new Initialize.
        /// The constructor leaves the target computer null, but this sets it to an empty string.
        /// ReturnFormat is left unchanged.
        /// </summary>
        public void Reset()
		{
			m_Scope.flType = 3;
			m_Scope.flScope = 1;
			m_Scope.FilterFlags.flDownlevel = 0x80000007;
			m_Scope.FilterFlags.Uplevel.flBothModes = 0x282;
			m_Scope.FilterFlags.Uplevel.flMixedModeOnly = 0x282;
			m_Scope.FilterFlags.Uplevel.flNativeModeOnly = 0x282;
			m_Options.pwzTargetComputer = "";
			m_MustInit = true;
		}

		/// <summary>
		/// Returns the chosen login as "parent\name". It returns previousValue when the connection
		/// yields no usable host, nothing is selected, or any step throws.
		/// </summary>
		public static string RunDialog(Quest.Toad.Db.IConnection connection, IntPtr intptrHandle, string previousValue)
		{
			bool isSelected = false;
			string userName = null;
			string serverName = Quest.Toad.SqlServer.Doe.Utils.DoeUtils.GetServerName(connection);

			if (string.IsNullOrEmpty(serverName))
			{
				return previousValue;
			}

			// Only the host part is kept, so "HOST\INSTANCE" becomes "HOST"; a name that starts
			// with a backslash leaves an empty string, which the next check catches.
			int pos = serverName.IndexOf('\\');
			if (pos >= 0)
			{
				serverName = serverName.Substring(0, pos);
			}

			// "." and an empty host both count as no server, so the dialog is not shown.
			if (serverName == "." || serverName == string.Empty)
			{
				serverName = null;
			}

			if (string.IsNullOrEmpty(serverName))
			{
				return previousValue;
			}

			ADPicker adp = new ADPicker();
			if (adp != null)
			{
				// Any exception from the picker or the directory lookup is swallowed, leaving
				// isSelected false so previousValue is returned.
				try
				{
					adp.SetDefaults();
					adp.TargetComputer = serverName;
					adp.ReturnFormat = EnumAdPickerReturnFormat.ADsPath;
					if (adp.RunDialog(intptrHandle))
					{
						// Only the first selection is used; in ADsPath format it is a directory
						// path string.
						var value = adp.ReturnValues[0] as string;
						DirectoryEntry de = new DirectoryEntry(value);
						try
						{
							if (de.Parent.Name.Length > 0 && de.Name.Length > 0)
							{
								userName = string.Format(@"{0}\{1}", de.Parent.Name, de.Name);
							}
							else
							{
								if (de.Parent.Name.Length == 0 && de.Name.Length > 0)
								{
									userName = de.Name;
								}
							}

							isSelected = true;
						}
						catch (COMException)
						{
							if (value.Length > 0 && value.ToUpper().Contains(@"WINNT://"))
							{
								value = value.Substring("WINNT://".Length);
								value = value.Replace('/', '\\');
								userName = value;
								isSelected = true;
							}
						}
					}
				}
				catch
				{
				}
			}

			// A non-empty name that DoeUtils.IsBlankOrEmptyString accepts is cleared to null; if a
			// selection was made, the caller then receives null rather than previousValue.
			if (!string.IsNullOrEmpty(userName) && Quest.Toad.SqlServer.Doe.Utils.DoeUtils.IsBlankOrEmptyString(userName))
			{
				userName = null;
			}

			// In case a to-level dialog was cancelled but resulted to something
			if (isSelected)
			{
				return userName;
			}
			else
			{
				return previousValue;
			}
		}

        /// <summary>
        /// Returns true when at least one object was selected and read, and ReturnValues then holds
        /// the selection in m_ReturnFormat. COM failures while creating or showing the picker are
        /// rethrown as ApplicationException, but failures while reading the selection only produce
        /// false.
        /// </summary>
        unsafe public bool RunDialog(IntPtr hwndOwner)
		{
			// Cleared first so ReturnValues never shows an earlier run's selection after this run
			// fails or returns nothing.
			m_dsObject = null;

			if (m_Picker == null)
			{
				try
				{
					Guid clsid = CLSID;
					Guid iid = IID;
					m_Picker = (IDSObjectPicker)UnmanagedCode.CoCreateInstance(ref clsid, null, 0x5, ref iid);
				}
				catch (COMException ex)
				{
					throw new ApplicationException(
                        string.Format(Quest.Toad.Util.Global.GetString(typeof(ADPicker), "COM error"), "ADPicker", ex.Message), ex);
				}
			}

			if (m_MustInit)
			{
                fixed (dsopScopeInitInfo* pDsopScopeInitInfo = &m_Scope)
                {
                    m_Options.aDsScopeInfos = pDsopScopeInitInfo;
                    // Initialize is repeated only after a property setter or Reset has changed the
                    // settings; it reads m_Scope through the pointer, so it runs while m_Scope is pinned.
                    m_Picker.Initialize(ref m_Options);
                }
				m_MustInit = false;
			}

			IDataObject ido = null;
			try
			{
				m_Picker.InvodeDialog(hwndOwner, ref ido);
			}
			catch (COMException ex)
			{
				throw new ApplicationException(
                    string.Format(Quest.Toad.Util.Global.GetString(typeof(ADPicker), "COM error"), "ADPicker", ex.Message), ex);
			}

			// No data object means nothing was chosen, so the method returns false with m_dsObject
			// still null.
			if (ido == null)
			{
				return false;
			}

			try
			{
				Formatetc fc;
				StgMedium stg;
				// Both the medium and the format request HGLOBAL content in the registered
				// selection-list format; an lindex of -1 asks for all of the data.
				stg.hGlobal = IntPtr.Zero;
				stg.tymed = UnmanagedCode.TYMED_HGLOBAL;
				stg.pUnk = IntPtr.Zero;
				fc.cfFormat = m_Clipboard;
				fc.ptd = IntPtr.Zero;
				fc.lindex = -1;
				fc.dwAspect = UnmanagedCode.DVASPECT_CONTENT;
				fc.tymed = UnmanagedCode.TYMED_HGLOBAL;
				ido.GetData(ref fc, ref stg);
				IntPtr p = UnmanagedCode.GlobalLock(stg.hGlobal);
				if (p != IntPtr.Zero)
				{
					// The block begins with an Int32 count c. Entries follow at a fixed 24-byte
					// stride, and each format reads a string pointer at its own offset within an
					// entry; for example, entry 1's ADsPath is read at 12 + 1*24 = 36.
					int c = Marshal.ReadInt32(p);
					m_dsObject = new object[c];
					int pos;
					for (int i = 0; i < c; ++i)
					{
						switch (m_ReturnFormat)
						{
							case EnumAdPickerReturnFormat.ADsPath:
								pos = 12 + (i * 24);
								m_dsObject[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, pos));
								break;
							case EnumAdPickerReturnFormat.Class:
								pos = 16 + (i * 24);
								m_dsObject[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, pos));
								break;
							case EnumAdPickerReturnFormat.Name:
								pos = 8 + (i * 24);
								m_dsObject[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, pos));
								break;
							case EnumAdPickerReturnFormat.Object:
								// The ADsPath is read first and then replaced by the IADs object
								// from ADsOpenObject; if opening fails, the path string stays in
								// the array.
								pos = 12 + (i * 24);
								m_dsObject[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, pos));
								try
								{
									object ob;
									Guid ia = UnmanagedCode.IID_IADs;
									UnmanagedCode.ADsOpenObject((string)(m_dsObject[i]), null, null, UnmanagedCode.ADS_SECURE_AUTHENTICATION, ref ia, out ob);
									m_dsObject[i] = ob;
								}
								catch
								{
								}
								break;
							case EnumAdPickerReturnFormat.UPN:
								pos = 20 + (i * 24);
								m_dsObject[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(p, pos));
								break;
						}
					}
				}
				// The HGLOBAL is unlocked and the medium released once every entry has been copied
				// into managed strings or objects.
				UnmanagedCode.GlobalUnlock(stg.hGlobal);
				UnmanagedCode.ReleaseStgMedium(ref stg);
			}
			catch
			{
				m_dsObject = null;
			}

			// A count of zero gives an empty array, which is reported as false just like a null
			// result.
			if (m_dsObject == null || m_dsObject.GetLength(0) == 0)
			{
				return false;
			}

			return true;
		}

        #endregion

        #region Properties
		static private Guid CLSID
		{
			get { return new Guid("{17d6ccd8-3b7b-11d2-b9e0-00c04fd8dbf7}"); }
		}

		static private Guid IID
		{
			get { return new Guid("{0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7}"); }
		}

		/// <summary>
		/// Every setter from here on except ReturnFormat sets m_MustInit, so RunDialog hands the
		/// new settings to Initialize before the next display.
		/// </summary>
		public EnumAdPickerOptions Options
		{
			get { return (EnumAdPickerOptions)(m_Options.flOptions); }
			set
			{
				m_MustInit = true;
				m_Options.flOptions = (int)value;
			}
		}

		public string TargetComputer
		{
			get { return m_Options.pwzTargetComputer; }
			set
			{
				m_MustInit = true;
				m_Options.pwzTargetComputer = value;
			}
		}

		/// <summary>
		/// One value is written to all three uplevel modes, but the getter reads back only
		/// flBothModes.
		/// </summary>
		public EnumAdPickerUplevelFilter UplevelFilter
		{
			get { return (EnumAdPickerUplevelFilter)(m_Scope.FilterFlags.Uplevel.flBothModes); }
			set
			{
				m_MustInit = true;
				m_Scope.FilterFlags.Uplevel.flBothModes = (int)value;
				m_Scope.FilterFlags.Uplevel.flMixedModeOnly = (int)value;
				m_Scope.FilterFlags.Uplevel.flNativeModeOnly = (int)value;
			}
		}

		public EnumAdPickerDownlevelFilter DownlevelFilter
		{
			get { return (EnumAdPickerDownlevelFilter)(m_Scope.FilterFlags.flDownlevel); }
			set
			{
				m_MustInit = true;
				m_Scope.FilterFlags.flDownlevel = (uint)value;
			}
		}

		public EnumAdPickerScopeType ScopeType
		{
			get { return (EnumAdPickerScopeType)(m_Scope.flType); }
			set
			{
				m_MustInit = true;
				m_Scope.flType = (int)value;
			}
		}

		public EnumAdPickerScopeFormat ScopeFormat
		{
			get { return (EnumAdPickerScopeFormat)(m_Scope.flScope); }
			set
			{
				m_MustInit = true;
				m_Scope.flScope = (int)value;
			}
		}

		public EnumAdPickerReturnFormat ReturnFormat
		{
			get { return m_ReturnFormat; }
			set { m_ReturnFormat = value; }
		}

		public object[] ReturnValues
		{
			get { return m_dsObject; }
		}

        #endregion

        /// <summary>
        /// Selects ADsPath output and ORs together the scope types and scope flags used by the
        /// static RunDialog. Because it goes through the setters, the picker is marked for a fresh
        /// Initialize.
        /// </summary>
        internal void SetDefaults()
        {
            ReturnFormat = EnumAdPickerReturnFormat.ADsPath;
            ScopeType = EnumAdPickerScopeType.DSOP_SCOPE_TYPE_TARGET_COMPUTER | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN |
                EnumAdPickerScopeType.DSOP_SCOPE_TYPE_GLOBAL_CATALOG | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE | EnumAdPickerScopeType.DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE;
            ScopeFormat = EnumAdPickerScopeFormat.DSOP_SCOPE_FLAG_STARTING_SCOPE | EnumAdPickerScopeFormat.DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT | EnumAdPickerScopeFormat.DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS | EnumAdPickerScopeFormat.DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS;
        }
    }
}
