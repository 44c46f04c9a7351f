/*
 * Runs the PLANTDWGCHECKERAUTOCHECK command through the host runner with scripted console answers,
 * then reads the DWGCHECKERAUTOCHECKSWITCH environment value, to check which default the prompt
 * offers and what value the command stores.
 */
using System.IO;
using System.Text;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Xunit;

namespace PnIDGUIUtil.Tests
{
    public class DwgCheckerAutoCheckTests
    {
        private static string Run(string answers, int times)
        {
            // The runner's arguments are a fresh temporary .txt path, the assembly that holds
            // Commands, and then the command name once for each run wanted.
            var args = new System.Collections.Generic.List<string> { Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt"), typeof(Commands).Assembly.Location };
            for (int i = 0; i < times; i++)
                args.Add("PLANTDWGCHECKERAUTOCHECK");
            var output = new StringWriter();
            Assert.Equal(0, HostRunner.Program.Run(args.ToArray(), new StringReader(answers), output));
            // Carriage returns are dropped so the text searches match whatever line endings the
            // runner writes.
            return output.ToString().Replace("\r", "");
        }

        private static string Switch()
        {
            var value = new StringBuilder();
            CommonUIUtils.acedGetEnv("DWGCHECKERAUTOCHECKSWITCH", value);
            return value.ToString();
        }

        [Fact]
        public void AutoCheckIsOnUntilTurnedOffAndStaysOff()
        {
            CommonUIUtils.acedSetEnv("DWGCHECKERAUTOCHECKSWITCH", string.Empty);

            // Unset: the default answer is On; then Off; then the default is Off.
            string output = Run("\nOff\n\n", 3);

            int on = output.IndexOf("Drawing checker runs automatically: On");
            int off = output.IndexOf("Drawing checker runs automatically: Off");
            // Each of the three runs reads one line: an empty line, then "Off", then another empty
            // line.
            Assert.True(on >= 0 && off > on, output);
            Assert.True(output.LastIndexOf("Drawing checker runs automatically: Off") > off, output);
            Assert.Equal("0", Switch());
        }

        [Fact]
        public void ASwitchThatIsNoNumberGivesNoDefaultAndACancelChangesNothing()
        {
            // With "40000" stored and no input, the command prints no state line and leaves the
            // stored value as it was.
            CommonUIUtils.acedSetEnv("DWGCHECKERAUTOCHECKSWITCH", "40000");

            string output = Run(string.Empty, 1);

            Assert.DoesNotContain("Drawing checker runs automatically", output);
            Assert.Equal("40000", Switch());
        }
    }
}
