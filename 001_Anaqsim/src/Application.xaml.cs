using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows;
using VectorDraw.Professional.vdPrimaries;

namespace Anaqsim
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
        }

        /// <summary>Opens the main window with the command-line arguments; the window shows itself.</summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new Window1(e.Args);
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Shows the full exception text, including the stack trace, in a message box for any
            // exception the dispatcher does not handle.
            Exception myEx = e.Exception;
            string myMsg = myEx.ToString();
            // Setting Handled stops WPF from ending the process, so the user can keep working
            // after the message box is closed.
            MessageBox.Show(myMsg);

            // Prevent default unhandled exception processing
            e.Handled = true;
        }
    }
}
