/*
 * Checks the ephemeris list, the forecast table, the orbit plot and the charts form against the
 * app's own calculation subs. A test sets var__main_jd to a chosen day, runs computecomet to
 * refill ra, dec, delta and r, and compares them, formatted the same way with b4p.cul, with what
 * the form shows. Julian dates come from DateTime ticks: dividing by 864e9 gives days since
 * 0001-01-01, and adding 1721425.5 moves that count onto the Julian Date scale.
 */
using System;
using System.Drawing;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class TableTests
    {
        [Fact]
        public void TheEphemerisAgreesWithTheCometAtItsDatesAndTogglesItsColumns()
        {
            b4p app = App.Start();
            App.Sub(app, "mnuephem_click");
            CEnhancedListBox list = App.Get<CEnhancedListBox>(app, "lstephem");
            // The list covers 30 days starting today, so item 10 is today plus ten days.
            Assert.Equal(30, list.Items.Count);
            app.var__main_jd = DateTime.Today.AddDays(10).Ticks / 864e9 + 1721425.5;
            App.Sub(app, "computecomet");
            // RA and Dec are formatted with degreera and degreede, and delta is printed to three
            // decimals.
            string ra = App.Sub(app, "degreera", App.Str(app.var__main_ra)), delta = app.var__main_delta.ToString("0.000", b4p.cul);
            Assert.StartsWith(DateTime.Today.AddDays(10).ToString("MM-dd"), (string)list.Items[10]);
            Assert.Contains(ra, (string)list.Items[10]);
            Assert.Contains(App.Sub(app, "degreede", App.Str(app.var__main_dec)), (string)list.Items[10]);
            // The toggle swaps the column set, so the same row now shows the distance and no
            // longer shows the RA.
            App.Sub(app, "butttoggledata_click");
            Assert.Contains(delta, (string)list.Items[10]);
            Assert.DoesNotContain(ra, (string)list.Items[10]);
            // Selecting a row copies its details into txtdesc, where the RA value is prefixed with
            // "RA ".
            App.Sub(app, "lstephem_selectionchanged", "10", (string)list.Items[10]);
            Assert.Contains("RA " + ra, App.Get<CEnhancedTextBox>(app, "txtdesc").Text);
        }

        [Fact]
        public void TheForecastHoldsTheAltitudeAtLocalMidnight()
        {
            b4p app = App.Start("timezone=5.5\n");
            App.Sub(app, "mnuforecast_click");
            CEnhancedTable table = App.Get<CEnhancedTable>(app, "tblf");
            Assert.Equal(30, table.RowCount);
            // Subtracting 5.5/24 turns local midnight into UTC for timezone=5.5, so today plus
            // three at 00:00 local is 18:30 UTC on the day before.
            app.var__main_jd = DateTime.Today.AddDays(3).Ticks / 864e9 + 1721425.5 - 5.5 / 24;
            App.Sub(app, "computecomet");
            double alt = App.Num(App.Sub(app, "azimuth", App.Str(app.var__main_ra), App.Str(app.var__main_dec)));
            Assert.Equal(DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), table.Cell("Date", 2));
            // Row 2 is today plus three days, and its Alt cell must equal the altitude from
            // azimuth rounded to one decimal.
            Assert.Equal(alt.ToString("0.0", b4p.cul), table.Cell("Alt", 2));
        }

        [Fact]
        public void TheOrbitViewDrawsTheCometsPath()
        {
            b4p app = App.Start("comet=1\n");
            App.Sub(app, "mnuplotorbit_click");
            Bitmap view = (Bitmap)App.Get<CEnhancedForm>(app, "frmorbit").BackgroundImage;
            // This moves the comet 31 days past the current jd, and its x and y must then land on
            // a pixel of the drawn path.
            App.Sub(app, "keplerorbitcomet", App.Str(app.var__main_jd + 31), "false");
            double scale = app.var__main_orbitscale;
            // Plot coordinates map to pixels around (120, 136), scaled by orbitscale, with y
            // flipped.
            int color = view.GetPixel((int)(120 + app.var__main_x * scale), (int)(136 - app.var__main_y * scale)).ToArgb();
            Assert.True(color == Color.Cyan.ToArgb() || color == Color.Magenta.ToArgb());
            // Recomputing at the unchanged jd lets the buttcomorb text be matched against r.
            App.Sub(app, "computecomet");
            Assert.StartsWith("r " + app.var__main_r.ToString("0.000", b4p.cul) + " AU", App.Get<CEnhancedImageButton>(app, "buttcomorb").Text);
        }

        [Fact]
        public void TheChartsShowTheCoordinatesAndSiderealTimeUntilClosed()
        {
            b4p app = App.Start();
            App.Sub(app, "mnucharts_click");
            CEnhancedForm charts = App.Get<CEnhancedForm>(app, "frmsunearth");
            Assert.Equal("Sidereal Time " + App.Sub(app, "degreetimemmss", App.Str(app.var__main_lst)), App.Get<CEnhancedImageButton>(app, "imgbuttsid").Text);
            Assert.StartsWith("RA " + App.Sub(app, "degreera", App.Str(app.var__main_ra)), App.Get<CEnhancedImageButton>(app, "imgbuttcoords").Text);
            // The test expects a red pixel at (120, 43) on the chart background.
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)charts.BackgroundImage).GetPixel(120, 43).ToArgb());
            Assert.True(App.Get<CEnhancedTimer>(app, "timersid").Enabled);
            // Closing the form must also stop timersid.
            charts.Close();
            Assert.False(App.Get<CEnhancedTimer>(app, "timersid").Enabled);
            Assert.False(charts.Visible);
        }
    }
}
