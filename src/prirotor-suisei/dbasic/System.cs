/*
 * Handles registration, the about text, the backlight toggle, minimizing to the tray and exit.
 * __main_registration checks suisei.key and returns "true" or "false" as strings. __main_app_start
 * sets var__main_registered from that result, and the status texts and the nag timer read the
 * flag. Minimize and restore switch between the main form and the tray icon created at start-up.
 * Both exit paths save the settings, stop the timers and dispose of the icon before ending the
 * application.
 */
namespace Dbasic
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    // Registration, about, backlight, minimize and exit.
    public partial class b4p
    {
        private string __main_registerpath()
        {
            return Path.Combine(this.AppPath, "suisei.key");
        }

        // Registered only when the second line of suisei.key is the key of the name on its first line.
        private string __main_registration()
        {
            string path = this.__main_registerpath();
            if (!File.Exists(path)) return "false";
            string[] lines = File.ReadAllLines(path);
            // A missing second line or a blank name counts as unregistered.
            if (lines.Length < 2 || lines[0].Trim() == "") return "false";
            // The name is trimmed and upper-cased before hashing, so letter case and surrounding
            // spaces in the name do not change the key.
            byte[] digest = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("Suisei " + lines[0].Trim().ToUpperInvariant()));
            // The first 8 digest bytes become 16 uppercase hex digits once BitConverter's dashes
            // are removed.
            string key = BitConverter.ToString(digest, 0, 8).Replace("-", "");
            // Dashes are removed from the entered key and it is upper-cased, so grouping and case
            // do not matter.
            return lines[1].Trim().Replace("-", "").ToUpperInvariant() == key ? "true" : "false";
        }

        private string registrationstatus()
        {
            return this.var__main_registered ? "Registered copy." : "Unregistered copy.";
        }

        private string __main_mnuregister_click()
        {
            this.__main_lababout.Text = this.registrationstatus() + "\n\nTo register, put your name and your key on two lines in\n" + this.__main_registerpath();
            this.__main_frmabout.Show();
            return "";
        }

        private string __main_timerreg_tick()
        {
            if (this.var__main_registered)
            {
                // The timer switches itself off once the copy is registered.
                this.__main_timerreg.Enabled = false;
                return "";
            }
            this.__main_lababout.Text = "Unregistered copy of Suisei.\n\nPlease register: File > Registration.";
            this.__main_frmabout.Show();
            return "";
        }

        private string __main_mnuabout_click()
        {
            this.__main_lababout.Text = "Suisei\n\nComet position for Pocket PC: where the selected comet is in your sky, with clocks, gauges, tables, charts and Google Sky files.\n\n"
                + this.registrationstatus();
            this.__main_frmabout.Show();
            return "";
        }

        private string __main_mnubacklight_click()
        {
            // The check mark is toggled first, and the backlight flag and hardware both follow it
            // before the change is saved.
            this.__main_mnubacklight.Checked = !this.__main_mnubacklight.Checked;
            this.var__main_backlight = this.Hardware.Backlight = this.__main_mnubacklight.Checked;
            return this.__main_saveinifile();
        }

        private string __main_mnuminimize_click()
        {
            this.__main_frmmain.Hide();
            // The form is hidden and only the tray icon stays visible. __main_ni_click reverses
            // both steps.
            this.__main_ni.Visible = true;
            return "";
        }

        private string __main_ni_click()
        {
            this.__main_frmmain.Show();
            this.__main_ni.Visible = false;
            return "";
        }

        private string __main_mnuexit_click()
        {
            return this.__main_exitprogram();
        }

        private string __main_frmmain_close()
        {
            return this.__main_exitprogram();
        }

        private string __main_exitprogram()
        {
            // Settings are saved before the timers stop and the icon is disposed of, whether the
            // exit comes from the menu or from closing the main form.
            this.__main_saveinifile();
            this.__main_timerclocks.Enabled = false;
            this.__main_timercomp.Enabled = false;
            this.__main_timerreg.Enabled = false;
            this.__main_timersid.Enabled = false;
            this.__main_ni.Visible = false;
            this.__main_ni.Dispose();
            Application.Exit();
            return "";
        }
    }
}
