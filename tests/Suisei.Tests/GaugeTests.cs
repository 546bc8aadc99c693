using System;
using System.IO;
using System.Text.RegularExpressions;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class GaugeTests
    {
        [Fact]
        public void TheOdometerShowsTheCometsDistances()
        {
            // Starting on the moon gauge shows that the odometer click moves the check mark and
            // the saved gauge away from it.
            b4p app = App.Start("gauge=moon\n");
            Assert.True(App.Get<CEnhancedMenu>(app, "mnumoon").Checked);
            double delta = app.var__main_delta, r = app.var__main_r;
            // 149.5978707 is one AU in millions of km, so a distance of 1.000 AU reads "001.000
            // 00149.6".
            Assert.Equal(delta.ToString("000.000", b4p.cul) + " " + (delta * 149.5978707).ToString("00000.0", b4p.cul) + " "
                + r.ToString("000.000", b4p.cul) + " " + (r * 149.5978707).ToString("00000.0", b4p.cul), App.Sub(app, "mnuodometer_click"));
            Assert.True(App.Get<CEnhancedMenu>(app, "mnuodometer").Checked);
            Assert.False(App.Get<CEnhancedMenu>(app, "mnumoon").Checked);
            Assert.Contains("gauge=odometer", App.File(app, "suisei.ini"));
        }

        [Fact]
        public void TheMoonsPositionAndPhase()
        {
            b4p app = App.Start();
            app.var__main_jd = 2448724.5;
            // The longitude may be off by up to half a degree and the latitude by 0.005 degrees.
            Assert.Equal(133.16, App.Num(App.Sub(app, "moonlongitude")), 0.5);
            Assert.Equal(-3.229126, app.var__main_moonlat, 0.005);
            app.var__main_jd = 2460335.246;
            App.Sub(app, "computecomet");
            App.Sub(app, "mnumoon_click");
            Assert.Equal(4, app.var__main_moonindex);
            Assert.True(app.var__main_moonillum > 0.99);
            Assert.Contains("gauge=moon", App.File(app, "suisei.ini"));
        }

        [Fact]
        public void TheCometFileHoldsItsPositionInSkyCoordinates()
        {
            b4p app = App.Start();
            App.Sub(app, "mnucurrent_click");
            Assert.Equal(Path.Combine(app.AppPath, "suisei.kml"), App.Get<CEnhancedLabel>(app, "labupdate").Text);
            string kml = App.File(app, "suisei.kml");
            Assert.Contains("hint=\"target=sky\"", kml);
            // The KML longitude is RA minus 180, so RA 0..360 maps onto -180..180.
            Assert.Contains("<Point><coordinates>" + (app.var__main_ra - 180).ToString("0.0000", b4p.cul) + "," + app.var__main_dec.ToString("0.0000", b4p.cul) + ",0", kml);
        }

        [Fact]
        public void TheOverlaysHorizonComesBackToAltitudeZero()
        {
            b4p app = App.Start();
            App.Sub(app, "mnuoverlay_click");
            string kml = App.File(app, "overlay.kml");
            // Horizon coordinates are space separated and end at the next tag.
            string[] points = Regex.Match(kml, "Horizon</name><LineString><coordinates>([^<]*)<").Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(37, points.Length);
            foreach (string point in points)
            {
                string[] c = point.Split(',');
                // Adding 180 undoes the RA shift written to the KML, and every horizon point must
                // give altitude 0 to two decimals.
                Assert.Equal(0, App.Num(App.Sub(app, "azimuth", (App.Num(c[0]) + 180).ToString(b4p.cul), c[1])), 2);
            }
            // The zenith coordinate runs up to its first space.
            string[] zenith = Regex.Match(kml, "Zenith</name><Point><coordinates>([^ ]*) ").Groups[1].Value.Split(',');
            Assert.True(App.Num(App.Sub(app, "azimuth", (App.Num(zenith[0]) + 180).ToString(b4p.cul), zenith[1])) > 89.99);
        }
    }
}
