/*
 * Replaces Tuskony.exe with a freshly downloaded copy, starts it and closes. The form's Load
 * handler runs the whole sequence. With no network, or on any download or file error, it shows a
 * message box and exits without starting anything.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.IO;

namespace RaldaTec
{
    public partial class f_Startup : Form
    {
        /// <summary>
        /// The TuskonyEXEURL environment variable, if set, overrides the built-in address; it is
        /// read once, when the class is first used.
        /// </summary>
        static readonly string TuskonyEXEURL = Environment.GetEnvironmentVariable("TuskonyEXEURL") ?? "https://updates.example/latest/Tuskony.exe";
        public f_Startup()
        {
            InitializeComponent();
        }

        private void f_Startup_Load(object sender, EventArgs e)
        {
            Console.WriteLine("Updater launched");

            // Check internet connection
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                Console.WriteLine("No internet connection found.");
                MessageBox.Show("No network connection deteced.", "No internet", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
                return;
            }

            // Download Tuskony.exe
            Console.WriteLine($"Downloading Tuskony.exe from '{TuskonyEXEURL}'");
            WebClient wc = new WebClient();
            try
            {
                // Downloading under a temporary name first means a failed download leaves any
                // existing Tuskony.exe in place; relative names resolve against the current
                // working directory.
                wc.DownloadFile(TuskonyEXEURL, "Tuskony_tmp.exe");
                Console.WriteLine("Downlaoded.");
                // Delete old Tuskony.exe
                if (File.Exists("Tuskony.exe"))
                {
                    Console.WriteLine("Deleting old Tuskony.exe");
                    // File.Move throws when the destination already exists, so the old copy must
                    // be removed first.
                    File.Delete("Tuskony.exe");
                }
                // Rename Tuskony_tmp.exe to Tuskony.exe
                Console.WriteLine("Renaming temporary file");
                File.Move("Tuskony_tmp.exe", "Tuskony.exe");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Update failed: {ex.Message}");
                MessageBox.Show($"Tuskony could not be updated: {ex.Message}", "Update failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
                return;
            }
            // Launch Tuskony.exe
            Console.WriteLine("Loading Tuskony.exe");
            Process.Start("Tuskony.exe");
            // Close updater
            Application.Exit();
        }
    }
}
