/*
 * These tests check how RegUtils derives registry roots, file paths, help links, user folders and
 * the UI language from one product root. The static constructor points the ProductRegRoot
 * environment variable at a test key under HKEY_LOCAL_MACHINE. It fills that key with the vertical
 * path, the language abbreviation, the help base and the PlantCommon format strings every test
 * reads. The variable is set there, before any test calls RegUtils. The tests that change a value
 * or the variable restore it.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.Common;
using Microsoft.Win32;
using Xunit;

namespace ProcessPowerCommon.Tests
{
    public class RegUtilsTests
    {
        /// <summary>
        /// The machine product root; the global root is this string cut at the colon.
        /// </summary>
        const string Root = @"SOFTWARE\RegUtilsTest\R18.0\ACAD-8017:409";

        static RegUtilsTests()
        {
            // The product root is read once per process and then cached by RegUtils.
            Environment.SetEnvironmentVariable("ProductRegRoot", Root);
            using (var machine = Registry.LocalMachine.CreateSubKey(Root))
            {
                // The default value of VerticalEnvPath is the folder that file names are joined
                // to.
                machine.CreateSubKey("VerticalEnvPath").SetValue(null, "/opt/plant");
                machine.SetValue("LangAbbrev", "enu");
                machine.SetValue("HelpBaseURL", "http://127.0.0.1/help");
                using (var common = machine.CreateSubKey("PlantCommon"))
                {
                    common.SetValue("UserAppDataFolderFormat", "{0}/Plant/{1}/{2}");
                    common.SetValue("HelpUrlFormat", "{0}/{1}/?contextId={2}");
                }
            }
        }

        [Fact]
        public void RootsComeFromTheProductRoot()
        {
            Assert.Equal(Root, RegUtils.GetMachineProductRegRoot());
            Assert.Equal(@"SOFTWARE\RegUtilsTest\R18.0\ACAD-8017", RegUtils.GetGlobalProductRegRoot());
        }

        [Fact]
        public void PathsAreReadUnderTheMachineProductRoot()
        {
            Assert.Equal(Path.Combine("/opt/plant", "PnIDUIMgd.dll"), RegUtils.GetAcadVerticalPath("PnIDUIMgd.dll"));
            Assert.Equal(Path.Combine("/opt/plant", "ContentScripts"), RegUtils.GetContentScriptsPath());
            Assert.Equal(string.Empty, RegUtils.GetAcadVerticalPath(""));
            // With no such key under the product root, the HKLM string reader throws a plain
            // Exception rather than returning empty.
            Assert.Throws<Exception>(() => RegUtils.GetHKLMAcadRegKeyValueString("SpecEditor", "LDStylesFolder"));
        }

        [Fact]
        public void HelpUrlFillsTheFormatOrIsEmpty()
        {
            // The format is filled with the base URL, the language abbreviation in upper case and
            // the topic, so {0}/{1}/?contextId={2} with enu gives …/help/ENU/?contextId=P3D_TOPIC.
            Assert.Equal("http://127.0.0.1/help/ENU/?contextId=P3D_TOPIC", RegUtils.GetWBHUrl("P3D_TOPIC"));
            using (var common = Registry.LocalMachine.OpenSubKey(Root + @"\PlantCommon", true))
            {
                // An empty format yields an empty URL; the format is set back at once so other
                // tests see it.
                common.SetValue("HelpUrlFormat", "");
                Assert.Equal(string.Empty, RegUtils.GetWBHUrl("P3D_TOPIC"));
                common.SetValue("HelpUrlFormat", "{0}/{1}/?contextId={2}");
            }
        }

        [Fact]
        public void UserAppDataFolderIsRoamableOrFormatted()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // With no roaming folder for the user, {0}/Plant/{1}/{2} is filled with the
            // application data folder, enu and the name.
            Assert.Equal(appData + "/Plant/enu/Iso", RegUtils.UserAppDataFolder("Iso"));
            using (var user = Registry.CurrentUser.CreateSubKey(Root))
            {
                // A RoamableRootFolder under the same root in HKEY_CURRENT_USER takes precedence,
                // and the name is joined to it directly. The value is then deleted so other tests
                // use the format again.
                user.SetValue("RoamableRootFolder", "/roaming");
                Assert.Equal(Path.Combine("/roaming", "Iso"), RegUtils.UserAppDataFolder("Iso"));
                user.DeleteValue("RoamableRootFolder");
            }
        }

        [Fact]
        public void ProductUILanguageFollowsTheLocaleIdOrFallsBack()
        {
            Assert.Equal(Root, RegUtils.GetMachineProductRegRoot());
            try
            {
                Assert.Equal("en-US", RegUtils.ProductUILanguage);
                // The language is read from the variable on each access: a root ending in 407
                // gives de-DE.
                Environment.SetEnvironmentVariable("ProductRegRoot", @"SOFTWARE\RegUtilsTest\R18.0\ACAD-8017:407");
                Assert.Equal("de-DE", RegUtils.ProductUILanguage);
                Environment.SetEnvironmentVariable("ProductRegRoot", @"SOFTWARE\RegUtilsTest\R18.0\ACAD-8017");
                // A root with no suffix, and below no root at all, both fall back to en-US.
                Assert.Equal("en-US", RegUtils.ProductUILanguage);
                Environment.SetEnvironmentVariable("ProductRegRoot", null);
                Assert.Equal("en-US", RegUtils.ProductUILanguage);
            }
            finally
            {
                // Restored so tests that run afterwards still find the test root.
                Environment.SetEnvironmentVariable("ProductRegRoot", Root);
            }
        }
    }
}
