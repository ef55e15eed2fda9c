/*
 * Checks ProductSetup's selection and view-state logic against a real MSI compiled once per test
 * run. Each test builds a fresh ProductSetup over that shared package, changes edition or view
 * properties, then checks property values, raised PropertyChanged names, the feature list, or the
 * command line that GenericSetup appended to the package's log file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Stimulsoft.Ultimate.Setup
{
    public class ProductSetupTests
    {
        /// <summary>
        /// Built in the static initializer, so wixl runs once for the class and every test reads
        /// the same package and the same log file.
        /// </summary>
        static readonly string msi = BuildMsi();

        static readonly string[] editions =
        {
            "InstallReportsNet", "InstallReportsWeb", "InstallReportsWpf", "InstallReportsJS", "InstallReportsPHP",
            "InstallReportsJava", "InstallReportsFlex", "InstallDashboardsWin", "InstallDashboardsWeb",
            "InstallDashboardsJs"
        };

        const string net = "CUSTOM_UI=true ADDLOCAL=Core,LibNet,DesignerNET";

        /// <summary>
        /// Compiles product.wxs from the test output folder into product.msi inside a fresh,
        /// randomly named temp folder; WaitForExit ensures the file exists before any ProductSetup
        /// reads it.
        /// </summary>
        static string BuildMsi()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            var path = Path.Combine(dir.FullName, "product.msi");
            var wxs = Path.Combine(AppContext.BaseDirectory, "product.wxs");
            Process.Start("wixl", $"-o \"{path}\" \"{wxs}\"").WaitForExit();
            return path;
        }

        /// <summary>
        /// The returned list stays subscribed, so it keeps gathering property names raised after
        /// this call, letting tests check notifications for later changes.
        /// </summary>
        static List<string> Watch(ProductSetup setup)
        {
            var raised = new List<string>();
            setup.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            return raised;
        }

        /// <summary>
        /// Install and repair append one line each to a log shared by all tests, so only the final
        /// line belongs to the call just made.
        /// </summary>
        static string LastLogLine(ProductSetup setup) => File.ReadAllLines(setup.LogFile).Last();

        //--------------------------------------------------------------------------------------------------------------

        [Fact]
        public void UltimateTicksEveryEdition()
        {
            var setup = new ProductSetup(msi);
            Assert.False(setup.InstallAny);
            var raised = Watch(setup);

            setup.InstallUltimate = true;
            foreach (var name in editions)
            {
                Assert.True((bool)typeof(ProductSetup).GetProperty(name).GetValue(setup), name);
                Assert.Contains(name, raised);
            }

            setup.InstallReportsJava = false;
            Assert.False(setup.InstallUltimate);
            Assert.True(setup.InstallAny);
        }

        [Fact]
        public void FeaturesFollowEditions()
        {
            var setup = new ProductSetup(msi);
            // Even with no edition ticked, Core and DesignerNET are still listed.
            Assert.Equal(new[] { "Core", "DesignerNET" }, setup.GetFeatures());

            setup.InstallReportsWpf = true;
            Assert.Equal(new[] { "Core", "LibWpf", "DesignerNET", "DesignerWPF" }, setup.GetFeatures());

            setup.InstallReportsWpf = false;
            // PHP and Java together must yield six features in this exact order, so the check also
            // covers ordering.
            setup.InstallReportsPHP = setup.InstallReportsJava = true;
            Assert.Equal(new[] { "Core", "LibPHP", "DesignerJS", "DesignerFlex", "DesignerNET", "LibJava" },
                setup.GetFeatures());
        }

        [Fact]
        public void InstallPassesSelectedFeatures()
        {
            var setup = new ProductSetup(msi) { InstallReportsNet = true };
            setup.StartInstall();
            Assert.Equal($"install \"{msi}\" {net}", LastLogLine(setup));
        }

        [Fact]
        public void RepairRemovesUnselectedFeatures()
        {
            var setup = new ProductSetup(msi) { InstallReportsNet = true };
            setup.StartRepair();
            // Repair names every feature not selected in REMOVE, so with only Reports.Net ticked
            // all other libraries and designers are listed.
            Assert.EndsWith(net + " REMOVE=LibWeb,LibWpf,LibJS,LibPHP,LibJava,LibFlex,LibDbsWeb,LibDbsJs,LibDbsWin," +
                "DesignerWPF,DesignerJS,DesignerFlex", LastLogLine(setup));

            setup.InstallUltimate = true;
            setup.StartRepair();
            // With every edition ticked nothing is left to remove, so REMOVE ends empty.
            Assert.EndsWith(" REMOVE=", LastLogLine(setup));
        }

        [Fact]
        public void VersionIsReadFromMsi()
        {
            // The expected value must match the ProductVersion that product.wxs writes into the
            // Property table.
            Assert.Equal("2019.1", new ProductSetup(msi).StimulsoftProductVersion);
        }

        [Fact]
        public void ViewStatePairsMoveTogether()
        {
            var setup = new ProductSetup(msi);
            var raised = Watch(setup);

            // Setting one side of each pair must flip its partner and raise change events for both
            // names.
            setup.ShowInstaller = false;
            Assert.True(setup.ShowLicense);
            Assert.Contains("ShowLicense", raised);
            Assert.Contains("ShowInstaller", raised);
            setup.ShowInstaller = true;
            Assert.False(setup.ShowLicense);

            setup.IsNotFinished = false;
            Assert.True(setup.IsFinished);
            Assert.Contains("IsFinished", raised);
            Assert.Contains("IsNotFinished", raised);
        }

        [Fact]
        public void DownloadingCountsAsRunning()
        {
            var setup = new ProductSetup(msi);
            var raised = Watch(setup);
            setup.IsDownloading = true;
            Assert.True(setup.IsRunningOrDownloading);
            Assert.Contains("IsRunningOrDownloading", raised);
        }
    }
}
