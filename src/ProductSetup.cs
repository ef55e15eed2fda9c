/*
 * Holds a setup window's product choices as bindable flags and turns them into an MSI command
 * line. Each Install* setter stores its flag and raises change notifications for itself,
 * InstallUltimate and InstallAny, so bound controls refresh the derived values too. StartInstall
 * and StartRepair call GetFeatures, which maps the flags to feature names plus the designers each
 * product needs. They then pass ADDLOCAL to the GenericSetup base, and for a repair also REMOVE.
 * Other properties carry view state: whether the license or the installer is shown, whether setup
 * has finished, and download progress.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WixSharp.UI;

namespace Stimulsoft.Ultimate.Setup
{
    /// <summary>
    /// Extends GenericSetup, which supplies IsRunning, ProductVersion, OnPropertyChanged and the
    /// StartInstall and StartRepair overloads that take a command string.
    /// </summary>
    class ProductSetup : GenericSetup
    {
        /// <summary>
        /// Every feature name the package knows about. StartRepair lists for removal whichever of
        /// these GetFeatures did not pick, so a name left out of this list is never put in REMOVE.
        /// </summary>
        private List<string> features = new List<string>
        {
            FeatureCore, FeatureLibWeb, FeatureLibNet, FeatureLibWpf, FeatureLibJS, FeatureLibPHP,
            FeatureLibJava, FeatureLibFlex, FeatureLibDbsWeb, FeatureLibDbsJs, FeatureLibDbsWin, FeatureDesignerNET,
            FeatureDesignerWPF, FeatureDesignerJS, FeatureDesignerFlex
        };

        //--------------------------------------------------------------------------------------------------------------

        public string StimulsoftProductVersion
        {
            // Prefixes "20" to the base ProductVersion; for example, a ProductVersion of "23.1"
            // gives "2023.1".
            get => "20" + ProductVersion;
            // Assignments are accepted and discarded, so the value always comes from
            // ProductVersion.
            set { }
        }

        //--------------------------------------------------------------------------------------------------------------

        const string FeatureCore = "Core";
        /// <summary>
        /// Like FeatureCore above, each name goes verbatim into the ADDLOCAL and REMOVE lists, so
        /// it must equal the Id of a feature in the MSI package.
        /// </summary>
        const string FeatureLibWeb = "LibWeb";
        const string FeatureLibNet = "LibNet";
        const string FeatureLibWpf = "LibWpf";
        const string FeatureLibJS = "LibJS";
        const string FeatureLibPHP = "LibPHP";
        const string FeatureLibJava = "LibJava";
        const string FeatureLibFlex = "LibFlex";
        const string FeatureLibDbsWeb = "LibDbsWeb";
        const string FeatureLibDbsJs = "LibDbsJs";
        const string FeatureLibDbsWin = "LibDbsWin";
        const string FeatureDesignerNET = "DesignerNET";
        const string FeatureDesignerWPF = "DesignerWPF";
        const string FeatureDesignerJS = "DesignerJS";
        const string FeatureDesignerFlex = "DesignerFlex";


        /// <summary>
        /// Backing fields for the ten product flags. They all start false, so until the user picks
        /// something GetFeatures returns only its default features.
        /// </summary>
        bool installReportsNet = false;
        bool installReportsWeb = false;
        bool installReportsWpf = false;
        bool installReportsJS = false;
        bool installReportsPHP = false;
        bool installReportsJava = false;
        bool installReportsFlex = false;
        bool installDashboardsWin = false;
        bool installDashboardsWeb = false;
        bool installDashboardsJs = false;
        /// <summary>
        /// Starts false, so ShowInstaller is true at first.
        /// </summary>
        bool showLicense = false;
        bool isFinished = false;
        bool isDownloading = false;
        string downloadActionName;
        long downloadProgressTotal;
        long downloadProgressPosition;


        /// <summary>
        /// True only when all ten product flags are set; it has no field of its own.
        /// </summary>
        public bool InstallUltimate
        {
            get => InstallReportsNet && InstallReportsWeb && InstallReportsWpf && InstallReportsJS &&
                   InstallReportsPHP && InstallReportsJava && InstallReportsFlex &&
                   InstallDashboardsWeb && InstallDashboardsJs && InstallDashboardsWin;
            set
            {
                // The chained assignment runs the product setters from right to left, starting
                // with InstallReportsNet. Each setter raises its own notifications before the two
                // below are raised once more.
                InstallDashboardsJs = InstallDashboardsWin = InstallDashboardsWeb =
                    InstallReportsFlex = InstallReportsJava = InstallReportsPHP = InstallReportsJS =
                    InstallReportsWpf = InstallReportsWeb = InstallReportsNet = value;
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        /// <summary>
        /// Each product setter raises its own name plus InstallUltimate and InstallAny, because
        /// those getters read this flag. There is no equality check, so assigning the same value
        /// still notifies.
        /// </summary>
        public bool InstallReportsNet
        {
            get => installReportsNet;
            set
            {
                installReportsNet = value;
                OnPropertyChanged("InstallReportsNet");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsWeb
        {
            get => installReportsWeb;
            set
            {
                installReportsWeb = value;
                OnPropertyChanged("InstallReportsWeb");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsWpf
        {
            get => installReportsWpf;
            set
            {
                installReportsWpf = value;
                OnPropertyChanged("InstallReportsWpf");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsJS
        {
            get => installReportsJS;
            set
            {
                installReportsJS = value;
                OnPropertyChanged("InstallReportsJS");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsPHP
        {
            get => installReportsPHP;
            set
            {
                installReportsPHP = value;
                OnPropertyChanged("InstallReportsPHP");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsJava
        {
            get => installReportsJava;
            set
            {
                installReportsJava = value;
                OnPropertyChanged("InstallReportsJava");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallReportsFlex
        {
            get => installReportsFlex;
            set
            {
                installReportsFlex = value;
                OnPropertyChanged("InstallReportsFlex");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallDashboardsWin
        {
            get => installDashboardsWin;
            set
            {
                installDashboardsWin = value;
                OnPropertyChanged("InstallDashboardsWin");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallDashboardsWeb
        {
            get => installDashboardsWeb;
            set
            {
                installDashboardsWeb = value;
                OnPropertyChanged("InstallDashboardsWeb");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        public bool InstallDashboardsJs
        {
            get => installDashboardsJs;
            set
            {
                installDashboardsJs = value;
                OnPropertyChanged("InstallDashboardsJs");
                OnPropertyChanged("InstallUltimate");
                OnPropertyChanged("InstallAny");
            }
        }

        /// <summary>
        /// Computed on each get and has no setter, so bound views refresh it only through the
        /// notifications the product setters raise. It is true when at least one product flag is
        /// set.
        /// </summary>
        public bool InstallAny
        {
            get => InstallReportsFlex || InstallReportsJava || InstallReportsJS || InstallReportsPHP ||
                   InstallReportsNet || InstallReportsWpf || InstallReportsWeb ||
                   InstallDashboardsWeb || InstallDashboardsJs || InstallDashboardsWin ||
                   InstallUltimate;
        }

        /// <summary>
        /// Default heading text, kept until InstallationTitle is assigned.
        /// </summary>
        private string installationTitle = "Please select the products";

        public string InstallationTitle
        {
            get => installationTitle;
            set
            {
                installationTitle = value;
                OnPropertyChanged("InstallationTitle");
            }
        }

        public bool ShowLicense
        {
            get => showLicense;
            set
            {
                showLicense = value;
                OnPropertyChanged("ShowLicense");
                OnPropertyChanged("ShowInstaller");
            }
        }

        /// <summary>
        /// Always the inverse of ShowLicense. The setter writes through ShowLicense, which already
        /// raises both notifications.
        /// </summary>
        public bool ShowInstaller
        {
            get => !ShowLicense;
            set
            {
                ShowLicense = !value;
                OnPropertyChanged("ShowLicense");
                OnPropertyChanged("ShowInstaller");
            }
        }

        /// <summary>
        /// Always the inverse of IsFinished, and it is written through IsFinished in the same way.
        /// </summary>
        public bool IsNotFinished
        {
            get => !IsFinished;
            set
            {
                IsFinished = !value;
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsNotFinished");
            }
        }

        public bool IsFinished
        {
            get => isFinished;
            set
            {
                isFinished = value;
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsNotFinished");
            }
        }

        /// <summary>
        /// IsRunning comes from the base. This property has no setter, so it updates in views only
        /// through the notifications IsDownloading raises.
        /// </summary>
        public bool IsRunningOrDownloading => IsRunning || IsDownloading;

        /// <summary>
        /// Also raises the combined running-or-downloading names, since they depend on this flag.
        /// </summary>
        public bool IsDownloading
        {
            get => isDownloading;
            set
            {
                isDownloading = value;
                OnPropertyChanged("IsDownloading");
                OnPropertyChanged("IsRunningOrDownloading");
                OnPropertyChanged("IsNotRunningOrDownloading");
            }
        }

        public string DownloadActionName
        {
            get => downloadActionName;
            set
            {
                downloadActionName = value;
                OnPropertyChanged("DownloadActionName");
            }
        }

        /// <summary>
        /// Total and position are stored as given, with no range check, and the position is not
        /// clamped to the total.
        /// </summary>
        public long DownloadProgressTotal
        {
            get => downloadProgressTotal;
            set
            {
                downloadProgressTotal = value;
                OnPropertyChanged("DownloadProgressTotal");
            }
        }

        public long DownloadProgressPosition
        {
            get => downloadProgressPosition;
            set
            {
                downloadProgressPosition = value;
                OnPropertyChanged("DownloadProgressPosition");
            }
        }

        //--------------------------------------------------------------------------------------------------------------

        public void StartRepair()
        {
            // The features for the current selection; the list always starts with Core and always
            // contains DesignerNET.
            var addFeatures = GetFeatures();
            // Everything in the full list that was not selected. For example, selecting only
            // InstallReportsNet adds Core, LibNet and DesignerNET, and the other 12 names go here
            // for removal.
            var remFeatures = features.Where(f => !addFeatures.Contains(f)).ToList();
            var addString = "ADDLOCAL=" + string.Join(",", addFeatures);
            // When every product is selected this list is empty, and the text is just "REMOVE="
            // with nothing after it.
            var remString = "REMOVE=" + string.Join(",", remFeatures);

            // ADDLOCAL and REMOVE are the standard MSI properties for installing features locally
            // and removing them. CUSTOM_UI=true is passed along as one more property.
            var cmd = $"CUSTOM_UI=true {addString} {remString}";
            base.StartRepair(cmd);
        }

        public void StartInstall()
        {
            // An install only names the features to add; unselected features are simply left out
            // rather than listed for removal.
            var addFeatures = GetFeatures();
            var addString = "ADDLOCAL=" + string.Join(",", addFeatures);

            var cmd = $"CUSTOM_UI=true {addString}";
            base.StartInstall(cmd);
        }

        //--------------------------------------------------------------------------------------------------------------

        internal List<string> GetFeatures()
        {
            var addFeatures = new List<string>();
            // Set by any selected product and read only at the end, to handle the case where
            // nothing is selected.
            var installProducts = false;

            // Core is added unconditionally and first, so the result is never empty.
            addFeatures.Add(FeatureCore);

            //include dependences for selected products in addFeatures, (ex. FeatureLibWeb -> FeatureDesignerNET)

            #region Reports

            if (InstallReportsWeb)
            {
                // Each Contains check stops a feature from being listed twice when several
                // products share it. The order of the result follows the order of these blocks.
                if (!addFeatures.Contains(FeatureLibWeb))
                    addFeatures.Add(FeatureLibWeb);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            if (InstallReportsNet)
            {
                if (!addFeatures.Contains(FeatureLibNet))
                    addFeatures.Add(FeatureLibNet);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            // WPF reports need both the .NET and the WPF designers.
            if (InstallReportsWpf)
            {
                if (!addFeatures.Contains(FeatureLibWpf))
                    addFeatures.Add(FeatureLibWpf);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                if (!addFeatures.Contains(FeatureDesignerWPF))
                    addFeatures.Add(FeatureDesignerWPF);

                installProducts = true;
            }

            if (InstallReportsJS)
            {
                if (!addFeatures.Contains(FeatureLibJS))
                    addFeatures.Add(FeatureLibJS);

                if (!addFeatures.Contains(FeatureDesignerJS))
                    addFeatures.Add(FeatureDesignerJS);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            // For example, PHP alone yields Core, LibPHP, DesignerJS, DesignerFlex and
            // DesignerNET, in that order.
            if (InstallReportsPHP)
            {
                if (!addFeatures.Contains(FeatureLibPHP))
                    addFeatures.Add(FeatureLibPHP);

                if (!addFeatures.Contains(FeatureDesignerJS))
                    addFeatures.Add(FeatureDesignerJS);

                if (!addFeatures.Contains(FeatureDesignerFlex))
                    addFeatures.Add(FeatureDesignerFlex);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            if (InstallReportsJava)
            {
                if (!addFeatures.Contains(FeatureLibJava))
                    addFeatures.Add(FeatureLibJava);

                if (!addFeatures.Contains(FeatureDesignerJS))
                    addFeatures.Add(FeatureDesignerJS);

                if (!addFeatures.Contains(FeatureDesignerFlex))
                    addFeatures.Add(FeatureDesignerFlex);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            if (InstallReportsFlex)
            {
                if (!addFeatures.Contains(FeatureLibFlex))
                    addFeatures.Add(FeatureLibFlex);

                if (!addFeatures.Contains(FeatureDesignerFlex))
                    addFeatures.Add(FeatureDesignerFlex);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            #endregion

            #region Dashboards

            // Each dashboard choice adds only its own library and DesignerNET.
            if (InstallDashboardsWeb)
            {
                if (!addFeatures.Contains(FeatureLibDbsWeb))
                    addFeatures.Add(FeatureLibDbsWeb);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            if (InstallDashboardsJs)
            {
                if (!addFeatures.Contains(FeatureLibDbsJs))
                    addFeatures.Add(FeatureLibDbsJs);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            if (InstallDashboardsWin)
            {
                if (!addFeatures.Contains(FeatureLibDbsWin))
                    addFeatures.Add(FeatureLibDbsWin);

                if (!addFeatures.Contains(FeatureDesignerNET))
                    addFeatures.Add(FeatureDesignerNET);

                installProducts = true;
            }

            #endregion

            // Every product block already adds DesignerNET, so this only matters when nothing is
            // selected; the result is then Core and DesignerNET.
            if (!installProducts && !addFeatures.Contains(FeatureDesignerNET))
                addFeatures.Add(FeatureDesignerNET);

            return addFeatures;
        }


        /// <summary>
        /// Passes the MSI path and the logging switch straight to the base; there is nothing else
        /// to set up here.
        /// </summary>
        public ProductSetup(string msiFile, bool enableLoging = true) : base(msiFile, enableLoging)
        {
        }
    }
}
