/*
 * Starts the WPF application only when SingleInstance<App>.InitializeAsFirstInstance accepts the
 * Unique key, runs it, and calls Cleanup once Run returns; otherwise Main exits without creating a
 * window. The ISingleInstanceApp callback SignalExternalCommandLineArgs ignores its arguments and
 * returns true.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Microsoft.Shell;
using System.Management;
using System.Collections.Generic;

namespace OnOffCharge2
{
    public partial class App : Application, ISingleInstanceApp
    {
        private const string Unique = "On_Off Charge 2";

        [STAThread]
        static public void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();
                SingleInstance<App>.Cleanup();
            }
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // handle command line arguments of second instance
            return true;
        }
    }
}
