using System;

namespace ComponentFramework.Modules
{
	/// <summary>
	/// A part of the game that the core updates and draws each frame while it is loaded and enabled.
	/// </summary>
	public abstract class Component : Module
	{
		protected Component(ICore core)
			: base(core)
		{
			Enabled = true;
		}

		/// <summary>
		/// Components are updated and drawn by ascending Order.
		/// </summary>
		public virtual int Order { get { return 0; } }

		public bool Enabled { get; set; }

		public bool Disposed { get; private set; }

		public virtual void Initialize() { }

		public virtual void Update(TimeSpan elapsedTime) { }

		public virtual void PreDraw() { }

		public virtual void Draw() { }

		public virtual void PostDraw() { }

		protected virtual void DisposeInternal() { }

		internal void Unload()
		{
			DisposeInternal();
			Disposed = true;
		}
	}
}
