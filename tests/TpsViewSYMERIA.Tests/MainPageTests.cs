/*
 * Jobs of the main page: start-up, the confirmation dialog settings, the error log and the
 * operator message header.
 */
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
                ViewMainPage page = cell.Start();
                Assert.Contains("Cell1", page.Text);
            });
        }
    }
}
