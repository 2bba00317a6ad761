using System.Windows;
using System.Windows.Threading;

namespace AlriRex
{
    /// <summary>
    /// The program: it opens the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Lets the dispatcher process everything pending, so the window stays responsive while
        /// the UI thread waits.
        /// </summary>
        public static void DoEvents()
        {
            Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        /// <summary>
        /// Ends the file monitor thread with the program.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            VELVETRAConfigData.Obj.IsAppClosing = true;
            base.OnExit(e);
        }
    }
}
