/*
 * Drives the controller through the example scene just as the hosts do, asserting on the pose,
 * materials and engine settings that result. xUnit builds a new instance for each test, so each
 * test starts from a fresh scene at time of day 0.5, already settled. The Console output is
 * captured, so answers printed by Wallpaper can be searched. Parallel runs are switched off
 * because the engine state is static and Console.SetOut is process-wide. Op sends a message and
 * then settles; tests that call Message or Host.Frame directly can observe a transition partway
 * through.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of shared/jobs.md, then the branches they rest on, through the example's scene and frames as the hosts drive them.
public class CameraCtrlTests
{
	readonly StringWriter os = new StringWriter();
	CameraCtrl c;

	public CameraCtrlTests()
	{
		System.Console.SetOut(os);
		c = Scene.Build();
		c.TimeChange(0.5f);
		Scene.Settle(c);
	}

	void Op(string op)
	{
		// Sends the message the same way Program does for a line that names no method, then waits
		// for the transition to settle.
		c.gameObject.SendMessage("Message", op);
		Scene.Settle(c);
	}

	Renderer Land(int child)
	{
		return c.transform.GetChild(child).GetComponent<Renderer>();
	}

	// the planet's screen row, counted from the top
	float PlanetRow()
	{
		// The stub's WorldToScreenPoint counts y from the bottom of the screen. For example, a
		// planet on the camera's centre line has y 1170, which gives row 1170.
		return Screen.height - c.GetComponent<Camera>().WorldToScreenPoint(c.focus.position).y;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.1f)
	{
		// Compares by the distance between the two vectors, so one tolerance covers all three
		// axes.
		Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
	}

	[Fact]
	public void StartComesUpInAOD()
	{
		Near(new Vector3(0, 0, -400), c.transform.position);
		Near(Vector3.zero, c.transform.eulerAngles);
		// A sun y of 180 is halfway through the AOD entry's sweep from 0 to 360, matching the
		// constructor's time of 0.5.
		Near(new Vector3(20, 180, 0), c.sun.localEulerAngles);
		Near(new Vector3(0, 0, 30), c.sun.parent.localEulerAngles);
		Assert.Equal(1.2f, c.sunLight.intensity, 3);
		Assert.Equal(0, RenderSettings.skybox.GetFloat("_Exposure"));
		// Build leaves the frame rate at -1 and audio unpaused, so the 90 and the pause both come
		// from the controller's start.
		Assert.Equal(90, Application.targetFrameRate);
		Assert.True(AudioListener.pause);
		Assert.Equal(1, c.transform.childCount);
		Assert.Equal("mars1(Clone)", c.transform.GetChild(0).gameObject.name);
	}

	[Fact]
	public void ScreenStatesAnimateToEachOther()
	{
		// Answers are printed only once a class is bound, as AnswersGoToTheBoundClass shows.
		Op("BindClass_Wallpaper");
		Op("MsgIn");
		Assert.Equal(CameraCtrl.ViewState.Lock, c.curState);
		Near(new Vector3(7, 0, 0), c.transform.eulerAngles);
		// The acceleration of (0, -1, 0) set in Build is expected to move the camera below
		// posDay's height of 30.
		Assert.True(c.transform.position.y < 29.5f, "the phone held upright sways the camera down");
		Assert.Equal(0.25f, RenderSettings.skybox.GetFloat("_Exposure"), 3);
		Assert.Equal(0, c.planet.sharedMaterial.GetFloat("_distt"), 3);
		Assert.Equal(1.5f, c.sunLight.intensity, 3);
		float turn = c.planetRot.transform.localEulerAngles.y;
		Scene.Settle(c);
		// Adding 540, taking the remainder by 360 and subtracting 180 wraps the change into
		// -180..180; for example, a turn from 350 to 10 gives 20. The settled scene spends 180
		// frames, or 3 s, in Settle, so the turn should be -3 times curSpeed.
		Assert.Equal(-3 * c.planetRot.curSpeed, (c.planetRot.transform.localEulerAngles.y - turn + 540) % 360 - 180, 0);

		Op("Desk");
		Assert.Contains("OS <- LandFinish", os.ToString());
		Near(new Vector3(-110, 0, 0), c.transform.position);
		Near(new Vector3(0, 90, 0), c.transform.eulerAngles);
		Assert.Equal(1, c.planet.sharedMaterial.GetFloat("_landt"));
		Assert.False(c.planet.enabled);
		Assert.True(Land(0).enabled);
		Assert.Equal(1, c.transform.GetChild(0).localScale.x);
		Assert.False(c.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().enabled);

		Op("Lock");
		Near(new Vector3(7, 0, 0), c.transform.eulerAngles);
		Op("AOD");
		Assert.Contains("OS <- AODFinish_1170", os.ToString());
		Near(new Vector3(0, 0, -400), c.transform.position);
		Assert.True(c.planet.enabled);
		Assert.False(Land(0).enabled);
		Assert.Equal(0, c.planet.sharedMaterial.GetFloat("_landt"));
	}

	[Fact]
	public void DeskShowsTheCoverWhileTheLandscapeGrows()
	{
		c.Message("Desk");
		Renderer cover = c.transform.GetChild(0).GetChild(0).GetComponent<Renderer>();
		float most = 0;
		// 300 frames cover 5 s. While the cover shows, the landscape must be partway grown, with a
		// scale strictly between 0.01 and 0.99.
		for (int i = 0; i < 300; i++)
		{
			Host.Frame(1 / 60f);
			most = Mathf.Max(most, cover.sharedMaterial.GetColor("_Color").a);
			if (cover.enabled)
				Assert.InRange(c.transform.GetChild(0).localScale.x, 0.01f, 0.99f);
		}
		Assert.Equal(1, most, 1);
		Assert.False(cover.enabled);
	}

	[Fact]
	public void AODPlacementMovesThePlanet()
	{
		Op("BindClass_Wallpaper");
		Op("Lock");
		Op("AOD_0");
		Assert.Contains("OS <- AODFinish_765", os.ToString());
		Assert.Equal(80, c.focus.position.y, 0);
		// Radius 0.5 times the sphere's scale of 100 gives 50, so moving the planet keeps the
		// landing point on its surface.
		Assert.Equal(50, (c.landsPoint[c.tgtLandsPoint].position - c.focus.position).magnitude, 1);
		Op("Lock");
		Op("AOD_2");
		Assert.Contains("OS <- AODFinish_1576", os.ToString());
		Assert.Equal(-80, c.focus.position.y, 0);

		Op("AODOffset_0_500");
		Assert.Equal(500, PlanetRow(), 0);
		// Two steps and a single frame are expected to put the planet at a fifth of the screen
		// height: 2340 / 5 = 468.
		c.AODStep();
		c.AODStep();
		Host.Frame(1 / 60f);
		Assert.Equal(2340 / 5, PlanetRow(), 0);
		c.RandomAODPos();
		Host.Frame(1 / 60f);
		// Integer bounds of 780 and 1560, which is the middle third of the screen.
		Assert.InRange(PlanetRow(), 2340 / 3, 2340 * 2 / 3);
	}

	[Fact]
	public void ForcedSwitchesJumpAndFadeTheLightIn()
	{
		Op("BindClass_Wallpaper");
		c.Message("ForceLock");
		// A forced switch is expected to reach rt 1 at once, with no frames run.
		Assert.Equal(1, c.rt);
		Assert.Equal(0, c.transform.position.x, 1);
		Assert.Equal(-250, c.transform.position.z, 1);
		Near(new Vector3(7, 0, 0), c.transform.eulerAngles);
		Host.Frame(1 / 60f);
		// One frame after the jump, the light has only begun to fade toward the Lock intensity of
		// 1.5.
		Assert.InRange(c.sunLight.intensity, 0, 0.8f);
		Scene.Settle(c);
		Assert.Equal(1.5f, c.sunLight.intensity, 3);

		c.Message("ForceAOD_2");
		Assert.Equal(-80, c.focus.position.y, 0);
		Near(new Vector3(0, 0, -400), c.transform.position);
		Scene.Settle(c);
		c.Message("ForceLand");
		Assert.Contains("OS <- LandFinish", os.ToString());
		Near(new Vector3(-110, 0, 0), c.transform.position);
	}

	[Fact]
	public void SunFollowsTheTimeOfDayAndNightMode()
	{
		c.TimeChange(0.25f);
		Scene.Settle(c);
		// A quarter of the sweep from 0 to 360 is 90.
		Assert.Equal(90, c.sun.localEulerAngles.y, 1);
		// Reading material gives the renderer its own copy and points sharedMaterial at it, so
		// this reference sees later writes made through either property.
		Material land = Land(0).material;
		Assert.InRange(land.GetFloat("_dayt"), 0.9f, 1);

		Op("Night");
		Assert.InRange(land.GetFloat("_dayt"), 0, 0.1f);
		Assert.Equal(0.4f, c.sunLight.intensity, 2);
		Op("Day");
		Assert.InRange(land.GetFloat("_dayt"), 0.9f, 1);
		Assert.Equal(1, c.sunLight.intensity, 2);
	}

	[Fact]
	public void LandscapesSwitchAndCrossfade()
	{
		Op("BindClass_Wallpaper");
		Op("Desk");
		c.Message("Land_1");
		Assert.Equal("mars2(Clone)", c.transform.GetChild(0).gameObject.name);
		Assert.True(Land(0).enabled);

		Op("LoadAll");
		Assert.Contains("OS <- LoadAllFinish", os.ToString());
		Assert.Equal(3, c.transform.childCount);
		c.Message("Land_2");
		// 15 frames is a quarter second, which catches the crossfade partway.
		for (int i = 0; i < 15; i++)
			Host.Frame(1 / 60f);
		Assert.InRange(Land(1).material.GetColor("_Hint").r, 0.01f, 0.99f);
		Scene.Settle(c);
		Assert.False(Land(1).enabled);
		Assert.True(Land(2).enabled);
		Assert.Equal(1, Land(2).material.GetColor("_Hint").r);
	}

	[Fact]
	public void DeskOffsetTurnsTheLandscape()
	{
		Op("Desk");
		// A settled Desk is expected to render every second frame at the controller's default
		// rate.
		Assert.Equal(2, OnDemandRendering.renderFrameInterval);
		c.Message("Offset_50");
		Host.Frame(1 / 60f);
		// While the turn is still moving, rendering is expected back at every frame.
		Host.Frame(1 / 60f);
		Assert.Equal(1, OnDemandRendering.renderFrameInterval);
		Scene.Settle(c);
		Assert.Equal(20, c.transform.GetChild(0).localEulerAngles.y, 1);
	}

	[Fact]
	public void ZoomNarrowsAndWidensTheDesk()
	{
		Op("Desk");
		Op("ZoomIn");
		Assert.InRange(c.GetComponent<Camera>().fieldOfView, 50, 51);
		Op("ZoomOut");
		Assert.InRange(c.GetComponent<Camera>().fieldOfView, 59, 60);
	}

	[Fact]
	public void SettingsReachTheEngine()
	{
		Op("Sound_On");
		Assert.False(AudioListener.pause);
		Op("Sound_Off");
		Assert.True(AudioListener.pause);
		Op("Refresh_30");
		Assert.Equal(30, Application.targetFrameRate);
		Op("Speed_2");
		Assert.Equal(2, Time.timeScale);
		Op("ResScale_0.5");
		// A scale of 0.5 halves the 1080 by 2340 set in Build.
		Assert.Equal(540, Screen.width);
		Assert.Equal(1170, Screen.height);
	}

	[Fact]
	public void AnswersGoToTheBoundClass()
	{
		Op("Desk");
		Assert.Equal("", os.ToString());
		Op("BindClass_Wallpaper");
		Op("Lock");
		// Only the message sent after binding prints, so the whole output is that single line.
		Assert.Equal("OS <- InitFinish\n", os.ToString());
	}

	[Fact]
	public void SettledLockAndDeskRenderLess()
	{
		Op("Lock");
		Assert.Equal(2, OnDemandRendering.renderFrameInterval);
		Op("Refresh_120");
		Op("Desk");
		Assert.Equal(4, OnDemandRendering.renderFrameInterval);
		// Sent without settling, so the interval is read while the zoom is still moving.
		c.Message("ZoomIn");
		Assert.Equal(1, OnDemandRendering.renderFrameInterval);
		Op("AOD");
		Assert.Equal(1, OnDemandRendering.renderFrameInterval);
	}

	[Fact]
	public void SwitchAskedDuringDeskWaitsForIt()
	{
		c.Message("Desk");
		for (int i = 0; i < 30; i++)
			Host.Frame(1 / 60f);
		c.Message("AOD");
		// Both requests arrive during the Desk transition; the test expects them to wait until it
		// ends, with Land_1 then taking effect.
		c.Message("Land_1");
		Host.Frame(1 / 60f);
		Assert.Equal(CameraCtrl.ViewState.Land, c.curState);
		Assert.Equal(0, c.tgtLandsPoint);
		// Runs at most 600 frames, or 10 s, until the state leaves Land.
		for (int i = 0; i < 600 && c.curState == CameraCtrl.ViewState.Land; i++)
			Host.Frame(1 / 60f);
		Assert.Equal(CameraCtrl.ViewState.Land, c.preState);
		Assert.Equal(1, c.tgtLandsPoint);
		Scene.Settle(c);
		Near(new Vector3(0, 0, -400), c.transform.position);
	}

	[Fact]
	public void LandscapesLoadAllOrOneAtATime()
	{
		Op("Land_1");
		Assert.Equal(1, c.transform.childCount);
		Assert.Equal("mars2(Clone)", c.transform.GetChild(0).gameObject.name);

		// Build resets the engine, so the first controller gets no more frames.
		// noOnDemandRendering is set before the first frame, so its Start already loads all three
		// landscapes.
		c = Scene.Build();
		c.noOnDemandRendering = true;
		c.TimeChange(0.5f);
		Scene.Settle(c);
		Assert.Equal(3, c.transform.childCount);
		Transform second = c.transform.GetChild(1);
		Op("Desk");
		Op("Land_1");
		// Assert.Same checks that switching to a landscape reuses the loaded child rather than
		// making a new copy.
		Assert.Same(second, c.transform.GetChild(1));
		Assert.True(Land(1).enabled);
		Assert.False(Land(0).enabled);
	}

	[Fact]
	public void HarmlessMistakesChangeNothing()
	{
		string before = Scene.Describe(c);
		c.Message("Foo");
		// Foo is unknown, AOD is already the current state, and a rate of 0 is expected to be
		// refused, so the Describe line must match exactly.
		c.Message("AOD");
		c.Message("Refresh_0");
		Assert.Equal(before, Scene.Describe(c));

		// An offset sent outside Desk is expected to leave the landscape's turn at 0 once Desk is
		// entered.
		c.Message("Offset_50");
		Scene.Settle(c);
		Op("Desk");
		Assert.Equal(0, c.transform.GetChild(0).localEulerAngles.y);

		Op("Lock");
		c.Message("AOD_0");
		Host.Frame(1 / 60f);
		// With no class bound, and the placement and offset sent during the transition, the planet
		// is expected to end at height 0.
		c.Message("AODOffset_0_500");
		Scene.Settle(c);
		Assert.Equal(0, c.focus.position.y, 1);
	}
}
