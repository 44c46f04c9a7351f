/*
 * Carries a text height with linear unit and precision settings; a new instance starts with a
 * height of 0.09375.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class TextHeightInfo
    {
        public int LUNITS { get; set; }
        public int LUPREC { get; set; }
        public double Height { get; set; }

        public TextHeightInfo()
        {
            LUNITS = 2; //decimal (1, 1.1, 1.11, 1.111)
            LUPREC = 4; //Show up to 4 decimals
            Height = 0.09375;

        }
    }
}
