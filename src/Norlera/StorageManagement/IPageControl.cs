/*
 * Contract for a page that receives its connection through Init and can then be refreshed,
 * printed, previewed or cleared. Its flags report refresh readiness, a pending refresh and whether
 * it is initialized.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;

using System.Drawing.Printing;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
	public interface IPageControl
	{
		IConnection Connection{get;}

		void Init(IConnection connection);

		void DoRefresh();

		bool CanRefresh{get;}

		void Print();

		void ShowPrintPreview();

		bool WaitingForRefresh{get;}

		bool Initialized{get;}

		void Clear();
	}
}
