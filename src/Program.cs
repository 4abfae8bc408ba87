using System;
using System.Windows.Forms;

namespace WAMTest1
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {

            // Runs the game form on the UI thread until the form closes.
            Application.Run(new FormMain());
        }
    }
}
