using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// An application that takes the command line of its later starts.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Lets only the first process of an application run. A later start sends its command line
    /// over a named pipe to the first process, which hands it to the application on its UI thread.
    /// </summary>
    public static class SingleInstance<TApplication>
        where TApplication : Application, ISingleInstanceApp
    {
        private const int CONNECT_TIMEOUT_MILLISECONDS = 5000;

        private static readonly object s_lock = new object();
        private static Mutex s_singleInstanceMutex;
        private static string s_channelName;
        private static Dispatcher s_dispatcher;
        private static NamedPipeServerStream s_server;

        /// <summary>
        /// Returns true in the first process, which then listens for later starts; a later start
        /// sends its arguments to the first process and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            bool firstInstance;
            string applicationIdentifier = uniqueName + Environment.UserName;

            s_channelName = applicationIdentifier + ":SingleInstanceChannel";
            s_singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);

            if (firstInstance)
            {
                // The application is created on this thread, so its dispatcher is this one.
                s_dispatcher = Dispatcher.CurrentDispatcher;
                Listen();
            }
            else
            {
                SignalFirstInstance(NativeMethods.CommandLineToArgvW(Environment.CommandLine));
            }

            return firstInstance;
        }

        /// <summary>
        /// Stops listening for later starts and releases the mutex.
        /// </summary>
        public static void Cleanup()
        {
            lock (s_lock)
            {
                s_channelName = null;
                if (s_server != null)
                {
                    s_server.Dispose();
                    s_server = null;
                }
            }

            if (s_singleInstanceMutex != null)
            {
                s_singleInstanceMutex.ReleaseMutex();
                s_singleInstanceMutex.Close();
                s_singleInstanceMutex = null;
            }
        }

        private static void Listen()
        {
            lock (s_lock)
            {
                if (s_channelName == null)
                {
                    return;
                }

                s_server = new NamedPipeServerStream(s_channelName, PipeDirection.In, 1,
                                                     PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                s_server.BeginWaitForConnection(OnConnection, s_server);
            }
        }

        private static void OnConnection(IAsyncResult result)
        {
            NamedPipeServerStream server = (NamedPipeServerStream)result.AsyncState;
            List<string> args = new List<string>();

            try
            {
                server.EndWaitForConnection(result);
                using (BinaryReader reader = new BinaryReader(server))
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        args.Add(reader.ReadString());
                    }
                }
            }
            catch (IOException)
            {
                // A start that broke off: its arguments are dropped.
            }
            catch (ObjectDisposedException)
            {
                // Cleanup has closed the pipe, and Listen opens no other.
            }

            server.Dispose();
            Listen();

            if (args.Count > 0)
            {
                s_dispatcher.BeginInvoke(new Action(() =>
                    ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
            }
        }

        private static void SignalFirstInstance(IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", s_channelName, PipeDirection.Out))
                {
                    client.Connect(CONNECT_TIMEOUT_MILLISECONDS);
                    using (BinaryWriter writer = new BinaryWriter(client))
                    {
                        writer.Write(args.Count);
                        foreach (string arg in args)
                        {
                            writer.Write(arg);
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                // The first process doesn't answer: this start exits all the same.
            }
            catch (IOException)
            {
            }
        }
    }
}
