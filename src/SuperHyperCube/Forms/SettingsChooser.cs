/*
 * A startup dialog lets the user pick windowed or fullscreen mode and a fullscreen resolution;
 * Start closes it with OK and Exit with Cancel. The constructor lists 32-bit display modes once
 * per width and height, sorted largest first, and preselects the primary screen's size.
 * ChosenSettings reads the selection by index into the same list, so combo items and modes must
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ComponentFramework;
using MTV3D65;
using SuperHyperCube.Structure;

namespace SuperHyperCube.Forms {
	class SettingsChooser: Form {
		private IContainer components;
		private ComboBox ResolutionChoice;
		private Button QuitButton;
		private Button StartButton;
		private RadioButton WindowedChoice;
		private RadioButton FullscreenChoice;
		private GroupBox ViewportGroup;

		private readonly List<TV_MODEFORMAT> modes = new List<TV_MODEFORMAT>();

		public SettingsChooser() {
			InitializeComponent();
			FillResolutions();
		}

		private void FillResolutions() {
			TVDeviceInfo info = new TVDeviceInfo();
			for(int i = 0; i < info.GetDisplayModeCount(); i++) {
				var mode = info.GetDisplayMode(i);
				if(mode.Format != 32)
					continue;
				if(!modes.Any(m => m.Width == mode.Width && m.Height == mode.Height)) {
					this.modes.Add(mode);
				}
			}

			// The width difference is shifted into the high bits so the sort is descending by
			// width, then by height.
			this.modes.Sort((a, b) => (((b.Width - a.Width) << 16) + b.Height - a.Height));

			foreach(var m in modes) {
				ResolutionChoice.Items.Add("{0} x {1}".Fmt(m.Width, m.Height));
				if(m.Width == Screen.PrimaryScreen.Bounds.Width) {
					if(m.Height == Screen.PrimaryScreen.Bounds.Height) {
						ResolutionChoice.SelectedIndex = ResolutionChoice.Items.Count - 1;
					}
				}
			}

			// If the primary screen size isn't listed, the largest mode is selected.
			if(ResolutionChoice.SelectedIndex == -1)
				ResolutionChoice.SelectedIndex = 0;
		}

		public EngineSettings ChosenSettings {
			get {
				return new EngineSettings {
					Fullscreen = FullscreenChoice.Checked,
					FullscreenMode = modes[ResolutionChoice.SelectedIndex],
				};
			}
		}

		private void FullscreenChoice_CheckedChanged(object sender, EventArgs e) {
			// Resolution is editable only in fullscreen; it starts disabled because windowed is
			// the default.
			ResolutionChoice.Enabled = FullscreenChoice.Checked;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.ResolutionChoice = new ComboBox();
			this.QuitButton = new Button();
			this.StartButton = new Button();
			this.WindowedChoice = new RadioButton();
			this.FullscreenChoice = new RadioButton();
			this.ViewportGroup = new GroupBox();
			this.ViewportGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// ResolutionChoice
			// 
			this.ResolutionChoice.DropDownStyle = ComboBoxStyle.DropDownList;
			this.ResolutionChoice.Enabled = false;
			this.ResolutionChoice.FormattingEnabled = true;
			this.ResolutionChoice.Location = new Point(148, 44);
			this.ResolutionChoice.Name = "ResolutionChoice";
			this.ResolutionChoice.Size = new Size(120, 21);
			this.ResolutionChoice.TabIndex = 0;
			// 
			// QuitButton
			// 
			this.QuitButton.DialogResult = DialogResult.Cancel;
			this.QuitButton.Location = new Point(218, 110);
			this.QuitButton.Name = "QuitButton";
			this.QuitButton.Size = new Size(75, 23);
			this.QuitButton.TabIndex = 2;
			this.QuitButton.Text = "Exit";
			this.QuitButton.UseVisualStyleBackColor = true;
			// 
			// StartButton
			// 
			this.StartButton.DialogResult = DialogResult.OK;
			this.StartButton.Location = new Point(137, 110);
			this.StartButton.Name = "StartButton";
			this.StartButton.Size = new Size(75, 23);
			this.StartButton.TabIndex = 2;
			this.StartButton.Text = "Start";
			this.StartButton.UseVisualStyleBackColor = true;
			// 
			// WindowedChoice
			// 
			this.WindowedChoice.AutoSize = true;
			this.WindowedChoice.Checked = true;
			this.WindowedChoice.Cursor = Cursors.Default;
			this.WindowedChoice.Location = new Point(13, 21);
			this.WindowedChoice.Name = "WindowedChoice";
			this.WindowedChoice.Size = new Size(115, 17);
			this.WindowedChoice.TabIndex = 3;
			this.WindowedChoice.TabStop = true;
			this.WindowedChoice.Text = "Windowed Mode";
			this.WindowedChoice.UseVisualStyleBackColor = true;
			// 
			// FullscreenChoice
			// 
			this.FullscreenChoice.AutoSize = true;
			this.FullscreenChoice.Location = new Point(148, 21);
			this.FullscreenChoice.Name = "FullscreenChoice";
			this.FullscreenChoice.Size = new Size(110, 17);
			this.FullscreenChoice.TabIndex = 3;
			this.FullscreenChoice.Text = "Fullscreen Mode";
			this.FullscreenChoice.UseVisualStyleBackColor = true;
			this.FullscreenChoice.CheckedChanged += new EventHandler(this.FullscreenChoice_CheckedChanged);
			// 
			// ViewportGroup
			// 
			this.ViewportGroup.Controls.Add(this.ResolutionChoice);
			this.ViewportGroup.Controls.Add(this.FullscreenChoice);
			this.ViewportGroup.Controls.Add(this.WindowedChoice);
			this.ViewportGroup.Location = new Point(12, 12);
			this.ViewportGroup.Name = "ViewportGroup";
			this.ViewportGroup.Size = new Size(281, 78);
			this.ViewportGroup.TabIndex = 4;
			this.ViewportGroup.TabStop = false;
			this.ViewportGroup.Text = "Viewport Settings";
			// 
			// SettingsChooser
			// 
			this.AcceptButton = this.StartButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.QuitButton;
			this.ClientSize = new Size(305, 149);
			this.Controls.Add(this.ViewportGroup);
			this.Controls.Add(this.StartButton);
			this.Controls.Add(this.QuitButton);
			this.Font = new Font("Segoe UI", 8.25F);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "SettingsChooser";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Settings Chooser";
			this.ViewportGroup.ResumeLayout(false);
			this.ViewportGroup.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
