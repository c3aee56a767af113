/*
 * Holds the sprites, sound, prefab and effects for one avatar asset and picks the sprite for a
 * given view. Character assets keep one sprite set, Option assets keep a list of sets chosen by
 * index, and every other type only has the default sprite, which Get falls back to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.App
{
    public class PrefabAvatar : MonoBehaviour
    {
		public enum Type
		{
			Character,
			Weapon,
			Option,
			Stamp,
			Stage
		}

		public enum EffectType
		{
			Default,
			Battle
		}

		[SerializeField]
		private Type _Type;

		[SerializeField]
		private Sprite _Default;

		[SerializeField]
		private CharacterData _CharacterData;
		
		[SerializeField]
		private List<OptionData> _OptionData;

		[SerializeField]
		private AudioClip _Se;

		[SerializeField]
		private GameObject _Prefab;

		[SerializeField]
		private List<GameObject> _Effect;


		[System.Serializable]
		private class CharacterData
		{
			public Sprite HandR;
			public Sprite HandL;
			public Sprite Foward;
			public Sprite Back;
			public Sprite Side;
		}

		[System.Serializable]
		private class OptionData
		{
			public Sprite Default;
			public Sprite Foward;
			public Sprite Back;
			public Sprite Side;
		}

		public Sprite Data { get { return _Default; } }

		public AudioClip Se { get { return _Se; } }
		public GameObject Prefab { get { return _Prefab; } }

		public List<GameObject> Effect { get { return _Effect; } }

		/// <summary>
		/// Number of variants: the option list length for Option assets, otherwise 1, so callers
		/// can pass Get indices 0 to Count minus 1.
		/// </summary>
		public int Count
		{
			get
			{
				return (_Type == Type.Option) ? _OptionData.Count : 1;
			}
		}

		/// <summary>
		/// For Option the index must be inside the option list or the list indexer throws; for
		/// Character it is ignored. A kind the type does not list, such as Default on a Character
		/// or HandR on an Option, breaks out and returns the default sprite.
		/// </summary>
		public Sprite Get(AvatarKind ak, int index = 0)
		{
			switch (_Type)
			{
				case Type.Character:
					switch (ak)
					{
						case AvatarKind.HandR: return _CharacterData.HandR;
						case AvatarKind.HandL: return _CharacterData.HandL;
						case AvatarKind.Foward: return _CharacterData.Foward;
						case AvatarKind.Back: return _CharacterData.Back;
						case AvatarKind.Side: return _CharacterData.Side;
					}
					break;

				case Type.Option:
					switch (ak)
					{
						case AvatarKind.Default: return _OptionData[index].Default;
						case AvatarKind.Foward: return _OptionData[index].Foward;
						case AvatarKind.Back: return _OptionData[index].Back;
						case AvatarKind.Side: return _OptionData[index].Side;
					}
					break;
			}

			return _Default;
		}
	}
}
