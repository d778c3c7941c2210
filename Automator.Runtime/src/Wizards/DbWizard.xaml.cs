/*
 * A dialog that gathers SQL Server connection settings in a wizard and copies them into one shared
 * SqlConnectionStringBuilder when the summary page is entered. Because the builder is only filled
 * there, Result, the test button and the schema button all see the values from the last visit to
 * that page. Finishing the wizard sets DialogResult to true and cancelling sets it to false.
 * Callers then read Result, which stays null until a server name has been entered.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using Microsoft.Windows.Controls;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace Automator.Runtime.Wizards
{
    /// <summary>
    /// Interaction logic for DbWizard.xaml
    /// </summary>
    public partial class DbWizard : Window
    {
        public DbWizard()
        {
            InitializeComponent();
            wizard.Cancelled += (a,e) => { DialogResult = false; Close(); };  
            wizard.Finished += (a,e) => {  DialogResult = true; Close(); };
            wizard.CurrentPageChanged += wizard_CurrentPageChanged;
            // Sets the login and password boxes to match the default authentication choice, since
            // no click has happened yet.
            DbRadioButton_Click(null, new RoutedEventArgs());
        }

        /// <summary>
        /// Prefills the fields from an existing builder. A null value keeps the defaults set by the
        /// parameterless constructor.
        /// </summary>
        public DbWizard(SqlConnectionStringBuilder value) : this()
        {
            if (value != null)
            {
                edtDbServer.Text = value.DataSource;
                edtDbCatalog.Text = value.InitialCatalog;

                rbDbWindows.IsChecked = value.IntegratedSecurity;
                rbDbSqlServer.IsChecked = !value.IntegratedSecurity;

                edtDbLogin.Text = value.UserID;
                edtDbPassword.Password = value.Password;
                // Applies the enablement again, because setting IsChecked in code does not raise
                // Click.
                DbRadioButton_Click(null, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Shared by the summary page, Result and both buttons. It is only written when pgSummary
        /// becomes current.
        /// </summary>
        private SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder(); 

        private void wizard_CurrentPageChanged(object sender, AvalonWizard.CurrentPageChangedEventArgs e)
        {
            e.Handled = true;
            // Only the summary page copies the inputs. An empty server name leaves the connection
            // string box as it was.
            if (((FrameworkElement)e.NewPage).Name.Equals("pgSummary"))
            {
                connBuilder.ApplicationName = "Automator";
                connBuilder.DataSource = edtDbServer.Text;
                connBuilder.InitialCatalog = edtDbCatalog.Text;
                connBuilder.IntegratedSecurity = rbDbWindows.IsChecked.Value;
                connBuilder.UserID = edtDbLogin.Text;
                connBuilder.Password = edtDbPassword.Password;
                if (!string.IsNullOrEmpty(connBuilder.DataSource))
                    edtConnString.Text = connBuilder.ConnectionString;
            }
        }

        public SqlConnectionStringBuilder Result
        {
            // Stays null while no server name has reached the builder, so callers can tell that
            // nothing was configured.
            get { return !string.IsNullOrEmpty(connBuilder.DataSource) ? connBuilder : null; }
        }

        /// <summary>
        /// Lets the caller show or hide the create-schema button.
        /// </summary>
        public Visibility CreateSchemaVisibility
        {
            get { return btnCreateSchema.Visibility; }
            set { btnCreateSchema.Visibility = value; }
        }

        private void DbRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Login and password can be edited only when SQL Server authentication is chosen.
            edtDbLogin.IsEnabled = rbDbSqlServer.IsChecked.Value;
            edtDbPassword.IsEnabled = rbDbSqlServer.IsChecked.Value;
        }

        private void BtnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            // Returns silently until the summary page has stored a server. Past this check Result
            // is not null.
            if (string.IsNullOrEmpty(connBuilder.DataSource)) return;
            using (SqlConnection conn = new SqlConnection(Result.ConnectionString))
            {
                try
                {
                    conn.Open();
                    MessageBox.Show(this, "Test successful", "Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Connection", MessageBoxButton.OK, MessageBoxImage.Error);                    
                }
            }
        }

        /// <summary>
        /// Runs the whole embedded schema script as one command over a new connection. Any failure,
        /// including a missing resource, is shown in a message box.
        /// </summary>
        private void BtnCreateSchema_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(connBuilder.DataSource)) return;
            try
            {
                using (SqlConnection conn = new SqlConnection(Result.ConnectionString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = conn;
                        Uri uri = new Uri("/Automator.Runtime;component/Resources/schema.sql", UriKind.Relative);
                        var resource = Application.GetResourceStream(uri);
                        // Rewinds the resource stream so the full script is read.
                        resource.Stream.Position = 0;
                        using (TextReader reader = new StreamReader(resource.Stream))
                            cmd.CommandText = reader.ReadToEnd();                        
                        cmd.ExecuteNonQuery();                       
                        MessageBox.Show(this, "Schema created", "Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Connection", MessageBoxButton.OK, MessageBoxImage.Error);                    
             
            }
        }
    }
}
