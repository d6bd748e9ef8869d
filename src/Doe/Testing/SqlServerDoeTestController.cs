/*
 * Base SQL Server test controller built on schema compare. It creates SqlServerDoeTest instances
 * and their options editor, and checks connections through the schema-model engine using the
 * test's condition. It casts each test to SqlServerDoeTest before passing it to a subclass's
 * FillStepsInternal.
 */
using Quest.Toad.Doe.Testing;
using Quest.Toad.Processing.Callbacks;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common.SchemaModel;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Testing {
	internal abstract class SqlServerDoeTestController : DoeTestControllerBasedOnSchemaCompare {
		public override bool CheckConnection(DoeTest test, Db.IConnection connection) {
			// The cast assumes the test came from CreateTestInternal.
			return SchemaModelEngine.Instance.CheckConnection(connection, ((SqlServerDoeTest)test).Options.Condition);
		}

		protected sealed override DoeTest CreateTestInternal() {
			return new SqlServerDoeTest();
		}

		public override DoeTestOptionsEditor CreateTestOptionsEditor() {
			return new SqlServerDoeTestOptionsEditor();
		}

		protected sealed override void FillSteps(ICallBack callback, IDoeFormTesting form, DoeTest test) {
			SqlServerDoeTest sqlServerDoeTest = (SqlServerDoeTest)test;
			FillStepsInternal(callback, form, sqlServerDoeTest);
		}

		protected abstract void FillStepsInternal(ICallBack callback, IDoeFormTesting form, SqlServerDoeTest test);
	}
}
