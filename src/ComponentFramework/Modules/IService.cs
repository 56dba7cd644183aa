namespace ComponentFramework.Modules
{
	/// <summary>
	/// Marks the interfaces through which modules depend on a service.
	/// </summary>
	public interface IService
	{
	}
}
