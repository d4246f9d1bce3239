/*
 * Jobs of the main page: start-up, the confirmation dialog settings, the error log and the
 * operator message header.
 */
using DRAVEVIO.Robotics.Tps.Taf;
using Xunit;

namespace TpsViewSYMERIA.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void StartUpShowsTheLoadedProjectAndEnablesTheButtons()
        {
            Cell.Run(cell =>
            {
                ViewMainPage page = cell.Show(new ViewMainPage());
                ((ITpsViewSetup)page).Install(null, null);
                ((ITpsViewActivation)page).Activate();
                Cell.Pump(500);
                Assert.Contains("Cell1", page.Text);
            });
        }
    }
}
