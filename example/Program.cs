using System;
using System.IO;
using Stimulsoft.Ultimate.Setup;

// Plays the part of the setup screens: ticks editions, installs, changes the selection and repairs.
var setup = new ProductSetup(args[0]);
Console.WriteLine(setup.StimulsoftProductVersion);

setup.InstallReportsNet = true;
setup.InstallDashboardsWeb = true;
setup.StartInstall();

setup.InstallDashboardsWeb = false;
setup.StartRepair();

Console.Write(File.ReadAllText(setup.LogFile));
