using System;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class ScreenTests
    {
        private static string Text(b4p app, string button)
        {
            return App.Get<CEnhancedImageButton>(app, button).Text;
        }

        [Fact]
        public void TheCompTimerShowsTheCometForThePlaceNow()
        {
            b4p app = App.Start();
            App.Sub(app, "timercomp_tick");
            // Julian date of local time: 864e9 ticks make one day, and 1721425.5 is the Julian
            // date of 0001-01-01 00:00.
            double now = DateTime.Now.Ticks / 864e9 + 1721425.5;
            // 0.001 day is about 86 s of slack for the time between the tick and this line.
            Assert.InRange(app.var__main_jd, now - 0.001, now + 0.001);
            Assert.Equal("Azm " + App.Sub(app, "degreedhm", App.Str(app.var__main_az)), Text(app, "imgbuttaz"));
            Assert.Equal("Alt " + App.Sub(app, "degreedhm", App.Str(app.var__main_alt)), Text(app, "imgbuttalt"));
            Assert.Matches(@"^\d{1,2}:\d\d$", Text(app, "imgbuttnextrise"));
            Assert.Matches(@"^\d{1,2}:\d\d$", Text(app, "imgbuttnextset"));
            Assert.Contains("RA " + App.Sub(app, "degreera", App.Str(app.var__main_ra)), App.Get<CEnhancedLabel>(app, "labriseset").Text);
            Assert.Matches(@"^LT \d\d:\d\d:\d\d  UT \d\d:\d\d:\d\d  LST \d\d:\d\d:\d\d$", Text(app, "imgbuttclock"));
            // A site below sea level must still produce a rise time.
            app.var__main_altitude = -5;
            App.Sub(app, "timercomp_tick");
            Assert.Matches(@"^\d{1,2}:\d\d$", Text(app, "imgbuttnextrise"));
        }

        [Fact]
        public void NearThePoleTheCometNeitherRisesNorSets()
        {
            b4p app = App.Start();
            // At latitude 89 a comet with dec above 1 stays above the horizon all day, so only the
            // transit has a time.
            app.var__main_latitude = 89;
            App.Sub(app, "timercomp_tick");
            Assert.True(app.var__main_dec > 1);
            Assert.Equal("--:--", Text(app, "imgbuttnextrise"));
            Assert.Equal("--:--", Text(app, "imgbuttnextset"));
            Assert.Matches(@"^\d{1,2}:\d\d$", Text(app, "imgbuttnexttransit"));
            Assert.Contains("no rise within 24 h", App.Get<CEnhancedLabel>(app, "labriseset").Text);
        }

        [Fact]
        public void TheRiseSetPanelSlidesAwayAndBack()
        {
            b4p app = App.Start();
            CEnhancedPanel panel = App.Get<CEnhancedPanel>(app, "panriseset");
            // Each click toggles the panel between 240 and 0.
            App.Sub(app, "imgbuttpa_click");
            Assert.Equal(240, panel.Left);
            App.Sub(app, "imgbuttpa_click");
            Assert.Equal(0, panel.Left);
            App.Sub(app, "imgbuttpa_click");
            App.Get<CEnhancedPanel>(app, "panupdate").Visible = true;
            // With the update panel open, a tap at y=200 only closes it and leaves the rise/set
            // panel away.
            App.Sub(app, "frmmain_mousedown", "100", "200");
            Assert.False(App.Get<CEnhancedPanel>(app, "panupdate").Visible);
            Assert.Equal(240, panel.Left);
            // A tap at y=60 never brings the panel back; the next tap at y=200 does.
            App.Sub(app, "frmmain_mousedown", "100", "60");
            Assert.Equal(240, panel.Left);
            App.Sub(app, "frmmain_mousedown", "100", "200");
            Assert.Equal(0, panel.Left);
        }
    }
}
