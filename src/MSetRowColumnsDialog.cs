/*
 * A small fixed-size form for editing a grid's size. The caller passes the current counts to
 * SetRowsCols before the form is shown, and OnLoad copies them into the two text boxes. Each edit
 * to either box re-checks both and turns the Save button on or off. Save raises OnRowsColsChanged
 * with the typed values and closes the form, while Cancel closes it without raising anything.
 */
namespace MonkeySheet
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;

    using L2.CommonControls;

    /// <summary>
    /// MSetRowColumnsDialog
    /// </summary>
    public class MSetRowColumnsDialog : SnapableForm
    {
        /// <summary>
        /// These hold the counts given to SetRowsCols until OnLoad writes them into the boxes.
        /// </summary>
        private int _rows;
        private int _cols;
        private L2.CommonControls.PanelWithBorder panelWithBorder1;
        private L2.CommonControls.GraphicsButton saveButton;
        private L2.CommonControls.GraphicsButton cancelButton;
        private System.Windows.Forms.Label lblCols;
        private System.Windows.Forms.TextBox txCols;
        private System.Windows.Forms.TextBox txRows;
        private System.Windows.Forms.Label lblRows;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Initialises a new instance of the <see cref="MSetRowColumnsDialog"/> class.
        /// </summary>
        public MSetRowColumnsDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Signature of delegate for rows cols changed
        /// </summary>
        /// <param name="rowsCols">
        /// Point value representing the rows and cols
        /// </param>
        public delegate void RowsColsChangedDel(Point rowsCols);

        /// <summary>
        /// Hook this up to get the new rows and cols to set
        /// </summary>
        public event RowsColsChangedDel OnRowsColsChanged;

        /// <summary>
        /// Set the rows and cols on the dialog
        /// </summary>
        /// <param name="rows">
        /// The num of rows
        /// </param>
        /// <param name="cols">
        /// The num of cols
        /// </param>
        public void SetRowsCols(int rows, int cols)
        {
            // Call this before the form loads, because only OnLoad copies these values into the
            // text boxes. A call made after loading never reaches the screen.
            this._rows = rows;
            this._cols = cols;
        }

        /// <summary>
        /// On load populate the dialog
        /// </summary>
        /// <param name="e">
        /// The event arguments
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Setting Text fires TextChanged, so validation runs here. After this first assignment
            // txCols is still empty, so Save stays off until the next line fills it in.
            this.txRows.Text = this._rows.ToString(CultureInfo.InvariantCulture);
            this.txCols.Text = this._cols.ToString(CultureInfo.InvariantCulture);
        
            this.txRows.Focus();
            // Puts the caret after the first character of the rows value.
            this.txRows.SelectionStart = 1;
        }
        
        /// <summary>
        /// Cancel the actions
        /// </summary>
        /// <param name="sender">
        /// the sender of the click
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void CancelButtonClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Save the changes
        /// </summary>
        /// <param name="sender">
        /// the sender of the click
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void SaveButtonClick(object sender, EventArgs e)
        {
            // With no subscriber, Save simply closes the form.
            if (this.OnRowsColsChanged != null)
            {
                // X carries columns and Y carries rows, so a grid of 10 rows and 5 columns arrives
                // as (5, 10).
                this.OnRowsColsChanged(new Point(int.Parse(this.txCols.Text), int.Parse(this.txRows.Text)));
            }

            this.Close();
        }

        /// <summary>
        /// Validate these entries
        /// </summary>
        /// <param name="sender">
        /// the sender of the change
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void TxRowsOrColsTextChanged(object sender, EventArgs e)
        {
            uint r;
            uint c;
            // Both boxes must parse as unsigned whole numbers strictly between 1 and 30, which
            // means 2 to 29. For example, "30", "1", "-3" or an empty box each turn Save off.
            if (uint.TryParse(this.txCols.Text, out c) && uint.TryParse(this.txRows.Text, out r) && c < 30 && r < 30 && c > 1 && r > 1)
            {
                this.saveButton.Enabled = true;
            }
            else
            {
                this.saveButton.Enabled = false;
            }
        }

        /// <summary>
        /// Sweep up
        /// </summary>
        /// <param name="disposing">
        /// true to release managed resources
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The components field is only ever assigned null in this class, so this branch runs
            // only if something else fills it in.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MSetRowColumnsDialog));
            this.panelWithBorder1 = new L2.CommonControls.PanelWithBorder();
            this.txCols = new System.Windows.Forms.TextBox();
            this.txRows = new System.Windows.Forms.TextBox();
            this.lblRows = new System.Windows.Forms.Label();
            this.saveButton = new L2.CommonControls.GraphicsButton();
            this.cancelButton = new L2.CommonControls.GraphicsButton();
            this.lblCols = new System.Windows.Forms.Label();
            this.panelWithBorder1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelWithBorder1
            // 
            this.panelWithBorder1.BackColor = System.Drawing.Color.Black;
            this.panelWithBorder1.BorderColor = System.Drawing.Color.Gray;
            this.panelWithBorder1.BordersToPaint = ((L2.CommonControls.PanelWithBorder.EBorders)((L2.CommonControls.PanelWithBorder.EBorders.BorderBottom)));
            this.panelWithBorder1.BorderThickness = ((uint)(1u));
            this.panelWithBorder1.Controls.Add(this.txCols);
            this.panelWithBorder1.Controls.Add(this.txRows);
            this.panelWithBorder1.Controls.Add(this.lblRows);
            this.panelWithBorder1.Controls.Add(this.saveButton);
            this.panelWithBorder1.Controls.Add(this.cancelButton);
            this.panelWithBorder1.Controls.Add(this.lblCols);
            this.panelWithBorder1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWithBorder1.GradientBackground = true;
            this.panelWithBorder1.Location = new System.Drawing.Point(0, 0);
            this.panelWithBorder1.Margin = new System.Windows.Forms.Padding(0);
            this.panelWithBorder1.Name = "panelWithBorder1";
            this.panelWithBorder1.Size = new System.Drawing.Size(284, 76);
            this.panelWithBorder1.TabIndex = 1;
            // 
            // txCols
            // 
            this.txCols.Location = new System.Drawing.Point(98, 7);
            this.txCols.Name = "txCols";
            this.txCols.Size = new System.Drawing.Size(35, 20);
            this.txCols.TabIndex = 1;
            this.txCols.TextChanged += new System.EventHandler(TxRowsOrColsTextChanged);
            // 
            // txRows
            // 
            this.txRows.Location = new System.Drawing.Point(203, 7);
            this.txRows.Name = "txRows";
            this.txRows.Size = new System.Drawing.Size(35, 20);
            this.txRows.TabIndex = 2;
            this.txRows.TextChanged += new System.EventHandler(TxRowsOrColsTextChanged);
            // 
            // lblRows
            // 
            this.lblRows.AutoSize = true;
            this.lblRows.BackColor = System.Drawing.Color.Transparent;
            this.lblRows.ForeColor = System.Drawing.Color.White;
            this.lblRows.Location = new System.Drawing.Point(160, 10);
            this.lblRows.Name = "lblRows";
            this.lblRows.Size = new System.Drawing.Size(37, 13);
            this.lblRows.TabIndex = 15;
            this.lblRows.Text = "Rows:";
            this.lblRows.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // saveButton
            // 
            this.saveButton.AllowKeyboard = true;
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Depressed = global::MonkeySheet.Properties.Resources.ProceedButtonGreen_Down;
            this.saveButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.saveButton.Disabled = null;
            this.saveButton.DrawDropDownArrow = false;
            this.saveButton.DrawFocusRectangle = false;
            this.saveButton.Highlit = global::MonkeySheet.Properties.Resources.ProceedButtonGreen_UpLit;
            this.saveButton.Icon = null;
            this.saveButton.LabelColor = System.Drawing.Color.White;
            this.saveButton.LabelFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveButton.LabelText = "Save";
            this.saveButton.Location = new System.Drawing.Point(213, 43);
            this.saveButton.Name = "saveButton";
            this.saveButton.Normal = global::MonkeySheet.Properties.Resources.ProceedButtonGreenUp_Unlit;
            this.saveButton.Size = new System.Drawing.Size(59, 21);
            this.saveButton.TabIndex = 3;
            this.saveButton.Click += new System.EventHandler(this.SaveButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.AllowKeyboard = true;
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Depressed = ((System.Drawing.Image)(resources.GetObject("cancelButton.Depressed")));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cancelButton.Disabled = null;
            this.cancelButton.DrawDropDownArrow = false;
            this.cancelButton.DrawFocusRectangle = false;
            this.cancelButton.Highlit = ((System.Drawing.Image)(resources.GetObject("cancelButton.Highlit")));
            this.cancelButton.Icon = null;
            this.cancelButton.LabelColor = System.Drawing.Color.White;
            this.cancelButton.LabelFont = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.LabelText = "Cancel";
            this.cancelButton.Location = new System.Drawing.Point(148, 43);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Normal = ((System.Drawing.Image)(resources.GetObject("cancelButton.Normal")));
            this.cancelButton.Size = new System.Drawing.Size(59, 21);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // lblCols
            // 
            this.lblCols.AutoSize = true;
            this.lblCols.BackColor = System.Drawing.Color.Transparent;
            this.lblCols.ForeColor = System.Drawing.Color.White;
            this.lblCols.Location = new System.Drawing.Point(42, 9);
            this.lblCols.Name = "lblCols";
            this.lblCols.Size = new System.Drawing.Size(50, 13);
            this.lblCols.TabIndex = 3;
            this.lblCols.Text = "Columns:";
            this.lblCols.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MSetRowColumnsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(284, 76);
            this.Controls.Add(this.panelWithBorder1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MSetRowColumnsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Set Grid Size";
            this.panelWithBorder1.ResumeLayout(false);
            this.panelWithBorder1.PerformLayout();
            this.ResumeLayout(false);

        }       
    }
}
