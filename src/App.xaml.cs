using System.Windows;

namespace L08.WPFWindow
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
