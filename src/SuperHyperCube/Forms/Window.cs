/*
 * A 1024 x 768 form titled Super HyperCube, the game window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SuperHyperCube.Forms {
	class Window: Form {
		public Window() {
			this.ClientSize = new Size(1024, 768);
			this.Text = "Super HyperCube";
		}
	}
}
