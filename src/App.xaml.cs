using System.Windows;

// log4net reads the file appender from log4net.config beside the executable.
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]

namespace CustomDesktop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
