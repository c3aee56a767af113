using UnityEngine;

/**
 * This script handles the event to call logAction method on the mission scene.
 */
public class MissionEventHandler : MonoBehaviour
{

    public void OnClickModal()
    {
        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        string missionCode = "YOUR_MODAL_MISSION_CODE"; 
        // Every click reports the action again, and repeated clicks are not filtered here.
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickBanner()
    {
        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        string missionCode = "YOUR_BANNER_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickCustom()
    {
        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        string missionCode = "YOUR_CUSTOM_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }

    public void OnClickNone()
    {
        // This code value is allocated from Rakuten Advertising and must be exist as Missions.
        string missionCode = "YOUR_NONE_MISSION_CODE"; 
        RakutenReward.GetInstance().LogAction(missionCode);
    }
}
