using UnityEngine;
using Xunit;

/// <summary>A mission started through the loader into the world scene, and driving helpers.</summary>
public abstract class MissionBase : Fresh
{
	protected GamePlayControl gpc;

	protected MissionBase()
	{
		Game.Register();
	}

	protected void StartMission(int car, int mission)
	{
		gSys.LoadInfo.Car = car;
		gSys.LoadInfo.Mission = mission;
		gSys.LoadInfo.Theme = Themes.Valley;
		gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car" + car + "/Mission" + mission)).text;
		Play("load loader_w", "wait 2");
		gpc = Object.FindObjectOfType<GamePlayControl>();
		Play("key I 0", "wait 3");
		Assert.True(gpc.missionStarted);
	}

	/// <summary>Drives along the heading (reverse: backwards) and brakes to stand with the point of the car at along-distance target.</summary>
	protected void DriveTo(Transform point, float target, bool reverse = false, float maxSpeed = 8f)
	{
		Play(reverse ? "key Y 0" : "key A 0");
		// The sign keeps the remaining distance positive while the target still lies ahead in the
		// driving direction, so one loop test serves both forward and reverse.
		float sign = reverse ? -1f : 1f;
		Input.SetKey(KeyCode.UpArrow, true);
		// The cap of 900 frames ends the drive even if the car never gets within 0.05 of the
		// target.
		for (int i = 0; i < 900 && (target - point.position.z) * sign > 0.05f; i++)
		{
			float v = gpc.pInfo.Data.Velo, left = (target - point.position.z) * sign;
			// Braking starts once the remaining distance drops below v²/30 + v·0.1. At Velo 6 that
			// is 1.2 + 0.6 = 1.8 units before the target.
			bool brake = left < v * v / 30f + v * 0.1f;
			Input.SetKey(KeyCode.UpArrow, !brake && v < maxSpeed);
			Input.SetKey(KeyCode.DownArrow, brake);
			Engine.Frame();
		}
		Input.SetKey(KeyCode.UpArrow, false);
		// The brake is held for one more second so the car comes to a stand rather than rolling
		// on.
		Input.SetKey(KeyCode.DownArrow, true);
		Play("wait 1");
		Input.SetKey(KeyCode.DownArrow, false);
	}
}
