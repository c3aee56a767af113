/*
 * Loads a stamp's prefab asynchronously from Resources when the item starts, then builds the
 * item's image from the prefab's avatar data. StampData and Scale must be set before Start runs,
 * because the load path and the scale are read from them.
 */
namespace UnityGame.App.Presenter
{
  using System.Collections.Generic;
  using System.Linq;

  using UniRx;

  using UnityEngine;

  using UnityGame.App.Manager;
  using UnityGame.Core.UI;
  using UnityGame.Data;

  public class StampItem : ScrollItem
  {
    public StampData StampData { get; set; }

    public float Scale { get; set; }

    private void Start()
    {
      List<ReleaseId> save = SaveManager.Instance.Game.ReleaseIds;
      // Only the first load result that reports isDone is used. For example, stamp number 7 loads
      // "Stamp/7".
      Resources.LoadAsync<GameObject>("Stamp/" + this.StampData.No).AsAsyncOperationObservable().Where(x => x.isDone).Select(x => x.asset as GameObject).FirstOrDefault().Subscribe(
        x =>
        {
          var avatar = x.GetComponent<PrefabAvatar>();
          // A stamp counts as unlocked if it is free or its number is among the save's Stamp
          // release ids; AddImage gets the inverse as its locked flag.
          var isUnlock = this.StampData.ReleaseData.Type == ReleaseData.ReleaseType.Free || save.Any(y => y.Category == ReleaseId.CategoryId.Stamp && y.Id == this.StampData.No);
          var parent = this.AddImage(avatar.Data, !isUnlock);
          parent.transform.localScale = Vector3.one * this.Scale;
          if (avatar.Prefab)
          {
            Object.Instantiate(avatar.Prefab, parent.transform);
          }
        });
    }
  }
}
