/*
 * Fills the about dialog's tabs lazily, building each tab's contents the first time a selection
 * change finds it selected and still empty, then keeping them. The General tab gets the executing
 * assembly version and a text block of runtime, operating system and culture details, with the OS
 * name read through a WMI query. The Assemblies tab lists the referenced assemblies with their
 * version and file location.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Navigation;
using System.Reflection;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Controls;
using System.Management;

namespace Automator.Windows
{
/// <summary>
/// Interaction logic for AboutWindow.xaml
/// </summary>
public partial class AboutWindow : Window
{
 #region Region Constructor

 public AboutWindow()
{
 InitializeComponent();
}

 #endregion Region Constructor

 #region Region Methods

 private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
 {
  // Starting a process with the URI lets the shell open it in its default handler, and marking the
  // event handled stops further navigation.
  Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
  e.Handled = true;
 }

 private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
 {
  // SelectionChanged also bubbles up from the ListView inside the Assemblies tab, so the emptiness
  // checks stop each tab from being rebuilt on every row selection.
  if (tabControl.SelectedIndex == 0 && string.IsNullOrEmpty(edtMisc.Text))
   {
   var assembly = Assembly.GetExecutingAssembly();
   edtVersion.Text = assembly.GetName().Version.ToString();

   StringBuilder osName = new StringBuilder();
   // show os name using wmi
   object product;
   using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
   using (var coll = searcher.Get())
    {
    product = coll.OfType<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).First();
    }
   // Falls back to the platform enum name when the WMI Caption is null.
   osName.Append(product != null ? product.ToString() : Environment.OSVersion.Platform.ToString());
   if (!string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
    {
    osName.Append(" ");
    osName.Append(Environment.OSVersion.ServicePack);
    }

   // misc
   StringBuilder sb = new StringBuilder();
   sb.AppendLine(string.Format("Automator Version   : {0}", assembly.GetName().Version));
   sb.AppendLine(string.Format(".NET Version        : {0}", Environment.Version));
   sb.AppendLine(string.Format("Operating System    : {0}", osName.ToString()));
   sb.AppendLine(string.Format("OS Version          : {0}.{1}.{2}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Build));
   sb.AppendLine(string.Format("OS Architecture     : {0}", Environment.Is64BitOperatingSystem ? "x64" : "x86"));
   sb.AppendLine(string.Format("Current Culture     : {0} ({1})", CultureInfo.CurrentCulture.EnglishName, CultureInfo.CurrentCulture.ToString()));
   sb.AppendLine(string.Format("Current UI Language : {0}", Application.Current.MainWindow.Language.GetSpecificCulture().TwoLetterISOLanguageName));
   edtMisc.Text = sb.ToString();
  }
  else if (tabControl.SelectedIndex == 1 && gridVersions.ItemsSource == null)
   {
   var executingAssembly = Assembly.GetExecutingAssembly();
   var assemblies = executingAssembly.GetReferencedAssemblies().ToList();
   assemblies.Sort((x, y) => x.Name.CompareTo(y.Name));

   // The query is deferred, so Assembly.Load runs for each entry only when the ListView enumerates
   // it, loading any referenced assembly that is not yet loaded to read its path.
   var data = from a in assemblies.AsEnumerable()
       select new {Name = a.Name, Version = a.Version.ToString(), File = Assembly.Load(a).Location};

   gridVersions.ItemsSource = data;
  }
 }

 #endregion Region Methods
}
}
