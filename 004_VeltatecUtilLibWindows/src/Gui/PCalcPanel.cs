/*
 * A borderless WinForms pocket calculator. Digits go into a display text box, operands are kept on
 * a stack, and the pending operator is applied when the next operator or equals arrives, with each
 * entry echoed onto a multiline tape box. Key presses and button clicks both lead into AddChar,
 * DoOpChar, DoEqualsChar and DoPercentChar. These share the fields restart, isInEquals, lastOp and
 * stack, so the order of calls decides what gets pushed and popped. Setting ResultControl or
 * AnchorControl places the form next to that control, and ResultControl also records the control's
 * text as the start value. Escape or the X button puts that start value back into result and
 * closes, Accept closes keeping the display, and callers then read Result or StringResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;

namespace Veltatec.Util.Lib.Windows.Gui
{
    /// <summary>
    /// Implements the graphical and functional aspects of a POCKET calculator.
    /// </summary>
    public class PCalcPanel : System.Windows.Forms.Form
  {
    /// <summary>
    /// Pending binary operator; (char)0 means none, and then neither DoLastOp nor DoEqualsChar
    /// computes anything.
    /// </summary>
    private char lastOp = (char)0;
    /// <summary>
    /// Operand stack: DoLastOp pops two values and pushes one, so it normally holds one or two
    /// values.
    /// </summary>
    private Stack<double> stack = new Stack<double>();
    /// <summary>
    /// Mirrors the last text passed to SetDisplay; Result and StringResult read it, and cancelling
    /// overwrites it with startValue.
    /// </summary>
    private string result = "0";
    private string startValue = string.Empty;
    /// <summary>
    /// True after an operator or equals, so the next digit replaces the display instead of
    /// appending, and DoOpChar skips pushing a value already on the stack.
    /// </summary>
    private bool restart = true;
    /// <summary>
    /// Set by the first equals; makes DoLastOp push the right operand back so repeated equals
    /// repeats the last operation.
    /// </summary>
    private bool isInEquals = false;
    private bool autoEvaluatePercentKey = false;
    private bool centered = false;
    private System.Windows.Forms.Control resultControl = null;
    private System.Windows.Forms.Control anchorControl = null;
    /// <summary>
    /// Whole tape text shown in txtBobina; it only grows, and ResetAll empties it.
    /// </summary>
    private StringBuilder builder = new StringBuilder();
    /// <summary>
    /// Characters typed since the last tape line; DoOpChar writes a tape line only when this is
    /// non-empty.
    /// </summary>
    private string numerosDigitados = "";

    private TableLayoutPanel pnlPrincipal;
    private TableLayoutPanel tableLayoutPanel1;
    private TextBox txtBobina;
    private TextBox txtDisplay;
    private FlowLayoutPanel flowLayoutPanel1;
    private Button btnOperBacspace;
    private Button btnOperCE;
    private Button btnOperClear;
    private Button btnSair;
    private FlowLayoutPanel flowLayoutPanel2;
    private Button btnOperPercent;
    private Button btnOperDividir;
    private Button btnOperMultiplicar;
    private Button btnOperSubtrair;
    private FlowLayoutPanel flowLayoutPanel3;
    private Button btnNum7;
    private Button btnNum8;
    private Button btnNum9;
    private Button btnOperAdicionar;
    private Button btnNum4;
    private Button btnNum5;
    private Button btnNum6;
    private FlowLayoutPanel flowLayoutPanel4;
    private Button btnNum1;
    private Button btnNum2;
    private Button btnNum3;
    private Button btnNum0;
    private Button btnNumDecimalSep;
    private Button btnOperEnter;

    /// <summary>
    /// Necessary component designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public PCalcPanel()
    {
        InitializeComponent();

        GetSeparatorChar();
    }

        private void pnlPrincipal_Paint(object sender, PaintEventArgs e)
        {
            base.OnPaint(e);

            // Both shapes use the clip rectangle, so they are drawn around whatever area is being
            // repainted rather than always the full panel.
            e.Graphics.DrawLine(new Pen(Color.CadetBlue, 1),
                e.ClipRectangle.Left, e.ClipRectangle.Top,
                e.ClipRectangle.Width, 0);
            e.Graphics.DrawRectangle(new Pen(Color.SkyBlue, 1), e.ClipRectangle.Left, e.ClipRectangle.Top - 2, e.ClipRectangle.Width - 1, e.ClipRectangle.Height);
        }

    /// <summary>
    /// <see cref="Form.OnLoad"/>
    /// </summary>
    /// <param name="e"><see cref="Form.OnLoad"/></param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      this.HookAnchorEvents(true);
      // Captures the ResultControl text so a later cancel can restore it.
      this.InitStartValue();
    }

    /// <summary>
    /// <see cref="Form.OnClosed"/>
    /// </summary>
    /// <param name="e"><see cref="Form.OnClosed"/></param>
    protected override void OnClosed(EventArgs e)
    {
      this.HookAnchorEvents(false);
      base.OnClosed(e);
    }

    /// <summary>
    /// <see cref="Form.OnKeyUp"/> The 'ESC' char is handled at KeyUp
    /// event because it doesn't fire the KeyPress.
    /// </summary>
    /// <param name="e"><see cref="Form.OnKeyUp"/></param>
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      if (e.KeyCode == Keys.Escape)
        this.CancelAndClose();
    }

    /// <summary>
    /// <see cref="Form.OnKeyPress"/>
    /// </summary>
    /// <param name="e"><see cref="Form.OnKeyPress"/></param>
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      // Marking every key handled keeps typed characters out of the focused display box, so its
      // text changes only through AddChar and SetDisplay; KeyPreview, set in InitializeComponent,
      // lets the form see keys first.
      e.Handled = true;

      char key = e.KeyChar;
      // Digits and the culture's decimal separator extend the number; Enter arrives as '\r' and
      // evaluates like '='; any other character is ignored.
      if (char.IsDigit(key) || key == this.GetSeparatorChar())
        this.AddChar(key);
      else
        switch (key)
        {
          case '+':
          case '-':
          case '*':
          case '/':
            this.DoOpChar(key);
            break;
          case '%':
            this.DoPercentChar();
            break;
          case '\r':
          case '=':
            this.DoEqualsChar();
            break;
        }
    }

        private void HookAnchorEvents(bool hook)
        {
            Control a = GetAnchorControl();
            while (a != null)
            {
                a = a.Parent;
            }
            if (hook)
            {
                a = GetAnchorControl();
                while (a != null)
                {
                    a = a.Parent;
                }

                a = GetAnchorControl();
                // The loops above have no effect; when hook is true and an anchor exists, this
                // form is made owned by the anchor's form.
                if (a != null)
                {
                    this.Owner = a.FindForm();
                }
            }
        }

    // return the passed control, if there is any, or the anchorControl
    // as the control used to show the panel.
    private Control GetAnchorControl()
    {
      // ResultControl takes precedence over AnchorControl for positioning and ownership.
      if (this.resultControl != null)
        return this.resultControl;
      return this.anchorControl;
    }

    // Get the current separator char for decimals
    // System dependent
    private char GetSeparatorChar()
    {
      CultureInfo ci = CultureInfo.CurrentCulture;
      string sep = ci.NumberFormat.NumberDecimalSeparator;
      // Falls back to ',' for an empty separator; only the first character of a longer separator
      // is used.
      if (string.IsNullOrEmpty(sep))
        return ',';
      return sep[0];
    }

    private void SetDisplay(string s)
    {
      // Keeps result equal to the display text, so every displayed value is also what Result
      // reports.
      this.txtDisplay.Focus();
      this.result = s;
      this.txtDisplay.Text = s;
    }
        private void SetDisplayBobina(string s)
        {
            this.txtBobina.Text = s;
        }
    private void AddChar(char c)
    {
      string content = this.txtDisplay.Text;

      // A second separator is rejected only while continuing an entry; after restart the separator
      // begins a fresh number.
      if ((c == this.GetSeparatorChar()) && content.Contains(this.GetSeparatorChar().ToString()) && 
          !this.restart)
        return;

      if (content == "0")
        content = c.ToString();
      else
        content += c.ToString();

      this.SetDisplay(content);

      // On restart the appended text is replaced by the single key. Example: after "22 +", typing
      // 3 briefly shows "223", then "3", and restart becomes false.
      if (this.restart)
      {
        this.SetDisplay(c.ToString());
        this.restart = false;
        numerosDigitados = c.ToString();
      }
      else
      {
        numerosDigitados = content;
      }
    }

    /// <summary>
    /// Parses the display with the current culture; text that fails to parse counts as 0.
    /// </summary>
    private double DisplayValue
    {
      get
      {
        double result = 0;
        //
        if (double.TryParse(this.txtDisplay.Text, out result))
          return result;
        return 0;
      }
    }

    private void DoLastOp()
    {
      // Set before the guard, so even an operator that computes nothing makes the next digit start
      // a new number.
      this.restart = true;
      //
      if (this.lastOp == (char)0 || this.stack.Count == 1)
        return;
      //
      double rhs = this.stack.Pop();
      // Popped in reverse: the right operand is on top. Example "22 + 3 +": the stack [22, 3]
      // becomes [25].
      double lhs = this.stack.Pop();
      //
      switch (this.lastOp)
      {
        case '+':
          this.stack.Push(lhs + rhs);
          break;
        case '-':
          this.stack.Push(lhs - rhs);
          break;
        case '*':
          this.stack.Push(lhs * rhs);
          break;
        case '/':
          // Double division by zero yields Infinity or NaN instead of throwing.
          this.stack.Push(lhs / rhs);
          break;
      }

      //
      this.SetDisplay(this.stack.Peek().ToString());
      // Writes the result as a tape line ending in " =" and clears numerosDigitados.
      AddTextoBobina(this.stack.Peek().ToString() + " =\r\n", true);
      // save value typed to try latter
      // in case of chain entry like:
      // 22 + 22 = = = = = = = = = = = =
      // where last op is pressed many times.
      if (this.isInEquals)
      {
        // Trace "22 + 22 = =": the first equals gives [22, 22], computes 44 and re-pushes 22 for
        // [44, 22]; the second equals pops those and shows 66.
        this.stack.Push(rhs);
      }
    }

        private void AddTextoBobina(String texto, bool resetaNumerosDigitados)
        {
            // Appends and then shows the entire accumulated tape, not just the new line.
            builder.Append(texto);
            SetDisplayBobina(builder.ToString());
            if (resetaNumerosDigitados)
            {
                numerosDigitados = "";
            }
        }

    private void DoOpChar(char op)
    {
      // reset stack because it is a new start
      if (this.isInEquals)
      {
        // After equals the stack is cleared; because restart is then true and the stack is empty,
        // the shown result is pushed as the new left operand.
        this.stack.Clear();
        // Two operators in a row: "5 + -" pushes nothing the second time, DoLastOp returns on one
        // operand, so only lastOp changes to '-'.
        this.isInEquals = false;
      }
      // put value on display onto the stack
      if (!this.restart || this.stack.Count == 0)
        this.stack.Push(this.DisplayValue);
      //
      if(!numerosDigitados.Equals(""))
                AddTextoBobina(numerosDigitados + " " + op + "\r\n", true);
      // make the operation
      this.DoLastOp();
      // save last op pressed
      this.lastOp = op;
    }

    private void DoEqualsChar()
    {
        // Equals with no pending operator is ignored.
        if (this.lastOp == (char)0)
            return;
        // Only the first equals pushes the display as the right operand; later ones reuse the
        // operand DoLastOp re-pushed.
        if (!this.isInEquals)
        {
            this.isInEquals = true;
            this.stack.Push(this.DisplayValue);
            AddTextoBobina(this.DisplayValue + " +\r\n", true);
        }
        this.DoLastOp();
    }

    private void DoPercentChar()
    {
      // Percent needs a left operand on the stack.
      if (this.stack.Count == 0)
       return;
      // Shows the top of the stack times display/100. Example "200 + 10 %": 200 * 0.1 = 20, and
      // equals then gives 220. restart is unchanged, so further digits append to "20".
      this.SetDisplay((this.stack.Peek() * (this.DisplayValue / (double)100)).ToString());
      if (this.autoEvaluatePercentKey)
      {
        this.DoEqualsChar();
      }
    }

    private void ResetAll()
    {
      this.SetDisplay("0");
      this.lastOp = (char)0;
      this.restart = true;
      this.stack.Clear();
      // Empties the tape; the following AddTextoBobina call also clears numerosDigitados.
      builder.Length = 0;
      AddTextoBobina("", true);
      SetDisplayBobina("");
    }

    private void InitStartValue()
    {
      // Without a ResultControl, startValue keeps its previous value.
      if (this.resultControl != null)
      {
        this.startValue = this.resultControl.Text;
      }
    }

    private void OkAndClose()
    {

             // Copies the display text into result so Result and StringResult report what is
             // shown.
             SetDisplay(txtDisplay.Text);
            //
        this.Close();
      //
      if (this.resultControl != null)
        this.resultControl.Focus();
      // If both controls are set, focus ends on anchorControl because it is focused last.
      if (this.anchorControl != null)
        this.anchorControl.Focus();
    }

    private void CancelAndClose()
    {
      // Cancel makes Result and StringResult return the text captured from ResultControl.
      this.result = this.startValue;
      this.Close();
    }

        #region Public members

        // Get location of a specified control on screen
        public Point GetScreenLocation(Control ctl)
        {
            // Adds up the Locations of ancestors below the form, then converts from form client to
            // screen coordinates. Example: a control at (10,5) in a panel at (20,30) gives client
            // (30,35).
            if (ctl == null)
                return new Point(0, 0);
            int x = ctl.Location.X;
            int y = ctl.Location.Y;
            Control parent = ctl.Parent;
            while (parent.Parent != null && !(parent is Form))
            {
                x += parent.Location.X;
                y += parent.Location.Y;
                parent = parent.Parent;
                if (parent is Form)
                {
                    break;
                }
            }
            Form f = ctl.FindForm();
            Point screenLocation = f.PointToScreen(new Point(x, y));
            return screenLocation;
        }

        /// <summary>
    /// Move the panel to next to the anchorControl.
    /// </summary>
    public void Reposition()
    {
      Control anchor = this.GetAnchorControl();
      if (anchor == null)
        return;

      // centered makes CenterToScreen run only on the first call.
      if (!this.centered)
      {
        this.CenterToScreen();
        this.centered = true;
      }

      // The form goes below the anchor unless that would pass the primary working area's height.
      // Example: Y 700, anchor height 20, form height 202, working height 740: 922 > 740, so Y
      // becomes 498, above the anchor.
      Point p = GetScreenLocation(anchor);

            // posiciona em baixo do campo
            if (Screen.PrimaryScreen.WorkingArea.Height < p.Y + this.Height + anchor.Height)
                p = new Point(p.X, p.Y - this.Height);
            else
                p = new Point(p.X, p.Y + anchor.Height);
      this.Location = p;
    }

    // Events handlers for buttons

    private void NumberBtnClick(object sender, System.EventArgs e)
    {
      // Number buttons carry a digit or, for btnNumDecimalSep, the separator as their text, so
      // clicks take the same path as typed keys.
      this.AddChar(((Button)sender).Text[0]);
    }

    private void OpBtnClick(object sender, System.EventArgs e)
    {
      // Operator buttons' text is exactly '+', '-', '*' or '/', the characters DoOpChar and
      // DoLastOp match on.
      this.DoOpChar(((Button)sender).Text[0]);
    }

    private void EqualsBtnClick(object sender, System.EventArgs e)
    {
      this.DoEqualsChar();
    }

    private void PercentBtnClick(object sender, System.EventArgs e)
    {
      this.DoPercentChar();
    }

    private void ClearBtnClick(object sender, System.EventArgs e)
    {
      this.ResetAll();
    }

    private void CancelBtnClick(object sender, System.EventArgs e)
    {
      this.CancelAndClose();
    }

    #endregion // Public members

        #region public Methods

        public void Accept()
        {
            // Closes keeping the displayed value as the result.
            this.OkAndClose();
        }

        #endregion


        /// <summary>
        /// The control to use as anchor, so the calculator appears next to it.
        /// </summary>
        [Browsable(false)]
        public Control AnchorControl
        {
            get { return this.anchorControl; }
            set
            {
                this.anchorControl = value;
                // Positions before setting the owner.
                this.Reposition();
                this.HookAnchorEvents(true);
            }
        }

        /// <summary>
        /// The control used to anchor the PCalc panel and also to initiate
        /// the end user value that initiates the PCalc panel.
        /// </summary>
        public Control ResultControl
        {
            get { return resultControl; }
            set
            {
                this.resultControl = value;
                this.Reposition();
                this.HookAnchorEvents(true);
                // Clears any earlier calculation before capturing the new control's text as the
                // start value.
                this.ResetAll();
                this.InitStartValue();
            }
        }

        /// <summary>
        /// The color used to paint number char's.
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        public Color NumberColor
        {
            // The getter reads btnNum0 as the representative number button.
            get { return this.btnNum0.ForeColor; }
            set
            {
                Control c;
                foreach (Control tmp in Controls)
                {
                    c = tmp;
                    if (c.Name.Contains("Num"))
                        c.ForeColor = value;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// The color used to paint the op char's
        /// </summary>
        [DefaultValue(typeof(Color), "DimGray")]
        public Color OperatorColor
        {
            get { return this.btnOperAdicionar.ForeColor; }
            set
            {
                Control c;
                foreach (Control tmp in Controls)
                {
                    c = tmp;
                    if (c.Name.Contains("Oper"))
                        c.ForeColor = value;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// The FlatStyle of all buttons of the panel (PCalcPanel).
        /// </summary>
        [DefaultValue(FlatStyle.Standard)]
        public FlatStyle ButtonFlatStyle
        {
            get { return this.btnNum0.FlatStyle; }
            set
            {
                Control c;
                foreach (Control tmp in Controls)
                {
                    c = tmp;
                    if (c is Button)
                        ((Button)c).FlatStyle = value;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// If true, when percent key pressed do equals after.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoEvaluatePercentKey
        {
            get { return this.autoEvaluatePercentKey; }
            set { this.autoEvaluatePercentKey = value; }
        }
        /// <summary>
        /// Used internally to keep the previous value, if any,
        /// so it can be recovered in case the user cancel the
        /// process.
        /// </summary>
        [Browsable(false)]
        public string StartValue
        {
            get { return this.startValue; }
            // null is stored as an empty string.
            set { this.startValue = ((value == null) ? string.Empty : value); }
        }
        /// <summary>
        /// The caluclated value, content of display, as double.
        /// </summary>
        [Browsable(false)]
        public double Result
        {
            get
            {
                double nr = 0;
                // Unparsable text, such as a restored start value that is not a number, gives 0.
                double.TryParse(this.result, out nr);
                return nr;
            }
        }
        /// <summary>
        /// The calculated value, the content of display as string.
        /// </summary>
        [Browsable(false)]
        public string StringResult
        {
            get { return this.result; }
        }

        private void PCalcPanel_Shown(object sender, EventArgs e)
        {
            // Each time the form is shown, the display and result start at "0".
            this.SetDisplay("0");
        }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a table with the buttons on the left and, on the right, the display above the tape;
    /// the separator button's caption comes from the current culture.
    /// </summary>
    private void InitializeComponent()
    {
      this.pnlPrincipal = new TableLayoutPanel();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      this.flowLayoutPanel1 = new FlowLayoutPanel();
      this.btnSair = new Button();
      this.btnOperBacspace = new Button();
      this.btnOperCE = new Button();
      this.flowLayoutPanel2 = new FlowLayoutPanel();
      this.btnOperPercent = new Button();
      this.btnOperDividir = new Button();
      this.btnOperMultiplicar = new Button();
      this.btnOperClear = new Button();
      this.flowLayoutPanel3 = new FlowLayoutPanel();
      this.btnNum7 = new Button();
      this.btnNum8 = new Button();
      this.btnNum9 = new Button();
      this.btnNum4 = new Button();
      this.btnNum5 = new Button();
      this.btnNum6 = new Button();
      this.btnOperSubtrair = new Button();
      this.btnOperAdicionar = new Button();
      this.flowLayoutPanel4 = new FlowLayoutPanel();
      this.btnNum1 = new Button();
      this.btnNum2 = new Button();
      this.btnNum3 = new Button();
      this.btnNum0 = new Button();
      this.btnNumDecimalSep = new Button();
      this.btnOperEnter = new Button();
      this.txtBobina = new TextBox();
      this.txtDisplay = new TextBox();
      this.pnlPrincipal.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      this.flowLayoutPanel2.SuspendLayout();
      this.flowLayoutPanel3.SuspendLayout();
      this.flowLayoutPanel4.SuspendLayout();
      this.SuspendLayout();
      //
      // pnlPrincipal
      //
      this.pnlPrincipal.ColumnCount = 2;
      this.pnlPrincipal.ColumnStyles.Add(new ColumnStyle());
      this.pnlPrincipal.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.pnlPrincipal.Controls.Add(this.tableLayoutPanel1, 0, 0);
      this.pnlPrincipal.Controls.Add(this.txtBobina, 1, 1);
      this.pnlPrincipal.Controls.Add(this.txtDisplay, 1, 0);
      this.pnlPrincipal.Dock = DockStyle.Fill;
      this.pnlPrincipal.Location = new Point(0, 0);
      this.pnlPrincipal.Name = "pnlPrincipal";
      this.pnlPrincipal.RowCount = 2;
      this.pnlPrincipal.RowStyles.Add(new RowStyle());
      this.pnlPrincipal.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.pnlPrincipal.Size = new Size(289, 202);
      this.pnlPrincipal.TabIndex = 0;
      this.pnlPrincipal.Paint += new PaintEventHandler(this.pnlPrincipal_Paint);
      //
      // tableLayoutPanel1
      //
      this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
      this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel2, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.btnOperClear, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel3, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.btnOperSubtrair, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.btnOperAdicionar, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel4, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.btnOperEnter, 1, 3);
      this.tableLayoutPanel1.Location = new Point(3, 3);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 4;
      this.pnlPrincipal.SetRowSpan(this.tableLayoutPanel1, 2);
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel1.Size = new Size(129, 196);
      this.tableLayoutPanel1.TabIndex = 0;
      //
      // flowLayoutPanel1
      //
      this.flowLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.flowLayoutPanel1.AutoSize = true;
      this.flowLayoutPanel1.Controls.Add(this.btnSair);
      this.flowLayoutPanel1.Controls.Add(this.btnOperBacspace);
      this.flowLayoutPanel1.Controls.Add(this.btnOperCE);
      this.flowLayoutPanel1.Location = new Point(0, 0);
      this.flowLayoutPanel1.Margin = new Padding(0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new Size(96, 30);
      this.flowLayoutPanel1.TabIndex = 0;
      //
      // btnSair
      //
      this.btnSair.ForeColor = Color.Red;
      this.btnSair.Location = new Point(0, 0);
      this.btnSair.Margin = new Padding(0);
      this.btnSair.Name = "btnSair";
      this.btnSair.Size = new Size(30, 30);
      this.btnSair.TabIndex = 0;
      this.btnSair.Text = "X";
      this.btnSair.UseVisualStyleBackColor = true;
      this.btnSair.Click += new EventHandler(this.CancelBtnClick);
      //
      // btnOperBacspace
      //
      this.btnOperBacspace.Location = new Point(33, 0);
      this.btnOperBacspace.Margin = new Padding(3, 0, 0, 0);
      this.btnOperBacspace.Name = "btnOperBacspace";
      this.btnOperBacspace.Size = new Size(30, 30);
      this.btnOperBacspace.TabIndex = 1;
      this.btnOperBacspace.Text = "<-";
      this.btnOperBacspace.UseVisualStyleBackColor = true;
      //
      // btnOperCE
      //
      this.btnOperCE.Location = new Point(66, 0);
      this.btnOperCE.Margin = new Padding(3, 0, 0, 0);
      this.btnOperCE.Name = "btnOperCE";
      this.btnOperCE.Size = new Size(30, 30);
      this.btnOperCE.TabIndex = 2;
      this.btnOperCE.Text = "CE";
      this.btnOperCE.UseVisualStyleBackColor = true;
      //
      // flowLayoutPanel2
      //
      this.flowLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.flowLayoutPanel2.AutoSize = true;
      this.flowLayoutPanel2.Controls.Add(this.btnOperPercent);
      this.flowLayoutPanel2.Controls.Add(this.btnOperDividir);
      this.flowLayoutPanel2.Controls.Add(this.btnOperMultiplicar);
      this.flowLayoutPanel2.Location = new Point(0, 30);
      this.flowLayoutPanel2.Margin = new Padding(0);
      this.flowLayoutPanel2.Name = "flowLayoutPanel2";
      this.flowLayoutPanel2.Size = new Size(96, 33);
      this.flowLayoutPanel2.TabIndex = 2;
      //
      // btnOperPercent
      //
      this.btnOperPercent.Location = new Point(0, 3);
      this.btnOperPercent.Margin = new Padding(0, 3, 0, 0);
      this.btnOperPercent.Name = "btnOperPercent";
      this.btnOperPercent.Size = new Size(30, 30);
      this.btnOperPercent.TabIndex = 0;
      this.btnOperPercent.Text = "%";
      this.btnOperPercent.UseVisualStyleBackColor = true;
      this.btnOperPercent.Click += new EventHandler(this.PercentBtnClick);
      //
      // btnOperDividir
      //
      this.btnOperDividir.Location = new Point(33, 3);
      this.btnOperDividir.Margin = new Padding(3, 3, 0, 0);
      this.btnOperDividir.Name = "btnOperDividir";
      this.btnOperDividir.Size = new Size(30, 30);
      this.btnOperDividir.TabIndex = 1;
      this.btnOperDividir.Text = "/";
      this.btnOperDividir.UseVisualStyleBackColor = true;
      this.btnOperDividir.Click += new EventHandler(this.OpBtnClick);
      //
      // btnOperMultiplicar
      //
      this.btnOperMultiplicar.Location = new Point(66, 3);
      this.btnOperMultiplicar.Margin = new Padding(3, 3, 0, 0);
      this.btnOperMultiplicar.Name = "btnOperMultiplicar";
      this.btnOperMultiplicar.Size = new Size(30, 30);
      this.btnOperMultiplicar.TabIndex = 2;
      this.btnOperMultiplicar.Text = "*";
      this.btnOperMultiplicar.UseVisualStyleBackColor = true;
      this.btnOperMultiplicar.Click += new EventHandler(this.OpBtnClick);
      //
      // btnOperClear
      //
      this.btnOperClear.Location = new Point(99, 0);
      this.btnOperClear.Margin = new Padding(3, 0, 0, 0);
      this.btnOperClear.Name = "btnOperClear";
      this.btnOperClear.Size = new Size(30, 30);
      this.btnOperClear.TabIndex = 1;
      this.btnOperClear.Text = "C";
      this.btnOperClear.UseVisualStyleBackColor = true;
      this.btnOperClear.Click += new EventHandler(this.ClearBtnClick);
      //
      // flowLayoutPanel3
      //
      this.flowLayoutPanel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.flowLayoutPanel3.AutoSize = true;
      this.flowLayoutPanel3.Controls.Add(this.btnNum7);
      this.flowLayoutPanel3.Controls.Add(this.btnNum8);
      this.flowLayoutPanel3.Controls.Add(this.btnNum9);
      this.flowLayoutPanel3.Controls.Add(this.btnNum4);
      this.flowLayoutPanel3.Controls.Add(this.btnNum5);
      this.flowLayoutPanel3.Controls.Add(this.btnNum6);
      this.flowLayoutPanel3.Location = new Point(0, 63);
      this.flowLayoutPanel3.Margin = new Padding(0);
      this.flowLayoutPanel3.Name = "flowLayoutPanel3";
      this.flowLayoutPanel3.Size = new Size(96, 66);
      this.flowLayoutPanel3.TabIndex = 4;
      //
      // btnNum7
      //
      this.btnNum7.Location = new Point(0, 3);
      this.btnNum7.Margin = new Padding(0, 3, 0, 0);
      this.btnNum7.Name = "btnNum7";
      this.btnNum7.Size = new Size(30, 30);
      this.btnNum7.TabIndex = 0;
      this.btnNum7.Text = "7";
      this.btnNum7.UseVisualStyleBackColor = true;
      this.btnNum7.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum8
      //
      this.btnNum8.Location = new Point(33, 3);
      this.btnNum8.Margin = new Padding(3, 3, 0, 0);
      this.btnNum8.Name = "btnNum8";
      this.btnNum8.Size = new Size(30, 30);
      this.btnNum8.TabIndex = 1;
      this.btnNum8.Text = "8";
      this.btnNum8.UseVisualStyleBackColor = true;
      this.btnNum8.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum9
      //
      this.btnNum9.Location = new Point(66, 3);
      this.btnNum9.Margin = new Padding(3, 3, 0, 0);
      this.btnNum9.Name = "btnNum9";
      this.btnNum9.Size = new Size(30, 30);
      this.btnNum9.TabIndex = 2;
      this.btnNum9.Text = "9";
      this.btnNum9.UseVisualStyleBackColor = true;
      this.btnNum9.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum4
      //
      this.btnNum4.Location = new Point(0, 36);
      this.btnNum4.Margin = new Padding(0, 3, 0, 0);
      this.btnNum4.Name = "btnNum4";
      this.btnNum4.Size = new Size(30, 30);
      this.btnNum4.TabIndex = 3;
      this.btnNum4.Text = "4";
      this.btnNum4.UseVisualStyleBackColor = true;
      this.btnNum4.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum5
      //
      this.btnNum5.Location = new Point(33, 36);
      this.btnNum5.Margin = new Padding(3, 3, 0, 0);
      this.btnNum5.Name = "btnNum5";
      this.btnNum5.Size = new Size(30, 30);
      this.btnNum5.TabIndex = 4;
      this.btnNum5.Text = "5";
      this.btnNum5.UseVisualStyleBackColor = true;
      this.btnNum5.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum6
      //
      this.btnNum6.Location = new Point(66, 36);
      this.btnNum6.Margin = new Padding(3, 3, 0, 0);
      this.btnNum6.Name = "btnNum6";
      this.btnNum6.Size = new Size(30, 30);
      this.btnNum6.TabIndex = 5;
      this.btnNum6.Text = "6";
      this.btnNum6.UseVisualStyleBackColor = true;
      this.btnNum6.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnOperSubtrair
      //
      this.btnOperSubtrair.Location = new Point(99, 33);
      this.btnOperSubtrair.Margin = new Padding(3, 3, 0, 0);
      this.btnOperSubtrair.Name = "btnOperSubtrair";
      this.btnOperSubtrair.Size = new Size(30, 30);
      this.btnOperSubtrair.TabIndex = 3;
      this.btnOperSubtrair.Text = "-";
      this.btnOperSubtrair.UseVisualStyleBackColor = true;
      this.btnOperSubtrair.Click += new EventHandler(this.OpBtnClick);
      //
      // btnOperAdicionar
      //
      this.btnOperAdicionar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
      this.btnOperAdicionar.Location = new Point(99, 66);
      this.btnOperAdicionar.Margin = new Padding(3, 3, 0, 0);
      this.btnOperAdicionar.Name = "btnOperAdicionar";
      this.btnOperAdicionar.Size = new Size(30, 63);
      this.btnOperAdicionar.TabIndex = 5;
      this.btnOperAdicionar.Text = "+";
      this.btnOperAdicionar.UseVisualStyleBackColor = true;
      this.btnOperAdicionar.Click += new EventHandler(this.OpBtnClick);
      //
      // flowLayoutPanel4
      //
      this.flowLayoutPanel4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.flowLayoutPanel4.AutoSize = true;
      this.flowLayoutPanel4.Controls.Add(this.btnNum1);
      this.flowLayoutPanel4.Controls.Add(this.btnNum2);
      this.flowLayoutPanel4.Controls.Add(this.btnNum3);
      this.flowLayoutPanel4.Controls.Add(this.btnNum0);
      this.flowLayoutPanel4.Controls.Add(this.btnNumDecimalSep);
      this.flowLayoutPanel4.Location = new Point(0, 129);
      this.flowLayoutPanel4.Margin = new Padding(0);
      this.flowLayoutPanel4.Name = "flowLayoutPanel4";
      this.flowLayoutPanel4.Size = new Size(96, 67);
      this.flowLayoutPanel4.TabIndex = 6;
      //
      // btnNum1
      //
      this.btnNum1.Location = new Point(0, 3);
      this.btnNum1.Margin = new Padding(0, 3, 0, 0);
      this.btnNum1.Name = "btnNum1";
      this.btnNum1.Size = new Size(30, 30);
      this.btnNum1.TabIndex = 0;
      this.btnNum1.Text = "1";
      this.btnNum1.UseVisualStyleBackColor = true;
      this.btnNum1.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum2
      //
      this.btnNum2.Location = new Point(33, 3);
      this.btnNum2.Margin = new Padding(3, 3, 0, 0);
      this.btnNum2.Name = "btnNum2";
      this.btnNum2.Size = new Size(30, 30);
      this.btnNum2.TabIndex = 1;
      this.btnNum2.Text = "2";
      this.btnNum2.UseVisualStyleBackColor = true;
      this.btnNum2.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum3
      //
      this.btnNum3.Location = new Point(66, 3);
      this.btnNum3.Margin = new Padding(3, 3, 0, 0);
      this.btnNum3.Name = "btnNum3";
      this.btnNum3.Size = new Size(30, 30);
      this.btnNum3.TabIndex = 2;
      this.btnNum3.Text = "3";
      this.btnNum3.UseVisualStyleBackColor = true;
      this.btnNum3.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNum0
      //
      this.btnNum0.Location = new Point(0, 36);
      this.btnNum0.Margin = new Padding(0, 3, 0, 0);
      this.btnNum0.Name = "btnNum0";
      this.btnNum0.Size = new Size(63, 30);
      this.btnNum0.TabIndex = 3;
      this.btnNum0.Text = "0";
      this.btnNum0.UseVisualStyleBackColor = true;
      this.btnNum0.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnNumDecimalSep
      //
      this.btnNumDecimalSep.Location = new Point(66, 36);
      this.btnNumDecimalSep.Margin = new Padding(3, 3, 0, 0);
      this.btnNumDecimalSep.Name = "btnNumDecimalSep";
      this.btnNumDecimalSep.Size = new Size(30, 30);
      this.btnNumDecimalSep.TabIndex = 4;
      this.btnNumDecimalSep.Text = this.GetSeparatorChar().ToString();
      this.btnNumDecimalSep.UseVisualStyleBackColor = true;
      this.btnNumDecimalSep.Click += new EventHandler(this.NumberBtnClick);
      //
      // btnOperEnter
      //
      this.btnOperEnter.Location = new Point(99, 132);
      this.btnOperEnter.Margin = new Padding(3, 3, 0, 0);
      this.btnOperEnter.Name = "btnOperEnter";
      this.btnOperEnter.Size = new Size(30, 63);
      this.btnOperEnter.TabIndex = 7;
      this.btnOperEnter.Text = "=";
      this.btnOperEnter.UseVisualStyleBackColor = true;
      this.btnOperEnter.Click += new EventHandler(this.EqualsBtnClick);
      //
      // txtBobina
      //
      this.txtBobina.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.txtBobina.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.txtBobina.Location = new Point(138, 35);
      this.txtBobina.Multiline = true;
      this.txtBobina.Name = "txtBobina";
      this.txtBobina.ScrollBars = ScrollBars.Vertical;
      this.txtBobina.Size = new Size(148, 164);
      this.txtBobina.TabIndex = 2;
      this.txtBobina.TextAlign = HorizontalAlignment.Right;
      //
      // txtDisplay
      //
      this.txtDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.txtDisplay.BackColor = Color.Black;
      this.txtDisplay.Cursor = Cursors.IBeam;
      this.txtDisplay.Font = new Font("Tahoma", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
      this.txtDisplay.ForeColor = Color.Lime;
      this.txtDisplay.Location = new Point(138, 3);
      this.txtDisplay.Name = "txtDisplay";
      this.txtDisplay.Size = new Size(148, 26);
      this.txtDisplay.TabIndex = 1;
      this.txtDisplay.Text = "0";
      this.txtDisplay.TextAlign = HorizontalAlignment.Right;
      //
      // PCalcPanel
      //
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(289, 202);
      this.Controls.Add(this.pnlPrincipal);
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = FormBorderStyle.None;
      this.KeyPreview = true;
      this.Name = "PCalcPanel";
      this.Text = "PCalcPanel";
      this.Shown += new EventHandler(this.PCalcPanel_Shown);
      this.pnlPrincipal.ResumeLayout(false);
      this.pnlPrincipal.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel2.ResumeLayout(false);
      this.flowLayoutPanel3.ResumeLayout(false);
      this.flowLayoutPanel4.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
