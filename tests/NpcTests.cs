/*
 * Covers the scripted NpcStooge of car 0's mission 5, NpcStatic parked cars, NpcDefault traffic
 * and the traffic lights. Traffic-light tests destroy the TrafficLightControl before setting
 * light_east by hand. RunUntil advances whole frames until a condition holds or a budget of
 * seconds, counted in Engine.FrameTime steps, runs out. ScriptedCarOf loads mission 5 with one
 * text of its file replaced and drives the player to z = -52 so the scripted car sets off.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mission NPCs and the world's traffic as the start program builds them.</summary>
public class NpcTests : MissionBase
{
	void RunUntil(System.Func<bool> done, float seconds)
	{
		// RunUntil never fails on its own; the caller must assert afterwards whether the condition
		// was met.
		for (float t = 0f; t < seconds && !done(); t += Engine.FrameTime)
			Engine.Frame();
	}

	[Fact]
	public void AScriptedCarStartsWhenThePlayerComesAndParksAtItsLastWaypoint()
	{
		StartMission(0, 5);
		NpcStooge npc = Object.FindObjectOfType<NpcStooge>();
		GameObject car = npc.gameObject;
		Vector3 start = npc.transform.position;
		Play("wait 3");
		// Three seconds pass with the scripted car unmoved while the player is still away.
		Assert.Equal(start, npc.transform.position);

		DriveTo(gpc.pTrans, -52f);
		// The NpcStooge component goes away while its GameObject stays, so Unity's == null marks
		// the end of the route.
		RunUntil(() => npc == null, 30f);
		Assert.True(npc == null);
		Assert.NotNull(car.GetComponent<NpcStatic>());
		// The parked car must end within 3.5 units of (-25, 0, -30).
		Assert.True(Vector3.Distance(car.transform.position, new Vector3(-25f, 0f, -30f)) < 3.5f);
	}

	/// <summary>
	/// The two texts differ only in the first waypoint's OnArrival, 0 against 1; the
	/// direction-switch tests use 1.
	/// </summary>
	const string FirstWaypointForward = "collectRange=\"3\" WaitTime=\"0\" OnArrival=\"0\"", FirstWaypointReverse = "collectRange=\"3\" WaitTime=\"0\" OnArrival=\"1\"";

	/// <summary>The Eco's sixth mission with a text of its file replaced, the player driven up so that its scripted car starts.</summary>
	NpcStooge ScriptedCarOf(string text, string replacement)
	{
		// Replace changes every occurrence of the text in the file, not only the first.
		gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car0/Mission5")).text.Replace(text, replacement);
		Play("load loader_w", "wait 2", "key I 0", "wait 3");
		gpc = Object.FindObjectOfType<GamePlayControl>();
		NpcStooge npc = Object.FindObjectOfType<NpcStooge>();
		DriveTo(gpc.pTrans, -52f);
		return npc;
	}

	[Fact]
	public void AScriptedCarSwitchingDirectionAtAWaypointTargetsOnlyTheNextOne()
	{
		NpcStooge npc = ScriptedCarOf(FirstWaypointForward, FirstWaypointReverse);
		RunUntil(() => npc.targetedWaypoint > 0, 30f);
		Play("wait 0.3");
		// Waits a further 0.3 seconds after the target leaves waypoint 0, then requires it to be
		// 1, not a waypoint further on.
		Assert.Equal(1, npc.targetedWaypoint);
	}

	[Fact]
	public void AContactDuringADirectionSwitchHoldsTheScriptedCar()
	{
		NpcStooge npc = ScriptedCarOf(FirstWaypointForward, FirstWaypointReverse);
		Transform first = Object.FindObjectsOfType<NpcStoogePoint>().First(p => p.autoID == 0).transform;
		RunUntil(() => Vector3.Distance(npc.transform.position, first.position) <= 3f, 30f);
		// Contact is set once the car is within 3 units of waypoint 0, its collectRange, while it
		// switches direction there.
		npc.contacted = true;
		Play("wait 2");
		Assert.Equal(NpcStooge.TaskCollection.Hold, npc.task);
	}

	[Fact]
	public void AnIgnoredContactLeavesTheScriptedCarOnItsRoute()
	{
		// With doOnContact 4, a contact must not stop the car from finishing its route and
		// parking.
		NpcStooge npc = ScriptedCarOf("doOnContact=\"0\"", "doOnContact=\"4\"");
		npc.contacted = true;
		RunUntil(() => npc == null, 30f);
		Assert.True(npc == null);
	}

	[Fact]
	public void ABlinkerSwitchedFromLeftToRightLeavesTheLeftOff()
	{
		StartMission(0, 5);
		NpcFx fx = Object.FindObjectOfType<NpcStooge>().GetComponent<NpcFx>();
		fx.BlinkMode = NpcFx.BlinkModes.Left;
		Play("wait 1");
		fx.BlinkMode = NpcFx.BlinkModes.Right;
		Play("wait 1");
		bool leftLit = false;
		// The |= keeps leftLit true once any frame lit the left blinker within two seconds.
		RunUntil(() => leftLit |= fx.BlinkerLeft.enabled, 2f);
		Assert.False(leftLit);
	}

	[Fact]
	public void HittingAParkedCarSetsOffItsAlarmAndCostsALife()
	{
		StartMission(0, 4);
		NpcStatic right = Object.FindObjectsOfType<NpcStatic>().First(n => n.transform.position.x > 0f);
		Play("key UpArrow 1.5", "key RightArrow 0.1", "key UpArrow 1.5", "wait 1");
		Assert.True(right.down);
		// The parked car falls down and its alarm loop is playing.
		Assert.True(right.AlarmLoop.isPlaying);
		Assert.Equal(2, gpc.lifeCurrent);
	}

	[Fact]
	public void ATrafficCarStopsAtRedAndGoesOnGreen()
	{
		StartMission(0, 0);
		// DestroyImmediate removes the controller at once, before a frame can set the light again.
		Object.DestroyImmediate(Object.FindObjectOfType<TrafficLightControl>());
		TrafficLight east = GameObject.Find("light_east").GetComponent<TrafficLight>();
		east.State = TrafficLight.States.Stop;
		NpcDefault waiting = null;
		// Looks for a car waiting for light_east and slower than 1 km/h.
		RunUntil(() => (waiting = Object.FindObjectsOfType<NpcDefault>().FirstOrDefault(n => n.iWaitForLight && n.WpActive && n.WpActive.AssociatedTrafficLight == east && n.myKmh < 1f)) != null, 60f);
		Assert.NotNull(waiting);
		Play("wait 5");
		// After five more seconds the car still stands in the x range 30 to 50.
		Assert.InRange(waiting.transform.position.x, 30f, 50f);

		east.State = TrafficLight.States.Go;
		// A null car also passes, since the traffic centre removes cars while the test runs.
		RunUntil(() => waiting == null || waiting.transform.position.z > 102f, 20f);
		Assert.True(waiting == null || waiting.transform.position.z > 102f);
	}

	[Fact]
	public void ALightStoppedInTheDarkHalfOfItsBlinkShowsRedAlone()
	{
		StartMission(0, 0);
		Object.DestroyImmediate(Object.FindObjectOfType<TrafficLightControl>());
		TrafficLight east = GameObject.Find("light_east").GetComponent<TrafficLight>();
		east.State = TrafficLight.States.Off;
		Play("wait 0.1");
		east.State = TrafficLight.States.Free;
		Play("wait 0.2");
		// Off, then 0.2 seconds of Free, then Stop, so the light is stopped during its blink.
		east.State = TrafficLight.States.Stop;
		Play("wait 3");
		Assert.True(east.LightChipsRed[0].enabled);
		Assert.False(east.LightChipsYellow[0].enabled);
	}

	[Fact]
	public void ACarQueuedBehindAWaitingCarStopsAtTheRedLightWhenTheCarAheadIsGone()
	{
		StartMission(0, 0);
		Object.DestroyImmediate(Object.FindObjectOfType<TrafficLightControl>());
		TrafficLight east = GameObject.Find("light_east").GetComponent<TrafficLight>();
		east.State = TrafficLight.States.Stop;
		NpcDefault waiting = null, follower = null;
		// The follower is the stopped car behind a car waiting for the light that is nearest to
		// that car.
		RunUntil(() => (waiting = Object.FindObjectsOfType<NpcDefault>().FirstOrDefault(n => n.iWaitForLight && n.WpActive && n.WpActive.AssociatedTrafficLight == east && n.myKmh < 1f)) != null
			&& (follower = Object.FindObjectsOfType<NpcDefault>().Where(n => n.frontManWaitForLight && n.myKmh < 1f).OrderBy(n => Vector3.Distance(n.transform.position, waiting.transform.position)).FirstOrDefault()) != null, 90f);
		Assert.NotNull(follower);
		// With the car ahead gone, the follower must wait for the light itself and stop in the
		// same x range.
		Object.DestroyImmediate(waiting.gameObject);
		Play("wait 10");
		Assert.True(follower.iWaitForLight);
		Assert.InRange(follower.transform.position.x, 30f, 50f);
	}

	[Fact]
	public void TheTrafficCentreKeepsItsCarCount()
	{
		StartMission(0, 0);
		TrafficControlCenter center = Object.FindObjectOfType<TrafficControlCenter>();
		int most = 0, removed = 0;
		System.Collections.Generic.HashSet<NpcDefault> seen = new System.Collections.Generic.HashSet<NpcDefault>();
		for (float t = 0f; t < 60f; t += Engine.FrameTime)
		{
			Engine.Frame();
			NpcDefault[] cars = Object.FindObjectsOfType<NpcDefault>();
			most = Mathf.Max(most, cars.Length);
			foreach (NpcDefault car in cars)
				seen.Add(car);
		}
		// Cars destroyed during the minute compare equal to null, and only those count as removed.
		removed = seen.Count(c => c == null);
		// The most cars seen at once equals allowedCars exactly.
		Assert.Equal(center.allowedCars, most);
		Assert.True(removed > 0);
		// After removals the centre refills to allowedCars within five seconds.
		RunUntil(() => center.activeNpcs == center.allowedCars, 5f);
		Assert.Equal(center.allowedCars, Object.FindObjectsOfType<NpcDefault>().Length);
	}
}
