namespace usblonstp {
	partial class frmMain {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lblStick = new System.Windows.Forms.Label();
			this.cbDrive = new uicomp.Win8ComboBox();
			this.btnSetUp = new System.Windows.Forms.Button();
			this.pbSetUp = new uicomp.Win8ProgressBar();
			this.lblResult = new System.Windows.Forms.Label();
			this.chkRemoval = new uicomp.Win8CheckBox();
			this.cbAction = new uicomp.Win8ComboBox();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.cbLanguage = new uicomp.Win8ComboBox();
			this.btnSave = new MenuButton();
			this.mnuSave = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuSaveAndClose = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSave.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblStick
			// 
			this.lblStick.Location = new System.Drawing.Point(20, 46);
			this.lblStick.Name = "lblStick";
			this.lblStick.Size = new System.Drawing.Size(96, 17);
			this.lblStick.TabIndex = 0;
			// 
			// cbDrive
			// 
			this.cbDrive.Location = new System.Drawing.Point(120, 42);
			this.cbDrive.Name = "cbDrive";
			this.cbDrive.Size = new System.Drawing.Size(100, 23);
			this.cbDrive.TabIndex = 1;
			this.cbDrive.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// btnSetUp
			// 
			this.btnSetUp.Location = new System.Drawing.Point(228, 41);
			this.btnSetUp.Name = "btnSetUp";
			this.btnSetUp.Size = new System.Drawing.Size(112, 25);
			this.btnSetUp.TabIndex = 2;
			this.btnSetUp.Click += new System.EventHandler(this.btnSetUp_Click);
			// 
			// pbSetUp
			// 
			this.pbSetUp.Location = new System.Drawing.Point(20, 76);
			this.pbSetUp.Name = "pbSetUp";
			this.pbSetUp.Size = new System.Drawing.Size(320, 12);
			this.pbSetUp.TabIndex = 3;
			// 
			// lblResult
			// 
			this.lblResult.Location = new System.Drawing.Point(20, 94);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(320, 32);
			this.lblResult.TabIndex = 4;
			// 
			// chkRemoval
			// 
			this.chkRemoval.Location = new System.Drawing.Point(20, 136);
			this.chkRemoval.Name = "chkRemoval";
			this.chkRemoval.Size = new System.Drawing.Size(200, 21);
			this.chkRemoval.TabIndex = 5;
			// 
			// cbAction
			// 
			this.cbAction.Location = new System.Drawing.Point(220, 134);
			this.cbAction.Name = "cbAction";
			this.cbAction.Size = new System.Drawing.Size(120, 23);
			this.cbAction.TabIndex = 6;
			this.cbAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(20, 174);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(196, 17);
			this.lblLanguage.TabIndex = 7;
			// 
			// cbLanguage
			// 
			this.cbLanguage.Location = new System.Drawing.Point(220, 170);
			this.cbLanguage.Name = "cbLanguage";
			this.cbLanguage.Size = new System.Drawing.Size(120, 23);
			this.cbLanguage.TabIndex = 8;
			this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(220, 212);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(120, 27);
			this.btnSave.TabIndex = 9;
			this.btnSave.Menu = this.mnuSave;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// mnuSave
			// 
			this.mnuSave.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.mnuSaveAndClose});
			this.mnuSave.Name = "mnuSave";
			// 
			// mnuSaveAndClose
			// 
			this.mnuSaveAndClose.Name = "mnuSaveAndClose";
			this.mnuSaveAndClose.Click += new System.EventHandler(this.mnuSaveAndClose_Click);
			// 
			// frmMain
			// 
			this.ClientSize = new System.Drawing.Size(360, 256);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.cbLanguage);
			this.Controls.Add(this.lblLanguage);
			this.Controls.Add(this.cbAction);
			this.Controls.Add(this.chkRemoval);
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.pbSetUp);
			this.Controls.Add(this.btnSetUp);
			this.Controls.Add(this.cbDrive);
			this.Controls.Add(this.lblStick);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.mnuSave.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Label lblStick;
		private uicomp.Win8ComboBox cbDrive;
		private System.Windows.Forms.Button btnSetUp;
		private uicomp.Win8ProgressBar pbSetUp;
		private System.Windows.Forms.Label lblResult;
		private uicomp.Win8CheckBox chkRemoval;
		private uicomp.Win8ComboBox cbAction;
		private System.Windows.Forms.Label lblLanguage;
		private uicomp.Win8ComboBox cbLanguage;
		private MenuButton btnSave;
		private System.Windows.Forms.ContextMenuStrip mnuSave;
		private System.Windows.Forms.ToolStripMenuItem mnuSaveAndClose;
	}
}
