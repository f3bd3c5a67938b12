using System;
using System.Windows.Forms;

namespace RaldaTec
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard and dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new f_Startup());
        }
    }
}
