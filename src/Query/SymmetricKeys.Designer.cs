using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Quest.Toad.SqlServer.Query {

	[CompilerGenerated]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class SymmetricKeys {

		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal SymmetricKeys() {
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					ResourceManager temp = new ResourceManager("Quest.Toad.SqlServer.Query.SymmetricKeys", typeof(SymmetricKeys).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
        /// <summary>
        ///   Looks up a localized string similar to /****** Object:  Table [MyDB].[Table1]    Script Date: 4/1/2011 01:45:44 ******/CREATE TABLE [MyDB].[Table Encrypt]
        ///([CCNo] [char](16) NOT NULL)GO/****** Object:  SymmetricKey [SqlServer DataBase Platform_ADM_SubKey]    Script Date: 4/1/2011 01:45:44 ******/CREATE SYMMETRIC KEY [SqlServer DataBase Platform_ADM_SubKey] WITH ALGORITHM = AES_256 ENCRYPTION BY  SYMMETRIC KEY [SqlServer DataBase Platform_ADM_EncKey]GO.
        /// </summary>
		internal static string SymmetricKeyEncrypt2005 {
			get {
				return ResourceManager.GetString("SymmetricKeyEncrypt2005", resourceCulture);
			}
		}
		
        /// <summary>
        ///   Looks up a localized string similar to /****** Object:  User [SqlServer DataBase Platform_ADM_User2]    Script Date: 4/1/2011 01:41:13 ******/CREATE USER [SqlServer DataBase Platform_ADM_User2] FOR LOGIN [SqlServer DataBase Platform]GO/****** Object:  User [SqlServer DataBase Platform_ADM_User1]    Script Date: 4/1/2011 01:41:13 ******/CREATE USER [SqlServer DataBase Platform_ADM_User1] FOR LOGIN [SqlServer DataBase Platform]GO/****** Object:  Table [MyDB].[Table1]    Script Date: 4/1/2011 01:41 [rest of string was truncated]&quot;;.
        /// </summary>
		internal static string SymmetricKeyGrants2005 {
			get {
				return ResourceManager.GetString("SymmetricKeyGrants2005", resourceCulture);
			}
		}
		
        /// <summary>
        ///   Looks up a localized string similar to USE Adventureworks GO     SELECT     sys.symmetric_keys.name     FROM     sys.database_principals,     sys.symmetric_keys     WHERE     sys.symmetric_keys.principal_id = sys.database_principals.principal_id.
        /// </summary>
		internal static string SymmetricKeyList2005 {
			get {
				return ResourceManager.GetString("SymmetricKeyList2005", resourceCulture);
			}
		}
		
        /// <summary>
        ///   Looks up a localized string similar to /****** Object:  Table [MyDB].[Table1]    Script Date: 4/1/2011 01:44:32 ******/CREATE TABLE [MyDB].[Table Encrypt]
        ///([CCNo] [char](16) NOT NULL)GO/****** Object:  SymmetricKey [SqlServer DataBase PlatformTEST1_ADM_SubKey]    Script Date: 4/1/2011 01:44:32 ******/CREATE SYMMETRIC KEY [SqlServer DataBase Platform_ADM_SubKey] WITH ALGORITHM = AES_256 ENCRYPTION BY  SYMMETRIC KEY [SqlServer DataBase Platform_ADM_EncKey]GO.
        /// </summary>
		internal static string SymmetricKeyProps2005 {
			get {
				return ResourceManager.GetString("SymmetricKeyProps2005", resourceCulture);
			}
		}
	}
}
