/*
 * Lists stamps as selectable items and reports the chosen stamp number through _StreamSelect.
 * Without _Decide, selecting an item reports it at once. With _Decide, selecting only previews the
 * stamp and marks it as pending. A later click runs CheckRelease on the pending stamp, then marks
 * and reports it. The closures share the local selecting and selected values.
 */
namespace UnityGame.App.Presenter
{
  using System.Linq;

  using UniRx;

  using UnityEngine;

  using UnityGame.App.Manager;
  using UnityGame.Data;

  public class StampPresenter : ItemPresenter
  {
    [SerializeField]
    private DataStamp _DataStamp;

    [SerializeField]
    private float _Scale = 0.2f;

    [SerializeField]
    private bool _IsAll = true;

    private void Start()
    {
      SaveManager.GameData save = SaveManager.Instance.Game;

      StampItem selecting = null;
      int selected = -1;
      // With _IsAll false, only stamps that are free or already present in the save's Stamp
      // release ids are listed.
      this._DataStamp.StampData.Where(x => this._IsAll || x.ReleaseData.Type == ReleaseData.ReleaseType.Free || save.ReleaseIds.Any(y => y.Category == ReleaseId.CategoryId.Stamp && y.Id == x.No)).ToList().ForEach(
        x =>
        {
          var item = base.Create() as StampItem;
          if (!this._Decide)
          {
            item.OnSelected().Subscribe(
              _ =>
              {
                if (this._StreamSelect != null)
                {
                  this._StreamSelect.OnNext(x.No);
                }
              });
          }
          else
          {
            item.OnSelecting().Subscribe(
              _ =>
              {
                // selected is captured by reference, so this passes the last confirmed number, or
                // -1 before any confirmation.
                this.UpdateDisplay(x.ReleaseData, x.No, selected);
                selecting = item;
                if (this._StreamSelect != null)
                {
                  this._StreamSelect.OnNext(x.No);
                }
              });

            // In decide mode the first item created becomes the initial pending selection.
            if (selecting == null)
            {
              selecting = item;
            }
          }
          item.StampData = x;
          item.Scale = this._Scale;
        });

      this.Check(selecting);
      var click = this.OnClick();
      if (click == null)
      {
        return;
      }

      click.Where(_ => selecting != null).Subscribe(_ =>
      {
        StampData data = selecting.StampData;
        // The inner callback runs only when CheckRelease calls it back, and only then are the
        // check mark, the stream and selected updated.
        this.CheckRelease(data.ReleaseData, data.No, selecting, () =>
        {
          this.Check(selecting);
          if (this._StreamSelect != null)
          {
            this._StreamSelect.OnNext(data.No);
          }

          selected = data.No;
        });
      });
    }

    protected override ReleaseId.CategoryId GetCategory()
    {
      return ReleaseId.CategoryId.Stamp;
    }
  }
}
