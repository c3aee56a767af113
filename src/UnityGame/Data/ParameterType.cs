namespace UnityGame.Data
{
	/// <summary>
	/// Kind of avatar parameter.
	/// </summary>
	public enum ParameterType
	{
		/// <summary>
		/// Sprite kind of a part for a facing.
		/// </summary>
		SpriteChange,
		/// <summary>
		/// Sorting order.
		/// </summary>
		SortingOrder,
		/// <summary>
		/// Joint position.
		/// </summary>
		Joint,
		/// <summary>
		/// Parameters of another part of the same slot.
		/// </summary>
		Reference,
		/// <summary>
		/// Position offset.
		/// </summary>
		Offset,
		/// <summary>
		/// Rotation in degrees.
		/// </summary>
		Rotation,
		/// <summary>
		/// Uniform scale.
		/// </summary>
		Scale,
		/// <summary>
		/// Horizontal scale.
		/// </summary>
		ScaleX,
		/// <summary>
		/// Vertical scale.
		/// </summary>
		ScaleY,
		/// <summary>
		/// Position in the item list.
		/// </summary>
		Canvas,
		/// <summary>
		/// Effect position.
		/// </summary>
		Effect,
	}
}
