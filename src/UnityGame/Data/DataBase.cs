namespace UnityGame.Data
{
	/// <summary>
	/// Base of the data assets.
	/// </summary>
	public abstract class DataBase : UnityEngine.ScriptableObject
	{
	}
}
