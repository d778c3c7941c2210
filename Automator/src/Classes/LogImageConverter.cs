/*
 * Turns a LogMessageType into the icon shown beside a log entry by building a pack URI to a
 * resource in the Automator assembly. Unknown enum values get the info icon, and any other kind of
 * value gives null, so no image is shown.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Automator.Runtime;

namespace Automator.Classes
{
public class LogImageConverter : IValueConverter
{
 public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
 if (value is LogMessageType)
{
 string src;
 switch ((LogMessageType) value)
{
 case LogMessageType.Error:
  src = "resources/error.png";
  break;
 case LogMessageType.Info:
  src = "Resources/info.png";
  break;
 case LogMessageType.Warning:
  src = "Resources/warning.png";
  break;
 case LogMessageType.Application:
  src = "Resources/application.png";
  break;
 case LogMessageType.Ok:
  src = "Resources/ok.png";
  break;
 case LogMessageType.Run:
  src = "Resources/run.png";
  break;
 default:
  src = "Resources/info.png";
  break;
}

 return new BitmapImage(new Uri("/Automator;component/" + src, UriKind.RelativeOrAbsolute));
}
 return null;
}

 public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
 // Binding is one-way only, and converting an image back is rejected.
 throw new NotSupportedException();
}
}
}
