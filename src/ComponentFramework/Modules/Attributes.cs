using System;

namespace ComponentFramework.Modules
{
	/// <summary>
	/// The core creates and loads a component so marked when it starts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AutoLoadAttribute : Attribute
	{
	}

	/// <summary>
	/// The core fills a property so marked with the service that implements its type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ServiceDependencyAttribute : Attribute
	{
	}
}
