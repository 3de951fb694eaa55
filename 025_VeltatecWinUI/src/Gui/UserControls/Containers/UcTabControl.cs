/*
 * Implements a tab strip: each registered tab control is paired with a flat header button, and
 * only one tab at a time sits inside contentPanel. NewTab and AddTab record a control in panels
 * and buttonPanelDict. AddTab also puts its button in headerBar, while other tabs get their button
 * there when first shown through SetContent. Showing a tab goes through LoadTab, which raises the
 * cancellable TabIndexChange before swapping content and ActiveTab after. The active button is
 * marked only by carrying the content panel's BackColor instead of HeaderColor, and the paint
 * handlers read that to draw borders joining it to the content area.
 */
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Containers
{
    public class UcTabControl : UserControl
    {
        #region CONSTANTS
        /// <summary>
        /// Colour of every border line drawn around the buttons, the header bar and the content
        /// panel.
        /// </summary>
        private readonly Color borderColor = Color.Silver;
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Pen width for the content rectangle and the header's bottom line; at zero or below,
        /// every paint handler skips drawing, buttons included, though button borders always use
        /// width 2.
        /// </summary>
        public int BorderWidth { get; set; } = 2;
        /// <summary>
        /// Hides UserControl.BackColor and forwards it to contentPanel, so the tab area takes the
        /// colour and the active header button copies it. The getter falls back while contentPanel
        /// is null, but the setter needs contentPanel.
        /// </summary>
        public new Color BackColor
        {
            get => this.contentPanel == null ? Color.Transparent : contentPanel.BackColor;
            set => contentPanel.BackColor = value;
        }
        public new Padding Padding
        {
            get => this.contentPanel == null ? Padding.Empty : contentPanel.Padding;
            set => contentPanel.Padding = value;
        }
        public Color HeaderColor { get; set; }
        public Color HeaderForeColor { get; set; }
        public Color HeaderBarBackColor
        {
            get => this.headerBar == null ? Color.Transparent : headerBar.BackColor;
            set => headerBar.BackColor = value;
        }
        public int HeaderHeight
        {
            get => this.headerHeight;
            set => SetHeaderHeight(value);
        }
        public Padding HeaderPadding { get => headerBar.Padding; set => headerBar.Padding = value; }
        public Font HeaderFont { get => this.headerBar.Font; set => this.headerBar.Font = value; }
        [Browsable(false)]
        public Panel LogoContent => this.pnlLogoContent;
        [Browsable(false)]
        public Panel ContentPanel => this.contentPanel;
        #endregion
        #region PRIVATE FIELDS
        /// <summary>
        /// Holds every registered tab at most once; ContainsTab and the index passed to
        /// TabIndexChange read it in HashSet enumeration order.
        /// </summary>
        private HashSet<Control> panels;
        /// <summary>
        /// Maps each tab in panels to its header button; NewTab and CloseTab fill and empty it
        /// together with panels.
        /// </summary>
        private IDictionary<Control, PButton> buttonPanelDict;
        /// <summary>
        /// Height given to new buttons and to pnlLogoContent; change it through HeaderHeight so
        /// existing buttons follow.
        /// </summary>
        private int headerHeight = 41;
        #endregion
        #region CONTROLS
        private IContainer components = null;
        private TableLayoutPanel pnlMain;
        private FlowLayoutPanel headerBar;
        internal Panel contentPanel;
        private Panel pnlLogoContent;
        #endregion
        #region EVENTS
        /// <summary>
        /// Raised before a different tab is shown, with the new tab as sender; setting Cancelled
        /// keeps the previous tab.
        /// </summary>
        public event EventHandler<TabItemChangeEventArgs> TabIndexChange;
        /// <summary>
        /// Raised with the tab as sender after it is shown or re-selected.
        /// </summary>
        public event EventHandler ActiveTab;
        #endregion
        #region CONSTRUCTORS
        public UcTabControl()
        {
            InitializeComponent();
            InitComponents();
        }
        #endregion
        #region PRIVATE METHODS
        private void InitComponents()
        {
            AutoScaleMode = AutoScaleMode.None;
            HeaderColor = Color.DimGray;
            HeaderForeColor = Color.Black;
            panels = new HashSet<Control>();
            buttonPanelDict = new Dictionary<Control, PButton>();
            headerBar.AutoSize = true;
            headerBar.BackColor = Color.Transparent;
            // InitializeComponent's this.BackColor = Transparent already went through the hiding
            // property to contentPanel; this line replaces it with GhostWhite.
            contentPanel.BackColor = Color.GhostWhite;
            pnlLogoContent.Height = headerHeight;
        }
        /// <summary>
        /// Matches the exact runtime type, so a subclass of t does not count; OpenTab&lt;T&gt;()
        /// uses OfType and does match subclasses.
        /// </summary>
        public bool ContainsTab(Type t) => panels?.Any(p => p.GetType() == t) == true;
        public bool ContainsTab(Control container) => panels?.Contains(container) == true;

        /// <summary>
        /// Registers a new T, which needs a public parameterless constructor, or returns the
        /// existing one; it neither shows the tab nor puts its button in the header, and text is
        /// ignored for an existing tab. It throws when AddTab(Control) has registered more than one
        /// T.
        /// </summary>
        public T NewTab<T>(string text) where T : Control
        {
            T tab;
            if (!ContainsTab(typeof(T))) 
            { 
                tab = Activator.CreateInstance<T>();
                NewTab(tab, text);
            }
            else
            {
                Control[] tabs = panels.Where(t => t.GetType() == typeof(T)).ToArray();
                if(tabs.Length > 1)
                {
                    throw new InvalidOperationException($"Duplicate tab of '" + typeof(T).FullName + "'.");
                }
                tab = (T)tabs.FirstOrDefault();
            }
            return tab;
        }  
        /// <summary>
        /// Does the same lookup as NewTab&lt;T&gt; and then calls LoadTab, so the tab is shown and
        /// its button added to the header on first open.
        /// </summary>
        public T OpenTab<T>(string text) where T : Control
        {
            T tab;
            if (!ContainsTab(typeof(T))) 
            { 
                tab = Activator.CreateInstance<T>();
                NewTab(tab, text);
            }
            else
            {
                Control[] tabs = panels.Where(t => t.GetType() == typeof(T)).ToArray();
                if(tabs.Length > 1)
                {
                    throw new InvalidOperationException($"Duplicate tab of '" + typeof(T).FullName + "'.");
                }
                tab = (T)tabs.FirstOrDefault();
            }
            LoadTab(tab);
            return tab;
        }
        /// <summary>
        /// A control that is not registered is ignored rather than added.
        /// </summary>
        public void OpenTab(Control tab)
        {
            if (ContainsTab(tab)) LoadTab(tab);
        }
        /// <summary>
        /// Does nothing when no registered tab is a T.
        /// </summary>
        public void OpenTab<T>()
        {
            Control tab = panels.OfType<T>().Cast<Control>().FirstOrDefault();
            if (tab != null) LoadTab(tab);
        }
        public void AddTab<T>(string text) where T : Control
        {
            T tab = Activator.CreateInstance<T>();
            if (tab == null) throw new InvalidOperationException($"Class '" + typeof(T).FullName + "' not found.");
            AddTab(tab, text);
        }
        public void AddTab(Control tab, string text)
        {
            PButton button = null;
            AddTab(tab, text, ref button);
        }
        /// <summary>
        /// Unlike NewTab, this puts the button in headerBar at once; for a tab already registered
        /// it only returns the existing button through the ref.
        /// </summary>
        public void AddTab(Control tab, string text, ref PButton button)
        {
            if(ContainsTab(tab)) button = buttonPanelDict[tab];
            else
            {
                NewTab(tab, text);
                button = buttonPanelDict[tab];
                // headerBar already holds pnlLogoContent, so this normally runs; it also sets the
                // new button's hover and press colours to HeaderColor.
                if (headerBar.Controls.Count >= 1) AtualizarCoresBotoesHeaderBar(button, false);
                headerBar.Controls.Add(button);
            }
        }
        /// <summary>
        /// The early exit checks for any tab of the same type, not for this instance. Each removal
        /// below checks first, so an unregistered instance of a registered type removes nothing but
        /// still causes a switch. Afterwards the last tab in enumeration order is loaded, even when
        /// the closed tab was not the one shown.
        /// </summary>
        public void CloseTab(Control tab)
        {
            if(!ContainsTab(tab.GetType())) return;

            if(buttonPanelDict.ContainsKey(tab))
            {
                PButton button = buttonPanelDict[tab];
                headerBar.Controls.Remove(button);
                buttonPanelDict.Remove(tab);
            }

            if(panels.Contains(tab))
            {
                panels.Remove(tab);
            }

            if(contentPanel.Controls.Contains(tab))
            {
                contentPanel.Controls.Remove(tab);
            }

            // With no tabs left, the content panel is simply left empty.
            if(panels.Count > 0)
            {
                LoadTab(panels.LastOrDefault());
            }
        }
        private void NewTab(Control tab, string text)
        {
            if(ContainsTab(tab)) return;

            // Fill plus a zero margin makes the tab take up contentPanel's padded area.
            tab.Dock = DockStyle.Fill;
            tab.Margin = new Padding(0);
            panels.Add(tab);
            buttonPanelDict.Add(tab, NewButton(tab, text));
        }
        private PButton NewButton(Control tab, string text)
        {
            // Name counts headerBar's children, including pnlLogoContent; for example, the logo
            // plus one button gives btn3.
            PButton button = new PButton()
            {
                Text = text,
                Height = headerHeight,
                TabStop = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowOnly,
                Margin = new Padding(0, 0, 5, 0),
                FlatStyle = FlatStyle.Flat,
                BackColor = HeaderColor,
                ForeColor = HeaderForeColor,
                Name = $"btn{headerBar.Controls.Count + 1}"
            };
            button.FlatAppearance.BorderSize = 0;
            button.Paint += Button_Paint;
            // Clicks go through LoadTab with the captured tab, so clicking the tab already shown
            // re-selects it.
            button.Click += (sender, e) => LoadTab((PButton)sender, tab);
            return button;
        }
        private void SetHeaderHeight(int value)
        {
            headerHeight = value;
            this.pnlLogoContent.Height = value;
            // Before InitComponents the dictionary does not exist, so only the logo panel is
            // resized.
            if(this.buttonPanelDict == null) return;
            foreach(KeyValuePair<Control, PButton> pair in buttonPanelDict)
            {
                pair.Value.Height = value;
            }
        }

        private void AplicarBordaNoBotao(PButton button, Graphics graphics)
        {
            // The active button is recognised only by a BackColor that differs from HeaderColor;
            // if the content BackColor equals HeaderColor, the active button is drawn like the
            // others.
            if (button.BackColor == HeaderColor)
            {
                button.DrawBottonLine(graphics, borderColor, 2);
            }
            else
            {
                button.DrawLeftLine(graphics, borderColor);
                button.DrawTopLine(graphics, borderColor, 2);
                button.DrawRightLine(graphics, borderColor);
                // Drawing the bottom line in the content colour covers the header's underline
                // below the active button, joining it to the content area.
                button.DrawBottonLine(graphics, BackColor, 2);
            }
        }
        private void AplicarBordaNoContentPanel(Control panel, Graphics graphics)
        {
            using (Pen borderPen = new Pen(borderColor, BorderWidth))
            {
                // Starting one pixel above the panel and one pixel taller pushes the top edge
                // mostly outside the clip, which leaves the header underline as the top border.
                graphics.DrawRectangle(borderPen, 0, -1, panel.Width, panel.Height + 1);
            }
        }
        private void AplicarBordaNoHeaderPanel(Control panel, Graphics graphics)
        {
            panel.DrawBottonLine(graphics, borderColor, BorderWidth);
        }
        private void Button_Paint(object sender, PaintEventArgs e)
        {
            if (BorderWidth > 0 && sender is PButton button)
            {
                AplicarBordaNoBotao(button, e.Graphics);
            }
        }
        private void ContentPanel_Paint(object sender, PaintEventArgs e)
        {
            if (BorderWidth > 0)
            {
                AplicarBordaNoContentPanel((Control)sender, e.Graphics);
            }
        }
        private void HeaderPanel_Paint(object sender, PaintEventArgs e)
        {
            if (BorderWidth > 0)
            {
                AplicarBordaNoHeaderPanel((Control)sender, e.Graphics);
            }
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a tab not registered here.
        /// </summary>
        private void LoadTab(Control tab)
        {
            LoadTab(buttonPanelDict[tab], tab);
        }

        private void LoadTab(PButton button, Control tab)
        {
            // Control.Enabled is also false when headerBar is disabled, so
            // HabilitarHeaderBar(false) blocks programmatic opens as well as clicks.
            if (!button.Enabled) return;

            // Re-selecting the tab already shown only refreshes colours and focus and raises
            // ActiveTab, not TabIndexChange.
            if (contentPanel.Controls.Contains(tab))
            {
                AtualizarCoresBotoesHeaderBar(button);
                contentPanel.Focus();
                contentPanel.SendTab();
                if (contentPanel.Controls.Count > 0)
                {
                    ActiveTab?.Invoke(tab, EventArgs.Empty);
                }
            }
            else
            {
                Control pControl = null;
                PButton pButton = null;
                // SetContent keeps at most one child in contentPanel, so Controls[0] is the shown
                // tab, and it must still have a button entry.
                if (contentPanel.Controls.Count > 0)
                {
                    pControl = contentPanel.Controls[0];
                    pButton = buttonPanelDict[pControl];
                }
                if (TabIndexChange != null)
                {
                    int tabIndex = panels.ToList().IndexOf(tab);
                    TabItemChangeEventArgs e = new TabItemChangeEventArgs(tabIndex);
                    TabIndexChange(tab, e);
                    if (e.Cancelled)
                    {
                        // If nothing was shown before, both values are null and the content stays
                        // empty.
                        SetContent(pControl, pButton);
                        return;
                    }
                }
                SetContent(tab, button);
                ActiveTab?.Invoke(tab, EventArgs.Empty);
            }
        }

        /// <summary>
        /// With updateAll false, only the given button gets the inactive colours. Otherwise it
        /// becomes the active button with the content BackColor, and every other header button goes
        /// inactive. Hover and press colours are set equal to the back colour so flat buttons do
        /// not change under the mouse, and Invalidate repaints the borders for the new state.
        /// </summary>
        private void AtualizarCoresBotoesHeaderBar(PButton button, bool updateAll = true)
        {
            if (!updateAll)
            {
                button.ForeColor = this.HeaderForeColor;
                button.BackColor = this.HeaderColor;
                button.FlatAppearance.MouseDownBackColor = this.HeaderColor;
                button.FlatAppearance.MouseOverBackColor = this.HeaderColor;
                button.Invalidate();
                return;
            }

            foreach (var item in headerBar.Controls.OfType<PButton>())
            {
                if (!item.Equals(button))
                {
                    item.ForeColor = this.HeaderForeColor;
                    item.BackColor = this.HeaderColor;
                    item.FlatAppearance.MouseDownBackColor = this.HeaderColor;
                    item.FlatAppearance.MouseOverBackColor = this.HeaderColor;
                }
                else
                {
                    item.ForeColor = this.HeaderForeColor;
                    item.BackColor = this.BackColor;
                    item.FlatAppearance.MouseDownBackColor = this.BackColor;
                    item.FlatAppearance.MouseOverBackColor = this.BackColor;
                }
                item.Invalidate();
            }
        }

        private void AddButtonToHeaderBar(PButton pButton)
        {
            if (!headerBar.Controls.Contains(pButton))
            {
                headerBar.Controls.Add(pButton);
            }
        }

        private void SetContent(Control pControl, PButton pButton)
        {
            // Tabs registered through NewTab or OpenTab<T> get their button into the header here,
            // on first display.
            AddButtonToHeaderBar(pButton);
            AtualizarCoresBotoesHeaderBar(pButton);
            if (pControl == null) return;

            if (contentPanel.Controls.Contains(pControl))
            {
                pControl.Focus();
            }
            else
            {
                // Clear removes the old tab without disposing it, so it stays in panels and can be
                // shown again.
                contentPanel.Controls.Clear();
                contentPanel.Controls.Add(pControl);
                // Update paints the new tab at once instead of waiting for the message queue.
                contentPanel.Update();
                pControl.Focus();
            }
        }

        public PButton GetButtonBarByTab(Control tab)
        {
            // The result is null only before InitComponents; an unregistered tab throws instead.
            if(buttonPanelDict == null) return null;
            return !buttonPanelDict.ContainsKey(tab)
                ? throw new InvalidOperationException($"Tab '" + tab.GetType().Name + "' not found.")
                : buttonPanelDict[tab];
        }
        /// <summary>
        /// Disabling the header bar disables every tab button with it, which also makes LoadTab
        /// refuse to switch.
        /// </summary>
        public void HabilitarHeaderBar(bool b)
        {
            headerBar.Enabled = b;
        }
        #endregion
        #region DESIGNER
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a single-column layout with headerBar in the auto-sized top row and contentPanel
        /// filling the rest. headerBar holds pnlLogoContent first, so tab buttons flow after it,
        /// and both panels' Paint events feed the border handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMain = new TableLayoutPanel();
            this.headerBar = new FlowLayoutPanel();
            this.pnlLogoContent = new Panel();
            this.contentPanel = new Panel();
            this.pnlMain.SuspendLayout();
            this.headerBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = Color.Transparent;
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.headerBar, 0, 0);
            this.pnlMain.Controls.Add(this.contentPanel, 0, 1);
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Margin = new Padding(0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new RowStyle());
            this.pnlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlMain.Size = new Size(555, 368);
            this.pnlMain.TabIndex = 0;
            // 
            // headerBar
            // 
            this.headerBar.BackColor = Color.Transparent;
            this.headerBar.Controls.Add(this.pnlLogoContent);
            this.headerBar.Dock = DockStyle.Top;
            this.headerBar.Location = new Point(0, 0);
            this.headerBar.Margin = new Padding(0);
            this.headerBar.Name = "headerBar";
            this.headerBar.Padding = new Padding(10, 0, 10, 0);
            this.headerBar.Size = new Size(555, 42);
            this.headerBar.TabIndex = 0;
            this.headerBar.Paint += new PaintEventHandler(this.HeaderPanel_Paint);
            // 
            // pnlLogoContent
            // 
            this.pnlLogoContent.Location = new Point(10, 0);
            this.pnlLogoContent.Margin = new Padding(0);
            this.pnlLogoContent.Name = "pnlLogoContent";
            this.pnlLogoContent.Size = new Size(82, 36);
            this.pnlLogoContent.TabIndex = 0;
            // 
            // contentPanel
            // 
            this.contentPanel.BackgroundImageLayout = ImageLayout.Center;
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(0, 42);
            this.contentPanel.Margin = new Padding(0);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Padding = new Padding(1);
            this.contentPanel.Size = new Size(555, 326);
            this.contentPanel.TabIndex = 0;
            this.contentPanel.Paint += new PaintEventHandler(this.ContentPanel_Paint);
            // 
            // UcTabControl
            // 
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.pnlMain);
            this.Margin = new Padding(0);
            this.Name = "UcTabControl";
            this.Size = new Size(555, 368);
            this.pnlMain.ResumeLayout(false);
            this.headerBar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
