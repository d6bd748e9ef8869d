/*
 * Read-only view of a database's Service Broker transmission queue, built on the shared Service
 * Broker object control. It supplies the queue's Trl and an icon, hides the first toolbar and
 * makes the alter action do nothing.
 */
using System.Windows.Forms;
using Quest.Toad.Gui;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.ServiceBroker;
using Quest.Toad.Db;
using DevExpress.XtraBars;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.TransmissionQueue
{
    /// <summary>
    /// Control showing the service broker transmission queue.
    /// </summary>
    public class ServiceBrokerTransmissionQueueControl : ServiceBrokerBaseObjectControl
    {
        /// <summary>
        /// Left empty, so the alter action has no effect for the transmission queue.
        /// </summary>
        protected override void AlterObjectClicked()
        {
        }

        /// <summary>
        /// Hides the first toolbar instead of adding links to it.
        /// </summary>
        protected override void AddBarLinks()
        {
            //no alter/create options
            this.barManager.Bars[0].Visible = false;
        }

        protected override SqlTrl GetTrl( IConnection connection, string databaseName )
        {
            // The Trl is looked up for the given connection and database name.
            return ServiceBrokerTransmissionQueueTrl.GetTrl( connection, databaseName );
        }

        internal override int ObjectIcon
        {
            get
            {
                // Returns a fixed icon index.
                return 0x343;
            }
        }
    }
}
