/*
 * Shows a settings dialog and, only when it returns OK, runs the game engine with the chosen
 * settings plus the new window's handle and VSync.
 */
namespace SuperHyperCube {
	using System;
	using System.Windows.Forms;
	using Forms;

	static class Program {
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			var settingsDialog = new SettingsChooser();
			// Any result other than OK ends Main without creating the engine or window.
			if(settingsDialog.ShowDialog() == DialogResult.OK) {
				var settings = settingsDialog.ChosenSettings;
				var engine = new SuperHyperCubeGame();
				var window = new Window();
				settings.WindowedHandle = window.Handle;
				settings.VSync = true;
				engine.Run(settings);
			}
		}
	}
}
