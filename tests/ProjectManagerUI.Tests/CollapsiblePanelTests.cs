using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManagerUI;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The project manager's collapsible panels (the tree's and the details' panels).</summary>
    public class CollapsiblePanelTests
    {
        /// <summary>Collapsing a panel hides what it holds; expanding it shows it again.</summary>
        [Fact]
        public void CollapseHidesThePanelsControlsAndExpandShowsThemAgain()
        {
            using (CollapsiblePanel panel = new CollapsiblePanel())
            {
                Label content = new Label { Name = "content" };
                panel.Controls.Add(content);

                panel.Collapse();
                Assert.False(content.Visible);

                panel.Expand();
                Assert.True(content.Visible);
            }
        }
    }
}
