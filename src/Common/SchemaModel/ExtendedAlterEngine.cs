/*
 * Reaches the schema-compare plugin assembly through reflection. The static constructor loads the
 * assembly through the global loader and looks up the engine type, its parameterless constructor
 * and two methods by exact signature. It then creates the single shared Instance, and each
 * instance method forwards its arguments to the plugin object in _engine via MethodInfo.Invoke. If
 * the loader returns null, the static constructor throws, so every use of the class fails with
 * TypeInitializationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Common.SchemaModel {
    /// <summary>
    /// User to access "Quest.Schema.MSSQL.ComparePlugin.dll" functions and classes using reflection
    /// </summary>
    // Singleton
    [SuppressMessage( "Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Quest.Toad.SqlServer.Common.SchemaModel.ExtendedAlterEngine.CreateExtendedAlter(Quest.Toad.SqlServer.Doe.Tables.TableProperties,Quest.Toad.SqlServer.Doe.Tables.TableProperties)" )]
    internal sealed class ExtendedAlterEngine {
        private const string DllName = "Quest.Schema.MSSQL.ComparePlugin.dll";
        /// <summary>
        /// Looked up once in the static constructor and reused by the private constructor.
        /// </summary>
        private static readonly ConstructorInfo EngineTypeConstructor;
        /// <summary>
        /// Matched by exact parameter types (TableProperties, TableProperties, ColumnsIndexer);
        /// Type.GetMethod returns null when no public overload matches.
        /// </summary>
        private static readonly MethodInfo createExtendedAlterMethod;

        private static readonly MethodInfo createBaseSnapshotMethod;
        public static readonly ExtendedAlterEngine Instance;
        /// <summary>
        /// Plugin engine object built by reflection; it is typed as object because its type is only
        /// known at run time.
        /// </summary>
        private readonly object _engine;

        static ExtendedAlterEngine() {
            Assembly assembly = Global.AssemblyLoader.GetAssembly( DllName, true );
            if ( assembly == null )
                throw new FileNotFoundException( "Schema Compare module not found", DllName );
            Type type = assembly.GetType( "Quest.Schema.MSSQL.ComparePlugin.ExtendedAlter.ExtendedAlterEngine" );
            EngineTypeConstructor = type.GetConstructor( Type.EmptyTypes );
            createExtendedAlterMethod = type.GetMethod( "CreateExtendedAlter",
                                                        new Type[] {
                                                            typeof( TableProperties ), typeof( TableProperties ),
                                                            typeof( ColumnsIndexer )
                                                        } );
            createBaseSnapshotMethod     = type.GetMethod("CreateBaseSnapshot", new Type[] { typeof(TableProperties) });
            // Created last, after every reflection member is assigned, because the private
            // constructor calls EngineTypeConstructor.
            Instance = new ExtendedAlterEngine();
        }
        private ExtendedAlterEngine()
        {
            _engine = EngineTypeConstructor.Invoke( null );
        }

        public IExtendedAlterTable CreateExtendedAlter(
            TableProperties newTableProperties, TableProperties originalTableProperties, ColumnsIndexer columnsIndexer ) {
            // Arguments are passed by position in the order new, original, indexer. Exceptions
            // thrown inside the plugin arrive wrapped in TargetInvocationException. A result of
            // another type fails the cast with InvalidCastException.
            return (IExtendedAlterTable)createExtendedAlterMethod.Invoke( _engine,
                new object[] {
                    newTableProperties, originalTableProperties, columnsIndexer
                } );
        }


        internal object CreateBaseSnapshot(TableProperties tableProp)
        {
            // Returns the plugin's snapshot untyped, so callers must know its run-time type.
            return  createBaseSnapshotMethod.Invoke(_engine, new object[] { tableProp });
        }
    }
}
