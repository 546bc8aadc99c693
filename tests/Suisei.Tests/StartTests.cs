/*
 * Checks the state after start-up and the parser that reads comet orbital elements from
 * comets.txt. After App.Start, which can be seeded with saved settings, the tests inspect the main
 * form, its menu, timers and image list, or call getcometdata with a row index and read the
 * element fields it fills.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMainWindowWithTheSavedComet()
        {
            // comet=2 must be restored at start, so the header shows 12P/Pons-Brooks.
            b4p app = App.Start("comet=2\n");
            CEnhancedForm main = App.Get<CEnhancedForm>(app, "frmmain");
            Assert.Same(main, app.mainForm);
            Assert.True(main.Visible);
            Assert.Equal("12P/Pons-Brooks", App.Get<CEnhancedImageButton>(app, "imgbuttmainhead").Text);
            Assert.Equal(new[] { "File", "Data", "Gauges", "GSky", "System" }, main.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            Assert.True(App.Get<Timer>(app, "timerclocks").Enabled && App.Get<Timer>(app, "timercomp").Enabled);
            Assert.Equal(8, App.Get<System.Collections.ArrayList>(app, "ilphases").Count);
        }

        [Fact]
        public void GetCometDataReadsTheMpcColumns()
        {
            b4p app = App.Start();
            // getcometdata returns the name and, as side effects, sets t, q, e, w, node, incl, h
            // and g; t is compared to six decimals.
            Assert.Equal("C/2023 A3 (Tsuchinshan-ATLAS)", App.Sub(app, "getcometdata", "4"));
            Assert.Equal(2460581.24, app.var__main_t, 6);
            Assert.Equal(new[] { 0.391425, 1.000093, 308.4926, 21.5596, 139.1109, 5.0, 4.0 },
                new[] { app.var__main_q, app.var__main_e, app.var__main_w, app.var__main_node, app.var__main_incl, app.var__main_h, app.var__main_g });
            App.Sub(app, "getcometdata", "0");
            Assert.Equal(2446470.9589, app.var__main_t, 6);
            // This appends a sixth record that copies row 0's line padded to 159 characters,
            // followed by trailing reference text. Reading it back as 1P/Halley shows that text
            // past the parsed columns does not change the name.
            File.AppendAllText(Path.Combine(app.AppPath, "comets.txt"), App.File(app, "comets.txt").Split('\n')[0].PadRight(159) + "MPEC 2024-V05\n");
            Assert.Equal("1P/Halley", App.Sub(app, "getcometdata", "5"));
        }
    }
}
