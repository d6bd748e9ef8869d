using System;
using System.ComponentModel;
using System.Globalization;

namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes
{
    /// <summary>
    /// Edits a TCP address of a route in the form TCP://host:port, where the host is given either
    /// as an IP address or as a DNS name.
    /// </summary>
    public partial class TCPIPAddress : Quest.Toad.Controls.BaseUserControl
    {
        private const string Prefix = "TCP://";

        /// <summary>
        /// Set while the editors are filled from a property, so their change handlers don't write
        /// back half-set values.
        /// </summary>
        private bool _updating;

        public TCPIPAddress()
        {
            InitializeComponent();
            UpdateEnabled();
        }

        /// <summary>
        /// True when the host is an IP address, false when it is a DNS name.
        /// </summary>
        [DefaultValue(false)]
        public bool IsIPAddress
        {
            get { return ceIPAddress.Checked; }
            set
            {
                _updating = true;
                ceIPAddress.Checked = value;
                ceDNSName.Checked = !value;
                _updating = false;
                UpdateEnabled();
            }
        }

        /// <summary>
        /// The host as an IP address.
        /// </summary>
        public string IPAddress
        {
            get { return teIPAddress.Text; }
            set { teIPAddress.Text = value; }
        }

        /// <summary>
        /// The host as a DNS name.
        /// </summary>
        public string DNSName
        {
            get { return teDNSName.Text; }
            set { teDNSName.Text = value; }
        }

        /// <summary>
        /// The port; the Service Broker default is 4022.
        /// </summary>
        [DefaultValue(4022)]
        public int Port
        {
            get { return Convert.ToInt32(sePort.EditValue, CultureInfo.InvariantCulture); }
            set { sePort.EditValue = Convert.ToDecimal(value); }
        }

        /// <summary>
        /// The whole address, TCP://host:port. Setting it splits the text into host and port; a
        /// host of four dot-separated numbers is taken as an IP address.
        /// </summary>
        public string Address
        {
            get
            {
                string host = IsIPAddress ? IPAddress : DNSName;
                return Prefix + (host ?? string.Empty).Trim() + ":" + Port.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                string text = (value ?? string.Empty).Trim();
                if (text.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(Prefix.Length);
                }

                string host = text;
                int colon = text.LastIndexOf(':');
                if (colon >= 0)
                {
                    host = text.Substring(0, colon);
                    int port;
                    if (int.TryParse(text.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    {
                        Port = port;
                    }
                }

                if (IsIP(host))
                {
                    IPAddress = host;
                    IsIPAddress = true;
                }
                else
                {
                    DNSName = host;
                    IsIPAddress = false;
                }
            }
        }

        private static bool IsIP(string host)
        {
            string[] parts = host.Split('.');
            if (parts.Length != 4)
            {
                return false;
            }
            foreach (string part in parts)
            {
                byte b;
                if (!byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out b))
                {
                    return false;
                }
            }
            return true;
        }

        private void UpdateEnabled()
        {
            teIPAddress.Enabled = ceIPAddress.Checked;
            teDNSName.Enabled = !ceIPAddress.Checked;
        }

        private void HostKindCheckedChanged(object sender, EventArgs e)
        {
            if (_updating)
            {
                return;
            }
            UpdateEnabled();
        }
    }
}
