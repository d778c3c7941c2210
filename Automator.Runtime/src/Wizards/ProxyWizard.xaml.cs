/*
 * A dialog that collects proxy settings through a wizard control and returns them as a WebProxy.
 * Cancel closes it with DialogResult false. Finish first runs wizard_Finished, which builds the
 * proxy from the fields, and then closes with DialogResult true. Result returns that proxy only
 * when it has a host, and the second constructor fills the fields from an existing proxy.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Net;
   
namespace Automator.Runtime.Wizards
{
    public partial class ProxyWizard : Window
    {
        /// <summary>
        /// Starts with no address, so Result stays null unless Finish builds a new proxy.
        /// </summary>
        private WebProxy proxy = new WebProxy();
        public ProxyWizard()
        {
            InitializeComponent();
            wizard.Cancelled += new RoutedEventHandler((a, e) => { this.DialogResult = false; this.Close(); });
            // Registered before the closing handler so that the proxy is built before the dialog
            // closes.
            wizard.Finished += new RoutedEventHandler(wizard_Finished);
            wizard.Finished += new RoutedEventHandler((a, e) => { this.DialogResult = true; this.Close(); });

            // Matches the enabled state of the user and password fields to the checkbox's initial
            // value.
            this.ChkAuth_Click(null, new RoutedEventArgs());
        }

        void wizard_Finished(object sender, RoutedEventArgs e)
        {
            ushort port;
            // The proxy keeps its empty default here, so Result returns null.
            if (String.IsNullOrEmpty(this.edtHost.Text)) return; // no host: no proxy
            if (!UInt16.TryParse(this.edtPort.Text, out port))
            {
                MessageBox.Show(this, "The proxy port must be a number from 0 to 65535", "Proxy", MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = true; // keeps the wizard open
                return;
            }
            // For example, a host h and port text "8080" give a proxy whose Address has host h and
            // port 8080.
            proxy = new WebProxy(this.edtHost.Text, port);
            proxy.BypassProxyOnLocal = this.chkBypass.IsChecked.Value;
            // Credentials are attached only when authentication is checked; otherwise the proxy
            // has none.
            if (this.chkAuth.IsChecked.Value) proxy.Credentials = new NetworkCredential(this.edtUsername.Text, this.edtPassword.Password);
        }
        public WebProxy Result
        {
            get
            {
                if (proxy.Address != null && !String.IsNullOrEmpty(proxy.Address.Host)) return proxy;
                return null;
            }
        }
        /// <summary>
        /// Chains to the default constructor first so the controls and handlers exist before the
        /// fields are set. A null value leaves the fields empty.
        /// </summary>
        public ProxyWizard(WebProxy value) : this()
        {
            if (value != null)
            {
                this.edtHost.Text = value.Address.Host;
                this.edtPort.Text = value.Address.Port.ToString();
                this.chkBypass.IsChecked = value.BypassProxyOnLocal;
                if (value.Credentials != null)
                {
                    // Asks the stored credentials for a Basic login at a fixed probe address. When
                    // one comes back, the authentication box is checked and filled.
                    NetworkCredential credentials = value.Credentials.GetCredential(new Uri("http://www.ru"), "Basic");
                    if (credentials != null)
                    {
                        this.chkAuth.IsChecked = true;
                        // Setting IsChecked in code does not raise Click, so the handler is called
                        // directly to enable the user and password fields.
                        this.ChkAuth_Click(null, new RoutedEventArgs());
                        this.edtUsername.Text = credentials.UserName;
                        this.edtPassword.Password = credentials.Password;
                    }
                }
            }
        }
        private void ChkAuth_Click(object sender, RoutedEventArgs e)
        {
            this.edtUsername.IsEnabled = this.chkAuth.IsChecked.Value;
            this.edtPassword.IsEnabled = this.chkAuth.IsChecked.Value;
        }
        /// <summary>
        /// Fills host and port from the system proxy that applies to a fixed probe address.
        /// </summary>
        private void BtnDefaultProxy_Click(object sender, RoutedEventArgs e)
        {
            Uri destination = new Uri("http://www.ru");
            Uri proxyUri = WebRequest.GetSystemWebProxy().GetProxy(destination);
            // with no system proxy the destination itself comes back
            this.edtHost.Text = proxyUri.Equals(destination) ? String.Empty : proxyUri.Host;
            this.edtPort.Text = proxyUri.Equals(destination) ? String.Empty : proxyUri.Port.ToString();
        }
    }
}
