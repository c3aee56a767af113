/*
 * Counts each start of this presenter in the save data, and on every AdInterstitialInterval-th
 * start resets the count, saves and shows an interstitial ad.
 */
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Data;
using UnityGame.Ad;

namespace UnityGame.App.Presenter
{
    public class AdInterstitial : MonoBehaviour
    {
        [SerializeField] private DataSystem _DataSystem;

        private void Start()
        {
            var save = SaveManager.Instance;

            ++save.Game.Ad.InterstitialCount;

            // Example: with interval 3, starts give 1, 2, then 3, which resets to 0; the count is
            // saved only in this branch.
            if (save.Game.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval)
            {
                save.Game.Ad.InterstitialCount = 0;

                save.Save();

                UnityGame.Ad.AdInterstitial.Show();
            }
        }
    }
}
