/*
 * On Awake, picks the sprite for this object's Image from the app language. Japanese gets its own
 * sprite, and generic or simplified Chinese share one. Traditional Chinese has its own, and
 * English covers every other language.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;

using static UnityGame.Utility.AppLanguage;


namespace UnityGame.App.Presenter
{
	public class ImageSetter : MonoBehaviour
	{
		[SerializeField] Sprite _Sprite_ja = null;
		[SerializeField] Sprite _Sprite_en = null;
		[SerializeField] Sprite _Sprite_cn = null;
		[SerializeField] Sprite _Sprite_tw = null;

		void Awake()
		{
			switch( Language )
			{
				case SystemLanguage.Japanese	: gameObject.GetImage().sprite = _Sprite_ja; break;
				case SystemLanguage.Chinese		:
				case SystemLanguage.ChineseSimplified	: gameObject.GetImage().sprite = _Sprite_cn; break;
				case SystemLanguage.ChineseTraditional	: gameObject.GetImage().sprite = _Sprite_tw; break;
				
				default							: gameObject.GetImage().sprite = _Sprite_en; break;
			}
		}
	}
}
