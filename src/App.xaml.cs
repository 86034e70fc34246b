/*
 * Startup handler creates the main editor window and shows it when the WPF application starts.
 */
using System.Windows;

namespace PolygonEditor
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            window.Show();
        }
    }
}
