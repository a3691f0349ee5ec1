namespace TALLENIA.ALF.GUI
{
    partial class frmALFGUI
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox txtXMLFile;
        private System.Windows.Forms.Button btnInputXML;
        private System.Windows.Forms.Button btnSignedFile;
        private System.Windows.Forms.TextBox txtSignedFile;
        private System.Windows.Forms.TextBox txtABRP;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblInputXML;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btnSubmit;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnKeystore;
        private System.Windows.Forms.TextBox txtKeystore;
        private System.Windows.Forms.Button btnSaveAsDefault;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtOneTimeToken;
        private System.Windows.Forms.TextBox txtOutput;
        private System.Windows.Forms.ComboBox cmbEndpoint;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox picLoader;

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmALFGUI));
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.txtXMLFile = new System.Windows.Forms.TextBox();
            this.btnInputXML = new System.Windows.Forms.Button();
            this.btnSignedFile = new System.Windows.Forms.Button();
            this.txtSignedFile = new System.Windows.Forms.TextBox();
            this.txtABRP = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblInputXML = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.btnKeystore = new System.Windows.Forms.Button();
            this.txtKeystore = new System.Windows.Forms.TextBox();
            this.btnSaveAsDefault = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.txtOneTimeToken = new System.Windows.Forms.TextBox();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.cmbEndpoint = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.picLoader = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // txtXMLFile
            // 
            this.txtXMLFile.Location = new System.Drawing.Point(80, 58);
            this.txtXMLFile.Margin = new System.Windows.Forms.Padding(2);
            this.txtXMLFile.Name = "txtXMLFile";
            this.txtXMLFile.Size = new System.Drawing.Size(579, 20);
            this.txtXMLFile.TabIndex = 3;
            // 
            // btnInputXML
            // 
            this.btnInputXML.Location = new System.Drawing.Point(679, 58);
            this.btnInputXML.Margin = new System.Windows.Forms.Padding(2);
            this.btnInputXML.Name = "btnInputXML";
            this.btnInputXML.Size = new System.Drawing.Size(25, 19);
            this.btnInputXML.TabIndex = 4;
            this.btnInputXML.Text = "...";
            this.btnInputXML.UseVisualStyleBackColor = true;
            this.btnInputXML.Click += new System.EventHandler(this.btnInputXML_Click);
            // 
            // btnSignedFile
            // 
            this.btnSignedFile.Location = new System.Drawing.Point(679, 84);
            this.btnSignedFile.Margin = new System.Windows.Forms.Padding(2);
            this.btnSignedFile.Name = "btnSignedFile";
            this.btnSignedFile.Size = new System.Drawing.Size(25, 19);
            this.btnSignedFile.TabIndex = 6;
            this.btnSignedFile.Text = "...";
            this.btnSignedFile.UseVisualStyleBackColor = true;
            this.btnSignedFile.Click += new System.EventHandler(this.btnSignedFile_Click);
            // 
            // txtSignedFile
            // 
            this.txtSignedFile.Location = new System.Drawing.Point(80, 85);
            this.txtSignedFile.Margin = new System.Windows.Forms.Padding(2);
            this.txtSignedFile.Name = "txtSignedFile";
            this.txtSignedFile.Size = new System.Drawing.Size(579, 20);
            this.txtSignedFile.TabIndex = 5;
            // 
            // txtABRP
            // 
            this.txtABRP.Location = new System.Drawing.Point(80, 141);
            this.txtABRP.Margin = new System.Windows.Forms.Padding(2);
            this.txtABRP.Name = "txtABRP";
            this.txtABRP.Size = new System.Drawing.Size(579, 20);
            this.txtABRP.TabIndex = 9;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(80, 168);
            this.txtPassword.Margin = new System.Windows.Forms.Padding(2);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(579, 20);
            this.txtPassword.TabIndex = 10;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(80, 113);
            this.txtEmail.Margin = new System.Windows.Forms.Padding(2);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(579, 20);
            this.txtEmail.TabIndex = 8;
            // 
            // lblInputXML
            // 
            this.lblInputXML.AutoSize = true;
            this.lblInputXML.Location = new System.Drawing.Point(9, 59);
            this.lblInputXML.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInputXML.Name = "lblInputXML";
            this.lblInputXML.Size = new System.Drawing.Size(66, 13);
            this.lblInputXML.TabIndex = 7;
            this.lblInputXML.Text = "Input XML: *";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 87);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Signed File: *";
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(9, 115);
            this.lblEmail.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(42, 13);
            this.lblEmail.TabIndex = 9;
            this.lblEmail.Text = "Email: *";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 142);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(47, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "ABRD: *";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 170);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Password: *";
            // 
            // btnSubmit
            // 
            this.btnSubmit.Location = new System.Drawing.Point(788, 187);
            this.btnSubmit.Margin = new System.Windows.Forms.Padding(2);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(56, 27);
            this.btnSubmit.TabIndex = 13;
            this.btnSubmit.Text = "Submit";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 32);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(58, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Keystore: *";
            // 
            // btnKeystore
            // 
            this.btnKeystore.Location = new System.Drawing.Point(679, 29);
            this.btnKeystore.Margin = new System.Windows.Forms.Padding(2);
            this.btnKeystore.Name = "btnKeystore";
            this.btnKeystore.Size = new System.Drawing.Size(25, 19);
            this.btnKeystore.TabIndex = 2;
            this.btnKeystore.Text = "...";
            this.btnKeystore.UseVisualStyleBackColor = true;
            this.btnKeystore.Click += new System.EventHandler(this.btnKeystore_Click);
            // 
            // txtKeystore
            // 
            this.txtKeystore.Location = new System.Drawing.Point(80, 30);
            this.txtKeystore.Margin = new System.Windows.Forms.Padding(2);
            this.txtKeystore.Name = "txtKeystore";
            this.txtKeystore.Size = new System.Drawing.Size(579, 20);
            this.txtKeystore.TabIndex = 1;
            // 
            // btnSaveAsDefault
            // 
            this.btnSaveAsDefault.Location = new System.Drawing.Point(679, 187);
            this.btnSaveAsDefault.Margin = new System.Windows.Forms.Padding(2);
            this.btnSaveAsDefault.Name = "btnSaveAsDefault";
            this.btnSaveAsDefault.Size = new System.Drawing.Size(90, 27);
            this.btnSaveAsDefault.TabIndex = 12;
            this.btnSaveAsDefault.Text = "Save as Default";
            this.btnSaveAsDefault.UseVisualStyleBackColor = true;
            this.btnSaveAsDefault.Click += new System.EventHandler(this.btnSaveAsDefault_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 197);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(87, 13);
            this.label6.TabIndex = 21;
            this.label6.Text = "One Time Token";
            // 
            // txtOneTimeToken
            // 
            this.txtOneTimeToken.Location = new System.Drawing.Point(114, 196);
            this.txtOneTimeToken.Margin = new System.Windows.Forms.Padding(2);
            this.txtOneTimeToken.Name = "txtOneTimeToken";
            this.txtOneTimeToken.Size = new System.Drawing.Size(545, 20);
            this.txtOneTimeToken.TabIndex = 11;
            this.txtOneTimeToken.UseSystemPasswordChar = true;
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(679, 115);
            this.txtOutput.Margin = new System.Windows.Forms.Padding(2);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtOutput.Size = new System.Drawing.Size(166, 62);
            this.txtOutput.TabIndex = 22;
            // 
            // cmbEndpoint
            // 
            this.cmbEndpoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEndpoint.FormattingEnabled = true;
            this.cmbEndpoint.Items.AddRange(new object[] {
            "DeviceRego1.1",
            "CALVETO",
            "Antenna",
            "Site",
            "PTS 900 Station"});
            this.cmbEndpoint.Location = new System.Drawing.Point(80, 6);
            this.cmbEndpoint.Margin = new System.Windows.Forms.Padding(2);
            this.cmbEndpoint.Name = "cmbEndpoint";
            this.cmbEndpoint.Size = new System.Drawing.Size(579, 21);
            this.cmbEndpoint.TabIndex = 0;
            this.cmbEndpoint.SelectedIndexChanged += new System.EventHandler(this.cmbEndpoint_SelectedIndexChanged_1);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 8);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Endpoint: *";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // picLoader
            // 
            this.picLoader.Image = ((System.Drawing.Image)(resources.GetObject("picLoader.Image")));
            this.picLoader.Location = new System.Drawing.Point(736, 15);
            this.picLoader.Margin = new System.Windows.Forms.Padding(2);
            this.picLoader.Name = "picLoader";
            this.picLoader.Size = new System.Drawing.Size(80, 86);
            this.picLoader.TabIndex = 24;
            this.picLoader.TabStop = false;
            this.picLoader.Visible = false;
            // 
            // frmALFGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(866, 230);
            this.Controls.Add(this.picLoader);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbEndpoint);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtOneTimeToken);
            this.Controls.Add(this.btnSaveAsDefault);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnKeystore);
            this.Controls.Add(this.txtKeystore);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblInputXML);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.txtABRP);
            this.Controls.Add(this.btnSignedFile);
            this.Controls.Add(this.txtSignedFile);
            this.Controls.Add(this.btnInputXML);
            this.Controls.Add(this.txtXMLFile);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "frmALFGUI";
            this.Text = "ALF GUI Client";
            this.Load += new System.EventHandler(this.frmALFGUI_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
