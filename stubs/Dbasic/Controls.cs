// Stand-in for the Basic4ppc runtime controls, which ship with every compiled Basic4ppc program and
// can't be had: small classes on the real Windows Forms controls, with only the members that Main.cs
// sets and the subs call. AddEvents() binds a control's events to the sub registered in b4p.htSubs
// under name + "_" + event.
namespace Dbasic.EnhancedControls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    internal static class Subs
    {
        private static Hashtable failed = new Hashtable();

        // Runs the sub registered under key, if there is one; its first exception is shown once.
        public static void Raise(b4p app, string key, params string[] args)
        {
            Delegate sub = app.htSubs[key] as Delegate;
            if (sub == null) return;
            try { sub.DynamicInvoke(args); }
            catch (TargetInvocationException e)
            {
                if (failed.Contains(key)) return;
                failed[key] = true;
                MessageBox.Show(e.InnerException.ToString(), "Error in sub " + key);
            }
        }
    }

    public class CEnhancedForm : Form
    {
        public string name;
        public Graphics graphics;
        private b4p app;

        public CEnhancedForm(b4p app)
        {
            this.app = app;
            this.ClientSize = new Size(240, 268);
            this.BackgroundImage = new Bitmap(240, 268);
            this.graphics = Graphics.FromImage(this.BackgroundImage);
        }

        public void AddEvents()
        {
            this.MouseDown += delegate(object s, MouseEventArgs e) { Subs.Raise(this.app, this.name + "_mousedown", e.X.ToString(), e.Y.ToString()); };
            this.FormClosing += delegate(object s, FormClosingEventArgs e)
            {
                if (e.CloseReason != CloseReason.UserClosing) return;
                if (this != this.app.mainForm)
                {
                    e.Cancel = true;
                    this.Hide();
                }
                Subs.Raise(this.app, this.name + "_close");
            };
        }

        // A form that is shown comes to the front, as on the device.
        public new void Show()
        {
            base.Show();
            this.BringToFront();
        }

        // The screen stays 240 x 268 under a menu.
        protected override void OnLoad(EventArgs e)
        {
            this.ClientSize = new Size(240, 268);
            base.OnLoad(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible && this.app.mainForm == null) this.app.mainForm = this;
            base.OnVisibleChanged(e);
        }
    }

    public class CEnhancedImageButton : Control
    {
        public string name, imageMode;
        public bool Transparent;
        public Image MyBitmap;
        private b4p app;

        public CEnhancedImageButton(b4p app)
        {
            this.app = app;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public void AddEvents()
        {
            this.Click += delegate { Subs.Raise(this.app, this.name + "_click"); };
        }

        protected override void OnTextChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);
            if (this.MyBitmap != null)
            {
                if (this.imageMode == "cStretchImage") e.Graphics.DrawImage(this.MyBitmap, this.ClientRectangle);
                else e.Graphics.DrawImage(this.MyBitmap, 0, 0);
            }
            StringFormat centre = new StringFormat();
            centre.Alignment = StringAlignment.Center;
            centre.LineAlignment = StringAlignment.Center;
            e.Graphics.DrawString(this.Text, this.Font, new SolidBrush(this.ForeColor), this.ClientRectangle, centre);
        }
    }

    public class CEnhancedTable : DataGridView
    {
        public string name;
        private b4p app;

        public CEnhancedTable(b4p app, string name)
        {
            this.app = app;
            this.name = name;
            this.ReadOnly = true;
            this.AllowUserToAddRows = false;
            this.RowHeadersVisible = false;
            this.MultiSelect = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public Color propColor
        {
            set { this.BackgroundColor = value; this.DefaultCellStyle.BackColor = value; }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            this.DefaultCellStyle.ForeColor = this.ForeColor;
            base.OnForeColorChanged(e);
        }

        public void AddEvents()
        {
            this.CellClick += delegate(object s, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
                Subs.Raise(this.app, this.name + "_selectionchanged", this.Columns[e.ColumnIndex].Name, e.RowIndex.ToString());
            };
        }

        // A header tap sorts nothing: the subs read a tapped row's index as its line in the data.
        public void AddCol(string title, int width)
        {
            DataGridViewColumn column = this.Columns[this.Columns.Add(title, title)];
            column.Width = width;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        public int SelectedRow
        {
            get { return this.SelectedRows.Count > 0 ? this.SelectedRows[0].Index : -1; }
        }

        // No row is selected until one is tapped.
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            this.ClearSelection();
        }

        public string Cell(string column, int row)
        {
            return (string)this.Rows[row].Cells[column].Value;
        }

        public void Clear()
        {
            this.Rows.Clear();
            this.Columns.Clear();
        }
    }

    public class CEnhancedMenu : MenuItem
    {
        public string name;
        private b4p app;

        public CEnhancedMenu(b4p app) { this.app = app; }

        public void AddToObject(string parent)
        {
            Form form = this.app.htControls[parent] as Form;
            if (form == null)
            {
                ((MenuItem)this.app.htControls[parent]).MenuItems.Add(this);
                return;
            }
            if (form.Menu == null) form.Menu = new MainMenu();
            form.Menu.MenuItems.Add(this);
        }

        public void AddEvents()
        {
            this.Click += delegate { Subs.Raise(this.app, this.name + "_click"); };
        }
    }

    public class CEnhancedTextBox : TextBox
    {
        public string name;
        private b4p app;

        public CEnhancedTextBox(b4p app) { this.app = app; }

        public bool multiline
        {
            set { this.Multiline = value; if (value) this.ScrollBars = ScrollBars.Vertical; }
        }

        // A key whose sub took the focus away is not typed.
        public void AddEvents()
        {
            this.KeyPress += delegate(object s, KeyPressEventArgs e)
            {
                Subs.Raise(this.app, this.name + "_keypress", e.KeyChar.ToString());
                e.Handled = !this.Focused;
            };
        }
    }

    public class CEnhancedButton : Button
    {
        public string name;
        private b4p app;

        public CEnhancedButton(b4p app) { this.app = app; }

        public void AddEvents()
        {
            this.Click += delegate { Subs.Raise(this.app, this.name + "_click"); };
        }
    }

    public class CEnhancedLabel : Label
    {
        public string name;

        public CEnhancedLabel(b4p app) { }
    }

    public class CEnhancedPanel : Panel
    {
        public string name;

        public CEnhancedPanel(b4p app) { }

        public void AddEvents() { }
    }

    public class CEnhancedListBox : ListBox
    {
        public string name;
        private b4p app;

        public CEnhancedListBox(b4p app) { this.app = app; }

        public void AddEvents()
        {
            this.SelectedIndexChanged += delegate
            {
                if (this.SelectedIndex >= 0) Subs.Raise(this.app, this.name + "_selectionchanged", this.SelectedIndex.ToString(), this.SelectedItem.ToString());
            };
        }
    }

    public class CEnhancedTimer : Timer
    {
        public string name;
        private b4p app;

        public CEnhancedTimer(b4p app) { this.app = app; }

        public void AddEvents()
        {
            this.Tick += delegate { Subs.Raise(this.app, this.name + "_tick"); };
        }
    }
}
