/*
 * Exercises the registration nag, minimising to the notify icon, the backlight menu and exit. Each
 * test starts its own app, calls the subs bound to the menus, timers and notify icon, and checks
 * form visibility, timer state, the hardware flag and what was written to suisei.ini.
 */
using System.IO;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace Suisei.Tests
{
    public class SystemTests
    {
        [Fact]
        public void WithoutAMatchingKeyTheCopyIsUnregisteredAndNags()
        {
            b4p app = App.Start();
            CEnhancedLabel about = App.Get<CEnhancedLabel>(app, "lababout");
            // registration reports its result as the text "false", and an unregistered copy keeps
            // timerreg running.
            Assert.Equal("false", App.Sub(app, "registration"));
            Assert.True(App.Get<CEnhancedTimer>(app, "timerreg").Enabled);
            // A key file written at the path from registerpath whose key does not match still
            // leaves the copy unregistered.
            File.WriteAllText(App.Sub(app, "registerpath"), "Ann Smith\nABCD-1234-EF56-7890\n");
            Assert.Equal("false", App.Sub(app, "registration"));
            // Firing the tick by hand shows frmabout with the unregistered notice at the start of
            // lababout.
            App.Sub(app, "timerreg_tick");
            Assert.True(App.Get<CEnhancedForm>(app, "frmabout").Visible);
            Assert.StartsWith("Unregistered", about.Text);
            App.Sub(app, "mnuabout_click");
            Assert.EndsWith("Unregistered copy.", about.Text);
            App.Sub(app, "mnuregister_click");
            // The register menu tells the user where suisei.key goes inside AppPath.
            Assert.Contains(Path.Combine(app.AppPath, "suisei.key"), about.Text);
        }

        [Fact]
        public void MinimizeHidesTheMainWindowUntilTheNotifyIconIsTapped()
        {
            b4p app = App.Start();
            App.Sub(app, "mnuminimize_click");
            Assert.False(app.mainForm.Visible);
            App.Sub(app, "ni_click");
            Assert.True(app.mainForm.Visible);
        }

        [Fact]
        public void TheBacklightToggles()
        {
            b4p app = App.Start();
            CEnhancedMenu menu = App.Get<CEnhancedMenu>(app, "mnubacklight");
            App.Sub(app, "mnubacklight_click");
            Assert.True(menu.Checked && app.Hardware.Backlight);
            // Each toggle is saved to the ini at once, not only on exit.
            Assert.Contains("backlight=true", App.File(app, "suisei.ini"));
            App.Sub(app, "mnubacklight_click");
            Assert.False(menu.Checked || app.Hardware.Backlight);
            Assert.Contains("backlight=false", App.File(app, "suisei.ini"));
        }

        [Fact]
        public void ExitSavesTheSettingsAndStopsTheTimers()
        {
            b4p app = App.Start();
            // The field is set directly, bypassing the settings form, to prove that exit writes
            // the current in-memory values.
            app.var__main_latitude = 10;
            App.Sub(app, "mnuexit_click");
            Assert.Contains("latitude=10", App.File(app, "suisei.ini"));
            Assert.False(App.Get<CEnhancedTimer>(app, "timerclocks").Enabled || App.Get<CEnhancedTimer>(app, "timercomp").Enabled);
        }
    }
}
