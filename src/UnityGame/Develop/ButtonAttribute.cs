namespace UnityGame.Develop
{
	using System;
	using UnityEngine;

	/// <summary>
	/// デバッグ用のボタン.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public sealed class ButtonAttribute : PropertyAttribute
	{
#region Properties

		/// <summary>
		/// Gets or sets the function.
		/// </summary>
		/// <value>The function.</value>
		public string Function { get; private set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets or sets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public object[] Parameters { get; private set; }

#endregion

#region Functions

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonAttribute"/> class.
		/// </summary>
		/// <param name="function">Function.</param>
		/// <param name="name">Name.</param>
		/// <param name="parameters">Parameters.</param>
		public ButtonAttribute(string function, string name, params object[] parameters)
		{
			// Function names the method the inspector button invokes, and Name is the button
			// label; with AllowMultiple one field can carry several buttons.
			Function = function;
			Name = name;
			Parameters = parameters;
		}

#endregion
	}
}
