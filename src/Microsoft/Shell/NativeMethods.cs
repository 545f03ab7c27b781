/*
 * Splits a command-line string into arguments by calling CommandLineToArgvW from shell32. Each
 * returned wide string is copied into a managed array. The native block is released with LocalFree
 * in a finally, so it is freed on success and on failure alike.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        /// <summary>
        /// Takes a command line string and turns it in to a string array, exactly the same as Main methods args param.
        /// </summary>
        /// <param name="cmdLine"></param>
        /// <returns></returns>
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs = 0;

                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                // A zero pointer means the split failed. The exception leaves through the finally,
                // which then passes zero to LocalFree.
                if (argv == IntPtr.Zero)
                {
                    throw new System.ComponentModel.Win32Exception();
                }
                string[] result = new string[numArgs];

                for (int i = 0; i < numArgs; i++)
                {
                    // argv is an array of pointers, so entry i sits at i times the pointer size;
                    // in a 64-bit process, entry 2 is read at offset 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                _LocalFree(argv);
            }
        }
    }
}
