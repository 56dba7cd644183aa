using System;

namespace ComponentFramework.Modules
{
	/// <summary>
	/// A state that the core creates once, hands to the modules that depend on it and updates each frame.
	/// </summary>
	public abstract class Service : Module, IService
	{
		protected Service(ICore core)
			: base(core)
		{
		}

		public virtual void Initialize() { }

		public virtual void Update(TimeSpan elapsedTime) { }
	}
}
