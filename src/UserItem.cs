/*
 * Draws a status card: a small coloured dot picked from the public state field, then the control's
 * Name as a title and its Text as a description on a light background. A constructor that takes
 * labels fills the right-click menu and gives each entry a positional name. The click handler maps
 * those names back to six events that report the card's Name and Text. Both constructors call
 * InitializeComponent first because it creates the menu strip and hooks up Paint.
 */
namespace AlviVan
{
    public class UserItem : PictureBox
    {
        private ContextMenuStrip uiContextMenuStrip1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// UserItem_Paint reads this to pick the dot colour. Assigning it does not repaint, so the
        /// caller must invalidate the control to show the new colour.
        /// </summary>
        public State state = State.None;

        public UserItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the menu with one entry per label, in array order. The array index goes into
        /// each entry's Name, and uiContextMenuStrip1_ItemClicked switches on that Name.
        /// </summary>
        public UserItem(String[] arrMenuItems)
        {
            InitializeComponent();
            // An empty array keeps the menu exactly as InitializeComponent built it, which has no
            // entries.
            if(arrMenuItems.Length == 0) return;
            uiContextMenuStrip1.Items.Clear();
            ToolStripItem[] toolStripItems = new ToolStripItem[arrMenuItems.Length];
            for (int i = 0; i < arrMenuItems.Length; i++)
            {
                // Labels {Open, Delete} become ToolStripMenuItem0 and ToolStripMenuItem1, which
                // raise MenuItem1ClickedEvent and MenuItem2ClickedEvent. A seventh or later entry
                // matches no case and raises nothing.
                ToolStripMenuItem menuItem = new ToolStripMenuItem 
                { 
                    Name = $"ToolStripMenuItem{i}", 
                    Size = new Size(180, 22),
                    Text = arrMenuItems[i] 
                };
                toolStripItems[i] = menuItem;
            }
            uiContextMenuStrip1.Items.AddRange(toolStripItems);


        }
        public void UserItem_Paint(object sender, PaintEventArgs e)
        {
            #region 绘制圆
            // The dot covers 10..25 on both axes. That lies within the title band's height but
            // left of the band's x = 35 start, so the band fill does not cover it. A state value
            // not listed here draws no dot.
            switch (state)
            {
                case State.None:
                    e.Graphics.FillEllipse(Brushes.Black, new Rectangle(10, 10, 15, 15));
                    break;
                case State.Pass:
                    e.Graphics.FillEllipse(Brushes.DarkGreen, new Rectangle(10, 10, 15, 15));
                    break;
                case State.Error:
                    e.Graphics.FillEllipse(Brushes.MediumVioletRed, new Rectangle(10, 10, 15, 15));
                    break;
                case State.Warn:
                    e.Graphics.FillEllipse(Brushes.Yellow, new Rectangle(10, 10, 15, 15));
                    break;
            }
            #endregion

            // The title band covers y 0..40 and the description band the rest. With the default
            // 310 x 100 size, the description band is 60 pixels high and starts at x = 10, under
            // the dot's column.
            RectangleF layoutRectangleF_name = new RectangleF(35, 0, Width, 40);
            e.Graphics.FillRectangle(Brushes.AliceBlue, layoutRectangleF_name);
            e.Graphics.DrawString(Name, Font, Brushes.Black, layoutRectangleF_name);
            RectangleF layoutRectangleF_desc = new RectangleF(10, 40, Width, Height - 40);
            e.Graphics.FillRectangle(Brushes.AliceBlue, layoutRectangleF_desc);
            e.Graphics.DrawString(Text, Font, Brushes.Black, layoutRectangleF_desc);
        }


        /// <summary>
        /// Each event stands for one menu position, first to sixth. Handlers receive the card's
        /// Name and Text, not the label of the clicked entry.
        /// </summary>
        public event MenuItem1ClickedHandler MenuItem1ClickedEvent;
        public event MenuItem2ClickedHandler MenuItem2ClickedEvent;
        public event MenuItem3ClickedHandler MenuItem3ClickedEvent;
        public event MenuItem4ClickedHandler MenuItem4ClickedEvent;
        public event MenuItem5ClickedHandler MenuItem5ClickedEvent;
        public event MenuItem6ClickedHandler MenuItem6ClickedEvent;

        private void uiContextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem is ToolStripMenuItem item)
            {
                switch (item.Name)
                {
                    case "ToolStripMenuItem0":
                        MenuItem1ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                    case "ToolStripMenuItem1":
                        MenuItem2ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                    case "ToolStripMenuItem2":
                        MenuItem3ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                    case "ToolStripMenuItem3":
                        MenuItem4ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                    case "ToolStripMenuItem4":
                        MenuItem5ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                    case "ToolStripMenuItem5":
                        MenuItem6ClickedEvent?.Invoke(this.Name, this.Text);
                        break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            uiContextMenuStrip1 = new ContextMenuStrip();
            uiContextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // uiContextMenuStrip1
            // 
            uiContextMenuStrip1.BackColor = Color.FromArgb(243, 249, 255);
            uiContextMenuStrip1.Font = new Font("宋体", 12F, FontStyle.Regular, GraphicsUnit.Point, 134);
            uiContextMenuStrip1.Name = "uiContextMenuStrip1";
            uiContextMenuStrip1.Size = new Size(181, 70);
            uiContextMenuStrip1.ItemClicked += uiContextMenuStrip1_ItemClicked;
            // 
            // UserItem
            // 
            ContextMenuStrip = uiContextMenuStrip1;
            Name = "UserItem";
            Size = new Size(310, 100);
            Paint += UserItem_Paint;
            uiContextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }

        public delegate void MenuItem1ClickedHandler(string name, string text);
        public delegate void MenuItem2ClickedHandler(string name, string text);
        public delegate void MenuItem3ClickedHandler(string name, string text);
        public delegate void MenuItem4ClickedHandler(string name, string text);
        public delegate void MenuItem5ClickedHandler(string name, string text);
        public delegate void MenuItem6ClickedHandler(string name, string text);
    }
}
