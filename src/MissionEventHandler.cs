using UnityEngine;

/**
 * This script handles the event to call logAction method on the mission scene.
 */
public class MissionEventHandler : MonoBehaviour
{

    public void OnClickModal()
    {
        // The empty initial value is always overwritten, so each handler sends one fixed code.
        string missionCode = string.Empty;

        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        missionCode = "YOUR_MODAL_MISSION_CODE"; 
        // Every click reports the action again, and repeated clicks are not filtered here.
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickBanner()
    {
        string missionCode = string.Empty;

        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        missionCode = "YOUR_BANNER_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickCustom()
    {
        string missionCode = string.Empty;

        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        missionCode = "YOUR_CUSTOM_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickNone()
    {
        string missionCode = string.Empty;

        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        missionCode = "YOUR_NONE_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }
}
