namespace UnityGame.Utility
{
	/// <summary>
	/// A component that publishes one stream of values.
	/// </summary>
	public interface IObservableEx<T>
	{
		System.IObservable<T> OnStream();
	}
}
