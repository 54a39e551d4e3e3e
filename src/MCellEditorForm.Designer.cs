using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using L2.CommonControls;

namespace MonkeySheet
{
     partial class MCellEditorForm : SnapableForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MCellEditorForm));
            this.panelWithBorder1 = new L2.CommonControls.PanelWithBorder();
            this.lblFromOffer = new System.Windows.Forms.Label();
            this.saveButton = new L2.CommonControls.GraphicsButton();
            this.cancelButton = new L2.CommonControls.GraphicsButton();
            this.colourPicker1 = new L2.CommonControls.ColourPicker();
            this.textBoxSecondParam = new System.Windows.Forms.TextBox();
            this.comboBoxThirdParam = new System.Windows.Forms.ComboBox();
            this.lblCellColour = new System.Windows.Forms.Label();
            this.lbSecondParamTitle = new System.Windows.Forms.Label();
            this.lblThirdParamTitle = new System.Windows.Forms.Label();
            this.lblCellType = new System.Windows.Forms.Label();
            this.comboBoxCellType = new System.Windows.Forms.ComboBox();
            this.panelWithBorder1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelWithBorder1
            // 
            this.panelWithBorder1.BackColor = System.Drawing.Color.Black;
            this.panelWithBorder1.BorderColor = System.Drawing.Color.Gray;
            this.panelWithBorder1.BordersToPaint = L2.CommonControls.PanelWithBorder.EBorders.BorderBottom;
            this.panelWithBorder1.BorderThickness = ((uint)(1u));
            this.panelWithBorder1.Controls.Add(this.lblFromOffer);
            this.panelWithBorder1.Controls.Add(this.saveButton);
            this.panelWithBorder1.Controls.Add(this.cancelButton);
            this.panelWithBorder1.Controls.Add(this.colourPicker1);
            this.panelWithBorder1.Controls.Add(this.textBoxSecondParam);
            this.panelWithBorder1.Controls.Add(this.comboBoxThirdParam);
            this.panelWithBorder1.Controls.Add(this.lblCellColour);
            this.panelWithBorder1.Controls.Add(this.lbSecondParamTitle);
            this.panelWithBorder1.Controls.Add(this.lblThirdParamTitle);
            this.panelWithBorder1.Controls.Add(this.lblCellType);
            this.panelWithBorder1.Controls.Add(this.comboBoxCellType);
            this.panelWithBorder1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWithBorder1.GradientBackground = true;
            this.panelWithBorder1.Location = new System.Drawing.Point(0, 0);
            this.panelWithBorder1.Margin = new System.Windows.Forms.Padding(0);
            this.panelWithBorder1.Name = "panelWithBorder1";
            this.panelWithBorder1.Size = new System.Drawing.Size(241, 201);
            this.panelWithBorder1.TabIndex = 0;
            // 
            // lblFromOffer
            // 
            this.lblFromOffer.AutoSize = true;
            this.lblFromOffer.BackColor = System.Drawing.Color.Transparent;
            this.lblFromOffer.ForeColor = System.Drawing.Color.White;
            this.lblFromOffer.Location = new System.Drawing.Point(182, 90);
            this.lblFromOffer.Name = "lblFromOffer";
            this.lblFromOffer.Size = new System.Drawing.Size(58, 14);
            this.lblFromOffer.TabIndex = 15;
            this.lblFromOffer.Text = "from Offer";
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
            this.saveButton.Location = new System.Drawing.Point(172, 168);
            this.saveButton.Name = "saveButton";
            this.saveButton.Normal = global::MonkeySheet.Properties.Resources.ProceedButtonGreenUp_Unlit;
            this.saveButton.Size = new System.Drawing.Size(59, 21);
            this.saveButton.TabIndex = 14;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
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
            this.cancelButton.Location = new System.Drawing.Point(110, 168);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Normal = ((System.Drawing.Image)(resources.GetObject("cancelButton.Normal")));
            this.cancelButton.Size = new System.Drawing.Size(59, 21);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // colourPicker1
            // 
            this.colourPicker1.Location = new System.Drawing.Point(100, 118);
            this.colourPicker1.Name = "colourPicker1";
            this.colourPicker1.SelectedColour = System.Drawing.Color.Yellow;
            this.colourPicker1.Size = new System.Drawing.Size(33, 25);
            this.colourPicker1.TabIndex = 12;
            this.colourPicker1.UseVisualStyleBackColor = true;
            // 
            // textBoxSecondParam
            // 
            this.textBoxSecondParam.Location = new System.Drawing.Point(99, 52);
            this.textBoxSecondParam.Name = "textBoxSecondParam";
            this.textBoxSecondParam.Size = new System.Drawing.Size(106, 20);
            this.textBoxSecondParam.TabIndex = 8;
            // 
            // comboBoxThirdParam
            // 
            this.comboBoxThirdParam.FormattingEnabled = true;
            this.comboBoxThirdParam.Items.AddRange(new object[] {
            "Centre",
            "Left",
            "Right"});
            this.comboBoxThirdParam.Location = new System.Drawing.Point(99, 84);
            this.comboBoxThirdParam.Name = "comboBoxThirdParam";
            this.comboBoxThirdParam.Size = new System.Drawing.Size(81, 22);
            this.comboBoxThirdParam.TabIndex = 7;
            // 
            // lblCellColour
            // 
            this.lblCellColour.ForeColor = System.Drawing.Color.White;
            this.lblCellColour.Location = new System.Drawing.Point(13, 124);
            this.lblCellColour.Name = "lblCellColour";
            this.lblCellColour.Size = new System.Drawing.Size(83, 14);
            this.lblCellColour.TabIndex = 6;
            this.lblCellColour.Text = "Cell Colour";
            this.lblCellColour.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbSecondParamTitle
            // 
            this.lbSecondParamTitle.ForeColor = System.Drawing.Color.White;
            this.lbSecondParamTitle.Location = new System.Drawing.Point(11, 56);
            this.lbSecondParamTitle.Name = "lbSecondParamTitle";
            this.lbSecondParamTitle.Size = new System.Drawing.Size(84, 14);
            this.lbSecondParamTitle.TabIndex = 5;
            this.lbSecondParamTitle.Text = "Text to display";
            this.lbSecondParamTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblThirdParamTitle
            // 
            this.lblThirdParamTitle.ForeColor = System.Drawing.Color.White;
            this.lblThirdParamTitle.Location = new System.Drawing.Point(23, 90);
            this.lblThirdParamTitle.Name = "lblThirdParamTitle";
            this.lblThirdParamTitle.Size = new System.Drawing.Size(72, 14);
            this.lblThirdParamTitle.TabIndex = 4;
            this.lblThirdParamTitle.Text = "Justified";
            this.lblThirdParamTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCellType
            // 
            this.lblCellType.ForeColor = System.Drawing.Color.White;
            this.lblCellType.Location = new System.Drawing.Point(23, 22);
            this.lblCellType.Name = "lblCellType";
            this.lblCellType.Size = new System.Drawing.Size(73, 14);
            this.lblCellType.TabIndex = 3;
            this.lblCellType.Text = "Cell type";
            this.lblCellType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxCellType
            // 
            this.comboBoxCellType.FormattingEnabled = true;
            this.comboBoxCellType.Items.AddRange(new object[] {
            "Price Cell",
            "Text Cell"});
            this.comboBoxCellType.Location = new System.Drawing.Point(100, 18);
            this.comboBoxCellType.Name = "comboBoxCellType";
            this.comboBoxCellType.Size = new System.Drawing.Size(81, 22);
            this.comboBoxCellType.TabIndex = 2;
            this.comboBoxCellType.SelectedValueChanged += new System.EventHandler(this.comboBoxCellType_SelectedValueChanged);
            // 
            // MCellEditorForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(241, 201);
            this.Controls.Add(this.panelWithBorder1);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MCellEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Cell Setup";
            this.panelWithBorder1.ResumeLayout(false);
            this.panelWithBorder1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private L2.CommonControls.PanelWithBorder panelWithBorder1;
        private System.Windows.Forms.TextBox textBoxSecondParam;
        private System.Windows.Forms.ComboBox comboBoxThirdParam;
        private System.Windows.Forms.Label lblCellColour;
        private System.Windows.Forms.Label lbSecondParamTitle;
        private System.Windows.Forms.Label lblThirdParamTitle;
        private System.Windows.Forms.Label lblCellType;
        private System.Windows.Forms.ComboBox comboBoxCellType;
        private ColourPicker colourPicker1;
        private GraphicsButton saveButton;
        private GraphicsButton cancelButton;
        private Label lblFromOffer;
    }
}
