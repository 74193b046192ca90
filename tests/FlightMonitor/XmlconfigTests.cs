/*
 * Tests Xmlconfig against the settings file shipped beside the tests and against fresh temporary
 * files. They cover reading values by slash-separated key paths, writing values to a new file that
 * appears only on Commit, and refusing a missing file when creation is not allowed. Each temporary
 * file gets its own GUID name, so the tests never share one.
 */
using System;
using System.IO;
using File = System.IO.File;
using FlightMonitor;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    /// <summary>
    /// The flight monitor's settings file: read at start by the exchange area and written by the
    /// settings view's Save.
    /// </summary>
    [TestClass]
    public class XmlconfigTests
    {
        [TestMethod]
        public void TheShippedSettingsGiveThePlateAndModeTheExchangeAreaReads()
        {
            // With false the file must already exist; the last test shows a missing one then
            // throws FileNotFoundException.
            Xmlconfig settings = new Xmlconfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlighMonitorConfigurations.xml"), false);
            Assert.AreEqual("ECEPL", settings.Settings["UAVPlate"].Value);
            Assert.AreEqual(2, Convert.ToInt32(settings.Settings["AppMode"].Value));
            Assert.AreEqual("None", settings.Settings["VideoConfigurations/Video/Device"].Value);
            // A key the file lacks still yields a setting, whose Value is null rather than an
            // exception.
            Assert.IsNull(settings.Settings["JoystickConfigurations/NoSuchKey"].Value);
        }

        [TestMethod]
        public void SaveWritesANewFileThatReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "fm-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // As Configurations.btmSend_Click saves to a file the operator chose.
                Xmlconfig saved = new Xmlconfig(path, true);
                // With true a missing file is accepted; UAVPlate is set twice, so the read-back
                // must give the later value, UAV8.
                saved.Settings["UAVPlate"].Value = "UAV7";
                saved.Settings["VideoConfigurations/Video/Width"].Value = "640";
                saved.Settings["VideoConfigurations/Video/Height"].Value = "480";
                saved.Settings["UAVPlate"].Value = "UAV8";
                // Setting values writes nothing to disk, so the file is still absent until Commit.
                Assert.IsFalse(File.Exists(path));
                saved.Commit();

                Xmlconfig read = new Xmlconfig(path, false);
                Assert.AreEqual("UAV8", read.Settings["UAVPlate"].Value);
                Assert.AreEqual("640", read.Settings["VideoConfigurations/Video/Width"].Value);
                Assert.AreEqual("480", read.Settings["VideoConfigurations/Video/Height"].Value);
            }
            finally
            {
                // Runs even when an assertion fails, so a failing test does not leave its
                // temporary file behind.
                File.Delete(path);
            }
        }

        [TestMethod]
        public void AMissingFileThatMayNotBeCreatedIsAnError()
        {
            string path = Path.Combine(Path.GetTempPath(), "fm-" + Guid.NewGuid().ToString("N") + ".xml");
            Assert.ThrowsException<FileNotFoundException>(() => new Xmlconfig(path, false));
        }
    }
}
