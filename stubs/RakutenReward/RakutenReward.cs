// Stand-in for the reward SDK: a plain local reward service (status, points, missions from missions.json, claims).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum RakutenRewardStatus { Offline, Online }

public interface IAchievementData
{
	bool GetIsCustom();
	string GetName();
	int GetPoint();
}

public static class RakutenRewardEventListener
{
	public static event Action<RakutenRewardStatus> NotifyStateChanged;
	public static event Action<IDictionary<string, object>> NotifyUserInfoChanged;
	public static event Action<IAchievementData> NotifyAchievement;

	internal static void StateChange(RakutenRewardStatus status) => NotifyStateChanged?.Invoke(status);
	internal static void UserInfoChange(IDictionary<string, object> userInfo) => NotifyUserInfoChanged?.Invoke(userInfo);
	internal static void Achieve(IAchievementData data) => NotifyAchievement?.Invoke(data);
}

public class RakutenReward
{
	sealed class Mission : IAchievementData
	{
		public string code { get; set; }
		public string name { get; set; }
		public int point { get; set; }
		public bool custom { get; set; }
		public bool GetIsCustom() => custom;
		public string GetName() => name;
		public int GetPoint() => point;
	}

	static RakutenReward instance;
	readonly List<IAchievementData> unclaimed = new List<IAchievementData>();
	List<Mission> missions;
	RakutenRewardStatus status = RakutenRewardStatus.Offline;
	int point;
	bool signedIn, uiEnabled = true;

	/// <summary>The first call starts the session.</summary>
	public static RakutenReward GetInstance()
	{
		if (instance != null) return instance;
		instance = new RakutenReward();
		instance.UpdateMissionList();
		instance.status = RakutenRewardStatus.Online;
		RakutenRewardEventListener.StateChange(instance.status);
		return instance;
	}

	public RakutenRewardStatus GetStatus() => status;
	public int GetUnclaimedCount() => unclaimed.Count;
	public int GetPoint() => point;
	public bool IsSignin() => signedIn;
	/// <summary>
	/// Always false in this stub, whereas the SDK reports whether the user has opted out.
	/// </summary>
	public bool IsOptedOut() => false;
	public bool IsUIEnabled() => uiEnabled;
	public void SetUIEnabled(bool enabled) => uiEnabled = enabled;
	public string GetVersion() => "0.0.0-standin";
	/// <summary>
	/// Only logs the point and unclaimed counts, whereas the SDK opens its reward portal.
	/// </summary>
	public void OpenPortal() => Debug.Log("Reward portal: " + point + " point, " + unclaimed.Count + " unclaimed");

	/// <summary>
	/// Marks the user signed in at once, without the sign-in screen the SDK shows.
	/// </summary>
	public void OpenSignin()
	{
		Debug.Log("Reward sign-in");
		signedIn = true;
		UserInfoChanged();
	}

	public void UpdateMissionList()
	{
		using var stream = typeof(RakutenReward).Assembly.GetManifestResourceStream("missions.json");
		missions = JsonSerializer.Deserialize<List<Mission>>(stream);
	}

	/// <summary>A known mission code is achieved: it waits to be claimed.</summary>
	public void LogAction(string missionCode)
	{
		var mission = missions.FirstOrDefault(x => x.code == missionCode);
		if (mission == null) { Debug.Log("Reward: unknown mission " + missionCode); return; }
		unclaimed.Add(mission);
		RakutenRewardEventListener.Achieve(mission);
		UserInfoChanged();
	}

	public void Claim(IAchievementData achievementData)
	{
		if (!unclaimed.Remove(achievementData)) return;
		point += achievementData.GetPoint();
		UserInfoChanged();
	}

	void UserInfoChanged() => RakutenRewardEventListener.UserInfoChange(new Dictionary<string, object> { ["unclaimedCount"] = unclaimed.Count });
}
