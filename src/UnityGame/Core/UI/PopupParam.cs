using UnityEngine.Events;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// What a popup is opened with, and what it calls when it opens and closes.
	/// </summary>
	public class PopupParam
	{
		object _Param;

		/// <summary>
		/// The popup showing this param.
		/// </summary>
		public UIBase UIBase { get; set; }

		internal UnityAction OnOpen { get; private set; }
		internal UnityAction OnClose { get; private set; }

		public PopupParam SetParam(object param)
		{
			_Param = param;
			return this;
		}

		public T GetParam<T>() => (T)_Param;

		public PopupParam SetOpen(UnityAction onOpen)
		{
			OnOpen = onOpen;
			return this;
		}

		public PopupParam SetClose(UnityAction onClose)
		{
			OnClose = onClose;
			return this;
		}
	}
}
