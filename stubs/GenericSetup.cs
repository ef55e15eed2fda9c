// Stand-in for WixSharp's GenericSetup, which no package registry here serves. It reads the
// MSI's ProductVersion with Debian's msiinfo (msitools); Windows Installer does not exist on these
// machines, so in its place each install or repair request is appended to LogFile.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace WixSharp.UI
{
    public class GenericSetup : INotifyPropertyChanged
    {
        bool isRunning;

        public GenericSetup(string msiFile, bool enableLoging = true)
        {
            MsiFile = msiFile;
            LogFile = enableLoging ? msiFile + ".log" : null;
            ProductVersion = ReadProperty("ProductVersion");
        }

        //--------------------------------------------------------------------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;

        public string MsiFile { get; }

        public string LogFile { get; }

        public string ProductVersion { get; }

        public bool IsRunning
        {
            get => isRunning;
            set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        //--------------------------------------------------------------------------------------------------------------

        public void StartInstall(string arguments)
        {
            Run("install", arguments);
        }

        public void StartRepair(string arguments)
        {
            Run("repair", arguments);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //--------------------------------------------------------------------------------------------------------------

        void Run(string action, string arguments)
        {
            IsRunning = true;
            if (LogFile != null)
                File.AppendAllText(LogFile, $"{action} \"{MsiFile}\" {arguments}\n");
            IsRunning = false;
        }

        /// <summary>
        /// Reads one row of the MSI's Property table, as exported by `msiinfo export msi Property`:
        /// three header lines, then one tab-separated name and value a line.
        /// </summary>
        string ReadProperty(string name)
        {
            var info = new ProcessStartInfo("msiinfo", $"export \"{MsiFile}\" Property")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using (var process = Process.Start(info))
            {
                string line, value = null;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    var cells = line.Split('\t');
                    if (cells.Length == 2 && cells[0] == name)
                        value = cells[1];
                }
                process.WaitForExit();
                return value;
            }
        }
    }
}
