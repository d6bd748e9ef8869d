/*
 * Wraps a compare engine that is loaded at run time from a separate assembly and reached only
 * through reflection. The static constructor loads the assembly and finds the engine type's
 * parameterless constructor. It also looks up four engine methods by exact parameter signature,
 * then builds the single shared Instance, whose constructor creates one engine object held in
 * _engine. The instance methods pass their arguments as an object array to the matching cached
 * MethodInfo on that object and cast what it returns.
 */
namespace Quest.Toad.SqlServer.Common.SchemaModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    using Quest.Toad.Db;
    using Quest.Toad.Processing.Callbacks;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    /// <summary>
    /// Schema model engine instance
    /// </summary>
    internal sealed class SchemaModelEngine
    {
        #region Private Variables

        /// <summary>
        /// This name is passed to the global assembly loader. If the loader yields null, the static
        /// constructor throws, so the first access to this class fails with a
        /// TypeInitializationException wrapping a FileNotFoundException.
        /// </summary>
        private const string DllName = "Quest.Schema.Common.ComparePlugin.dll";
        public static readonly SchemaModelEngine Instance;
        private static readonly ConstructorInfo EngineTypeConstructor;
        private static readonly MethodInfo getScriptsMethod;
        private static readonly MethodInfo getDDLScriptWithDependsMethod;
        private static readonly MethodInfo viewChangesMethod;
        private static readonly MethodInfo checkConnectionMethod;
        private readonly object _engine;

        #endregion

        #region Constructor

        static SchemaModelEngine()
        {
            Assembly wSchemaAssembly = Global.AssemblyLoader.GetAssembly(DllName, true);
            if (wSchemaAssembly == null)
            {
                throw new FileNotFoundException("Schema Compare module not found", DllName);
            }

            Type wEngineType = wSchemaAssembly.GetType("Quest.Schema.Common.ComparePlugin.SchemaModelEngine");
            EngineTypeConstructor = wEngineType.GetConstructor(new Type[] { });
            // Each lookup must match the engine's parameter types exactly, because GetMethod
            // returns null for a signature that differs.
            getScriptsMethod = wEngineType.GetMethod("GetScripts", new Type[] { typeof(IList<ITrl>) });
            getDDLScriptWithDependsMethod = wEngineType.GetMethod("GetDDLScriptWithDepends", new Type[] { typeof(ICallBack), typeof(IConnection), typeof(string), typeof(bool), typeof(ITrl[]) });
            viewChangesMethod = wEngineType.GetMethod("ViewChanges", new Type[] { typeof(ICallBack), typeof(IConnection), typeof(string), typeof(string) });
            checkConnectionMethod = wEngineType.GetMethod("CheckConnection", new Type[] { typeof(IConnection), typeof(string) });
            // Instance is created last, after every MethodInfo is assigned, because its
            // constructor invokes EngineTypeConstructor.
            Instance = new SchemaModelEngine();
        }

        private SchemaModelEngine()
        {
            this._engine = EngineTypeConstructor.Invoke(new object[] { });
        }
        #endregion

        internal IDictionary<ITrl, string> GetScripts(IList<ITrl> trls)
        {
            // Exceptions raised inside the engine reach callers wrapped in
            // TargetInvocationException, as with any MethodInfo.Invoke call.
            return (IDictionary<ITrl, string>)getScriptsMethod.Invoke(_engine, new object[] { trls });
        }

        public string GetDDLScriptWithDepends(ICallBack callback, IConnection connection, string changeScript, bool isCreate, params ITrl[] selectedObjects)
        {
            // selectedObjects is passed as one ITrl[] element, matching the array parameter of the
            // looked-up engine method.
            return (string)getDDLScriptWithDependsMethod.Invoke(_engine, new object[] { callback, connection, changeScript, isCreate, selectedObjects });
        }

        public void ViewChanges(IConnection connection, string baseScript, string changeScript)
        {
            // Supplies a fresh CallBack so that the checking overload below never receives null
            // from this path.
            ViewChanges(new CallBack(), connection, baseScript, changeScript);
        }

        public void ViewChanges(ICallBack callback, IConnection connection, string baseScript, string changeScript)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }
            viewChangesMethod.Invoke(_engine, new object[] { callback, connection, baseScript, changeScript });
        }

        /// <summary>
        /// Asks the compare module whether the connection meets the condition (a database option
        /// check); the condition is passed through unchanged.
        /// </summary>
        public bool CheckConnection(IConnection connection, string condition)
        {
            return (bool)checkConnectionMethod.Invoke(_engine, new object[] { connection, condition });
        }
    }
}
