/*
 * Pairs a SearchBox with a description text box in a single two-column row. The constructor links
 * the description box to the SearchBox as its DefaultTextControl and disables it. EntityType and
 * GetEntity<T> pass straight through to the SearchBox. ReadOnly applies to both boxes and to the
 * search trigger button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Enums;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Constants;
using Veltatec.Win.UI.Gui.Controls;

namespace Veltatec.Win.UI.Gui.UserControls
{
    public class UcEntitySearchBox : UserControl
    {
        public TableLayoutPanel tableLayoutPanel1;
        public SearchBox SearchBox;
        public PTextBox DefaultTextControl;

        private IContainer components = null;

        public UcEntitySearchBox()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which sets SearchBox.DefaultTextControl to
            // null; assigning it earlier would be overwritten.
            SearchBox.DefaultTextControl = DefaultTextControl;
            // Disabled so the user cannot edit it. ReadOnly later changes only its ReadOnly flag,
            // never Enabled.
            this.DefaultTextControl.Enabled = false;
        }

        /// <summary>
        /// Informa se o conteúdo está em modo readonly.
        /// </summary>
        public bool ReadOnly
        {
            // Write-only. Setting true also disables the trigger button so no search can be
            // started, and false re-enables it.
            set
            {
                SearchBox.ReadOnly = value;
                DefaultTextControl.ReadOnly = value;
                SearchBox.TriggerButton.Enabled = !value;
            }
        }

        /// <summary>
        /// Retorna o tipo da entidade que se trata no componente
        /// </summary>
        public Type EntityType
        {
            set
            {
                SearchBox.EntityType = value;
            }
            get
            {
                return SearchBox.EntityType;
            }
        }

        /// <summary>
        /// Retorna a entidade que veio buscada na tela se trata no componente
        /// </summary>
        public T GetEntity<T>() where T :IEntity
        {
            return SearchBox.GetEntity<T>();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 0 autosizes to the 100-pixel SearchBox and column 1 takes the rest. At the
        /// default width of 403, the description box gets 403 - 100 - 2 (left margin) = 301 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UcEntitySearchBox));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.SearchBox = new SearchBox();
            this.DefaultTextControl = new PTextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.SearchBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.DefaultTextControl, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.tableLayoutPanel1.Size = new Size(403, 24);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // SearchBox
            // 
            this.SearchBox.BorderColor = Color.Silver;
            this.SearchBox.BorderStyle = BorderStyle.FixedSingle;
            this.SearchBox.BorderWidth = 1;
            this.SearchBox.ColorEnabled = SystemColors.Window;
            this.SearchBox.ColorError = Color.FromArgb(255, 198, 186);
            this.SearchBox.ColorFocused = Color.FromArgb(255, 250, 210);
            this.SearchBox.DataType = DataType.Integer;
            this.SearchBox.Decimals = 2;
            this.SearchBox.DefaultTextControl = null;
            this.SearchBox.Expressions = null;
            this.SearchBox.FormSearchType = null;
            this.SearchBox.IsEnterTab = false;
            this.SearchBox.IsRequired = false;
            this.SearchBox.Location = new Point(0, 0);
            this.SearchBox.Margin = new Padding(0);
            this.SearchBox.Name = "SearchBox";
            this.SearchBox.ShowTriggerButton = true;
            this.SearchBox.Size = new Size(100, 20);
            this.SearchBox.TabIndex = 0;
            this.SearchBox.TextMaxLength = 0;
            this.SearchBox.TriggerImage = (Image)resources.GetObject("SearchBox.TriggerImage");
            // 
            // DefaultTextControl
            // 
            this.DefaultTextControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.DefaultTextControl.BorderColor = Color.Silver;
            this.DefaultTextControl.BorderStyle = BorderStyle.FixedSingle;
            this.DefaultTextControl.BorderWidth = 1;
            this.DefaultTextControl.ColorEnabled = SystemColors.Window;
            this.DefaultTextControl.ColorError = Color.FromArgb(255, 198, 186);
            this.DefaultTextControl.ColorFocused = Color.FromArgb(255, 250, 210);
            this.DefaultTextControl.DataType = DataType.Text;
            this.DefaultTextControl.Decimals = 2;
            this.DefaultTextControl.IsEnterTab = true;
            this.DefaultTextControl.IsRequired = false;
            this.DefaultTextControl.Location = new Point(102, 0);
            this.DefaultTextControl.Margin = new Padding(2, 0, 0, 0);
            this.DefaultTextControl.Name = "DefaultTextControl";
            this.DefaultTextControl.Size = new Size(301, 20);
            this.DefaultTextControl.TabIndex = 1;
            this.DefaultTextControl.TextMaxLength = 0;
            // 
            // UcEntitySearchBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new Padding(1);
            this.Name = "UcEntitySearchBox";
            this.Size = new Size(403, 24);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
