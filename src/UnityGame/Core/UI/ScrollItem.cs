using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// One cell of a list: a tap selects it.
	/// </summary>
	public class ScrollItem : MonoBehaviour
	{
		/// <summary>
		/// The selection mark.
		/// </summary>
		[SerializeField]
		GameObject _Check;

		/// <summary>
		/// The cursor, on one cell of the list at a time.
		/// </summary>
		[SerializeField]
		GameObject _Cursor;

		readonly List<Image> _Locked = new List<Image>();

		public IObservable<Unit> OnSelected() => GetComponent<Button>().OnClickAsObservable();

		/// <summary>
		/// A tap that also moves the cursor here.
		/// </summary>
		public IObservable<Unit> OnSelecting() => OnSelected().Do(_ => FirstCursor = true);

		public bool FirstCursor
		{
			set
			{
				if (!value) return;
				foreach (var item in transform.parent.GetComponentsInChildren<ScrollItem>(true))
					if (item._Cursor) item._Cursor.SetActive(item == this);
			}
		}

		public void Check(bool isOn)
		{
			if (_Check) _Check.SetActive(isOn);
		}

		/// <summary>
		/// Clears the locked look of the images.
		/// </summary>
		public void Unlock()
		{
			_Locked.ForEach(x => x.color = Color.white);
			_Locked.Clear();
		}

		/// <summary>
		/// Adds an image of the sprite, greyed while locked.
		/// </summary>
		public GameObject AddImage(Sprite sprite, bool isLocked)
		{
			var obj = new GameObject(sprite ? sprite.name : "Image", typeof(RectTransform));
			obj.transform.SetParent(transform, false);
			var image = obj.AddComponent<Image>();
			image.sprite = sprite;
			image.SetNativeSize();
			if (isLocked)
			{
				image.color = Color.gray;
				_Locked.Add(image);
			}
			return obj;
		}
	}
}
