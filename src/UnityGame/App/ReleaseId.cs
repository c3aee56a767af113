namespace UnityGame.App
{
    /// <summary>
    /// 解放ID.
    /// </summary>
    [System.Serializable]
    public class ReleaseId
    {
        /// <summary>
        /// カテゴリー.
        /// </summary>
        public CategoryId Category;
        /// <summary>
        /// 項目ID.
        /// </summary>
        public int Id;

        /// <summary>
        /// カテゴリー.
        /// </summary>
        public enum CategoryId
        {
            /// <summary>
            /// 頭.
            /// </summary>
            Body,
            /// <summary>
            /// 持ち物.
            /// </summary>
            Weapon,
            /// <summary>
            /// 服.
            /// </summary>
            Option,
            /// <summary>
            /// スタンプ.
            /// </summary>
            Stamp,
            /// <summary>
            /// ステージ.
            /// </summary>
            Stage,
        }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <returns>The category.</returns>
        /// <param name="parts">Parts.</param>
        public static CategoryId GetCategory(Data.AvatarParts parts)
        {
            // Parts other than Character, Weapon and Option map to Body, so IsSame can report a
            // match for an unrelated part whenever Category is Body.
            switch (parts) {
                case Data.AvatarParts.Character:
                    return CategoryId.Body;
                case Data.AvatarParts.Weapon:
                    return CategoryId.Weapon;
                case Data.AvatarParts.Option:
                    return CategoryId.Option;
            }
            return CategoryId.Body;
        }

		/// <summary>
		/// 同じカテゴリーか判定.
		/// </summary>
		/// <returns><c>true</c>, if same was ised, <c>false</c> otherwise.</returns>
		/// <param name="parts">Parts.</param>
		public bool IsSame(Data.AvatarParts parts)
		{
			// Compares only the category; Id is not checked.
			return Category == GetCategory(parts);
		}
    }
}
