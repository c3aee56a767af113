/*
 * Shows a HUD counter for one item type of the local player. It polls each frame for the object
 * tagged with the local player's ID and stops polling once found. After that it redraws the text
 * only when the first HUD value differs from the last one drawn.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

using UnityGame.Data;
using UnityGame.Utility;

using UnityGame.App.Action.Player;

namespace UnityGame.App.Action.Presenter
{
    
public class Ability : MonoBehaviour
{
    [SerializeField]
    private ItemType _ItemType;
    [SerializeField]
    private Text _Text;

    private void Start()
    {
        int id = PhotonUtility.MyID;

        System.IDisposable disposable = null;
        UnityGame.App.Action.Player.Ability ability = null;

        disposable = this.UpdateAsObservable()
            .Select(_ => GameObject.FindGameObjectWithTag($"Player{id}"))
            .Where(x => x != null)
            .Subscribe(x =>
            {   
                // Update events arrive only after Subscribe has returned, so disposable is already
                // assigned here.
                disposable.Dispose();
                ability = x.GetComponent<UnityGame.App.Action.Player.Ability>();
            });

        int oldData = -1;

        this.UpdateAsObservable()
            .Where(_ => ability != null)
            .Select(_ => ability.GetHudData(_ItemType))
            .Where(x => x.Param0 != oldData)
            .Do(x => oldData = x.Param0)
            .Subscribe(x =>
            {
                // The count is capped at the maximum, e.g. values 7 and 5 show "5/5".
                _Text.text = $"{Mathf.Min(x.Param0, x.Param1)}/{x.Param1}";
            });
    }
}

}
