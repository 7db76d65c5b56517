/*
 * Builds a whole scene in code, runs frames until the controller settles, and prints the
 * controller's and engine's state as one line. Build first resets the engine, so each call
 * replaces the last scene. Build wires a sun under a pivot, a scaled planet with three landing
 * points, three landscape prefabs registered with Resources, and a camera whose CameraCtrl points
 * at all of them. Program and the tests call Build, then Settle, then Describe after each command.
 */
using System.Globalization;
using UnityEngine;

// Unity's part: the scene and prefabs as Unity would load them, built in code (blank art), and the frames.
public static class Scene
{
	public static CameraCtrl Build()
	{
		Host.NewScene();
		Screen.SetResolution(1080, 2340, true);
		Input.acceleration = new Vector3(0, -1, 0); //手机竖握
		// Describe reads _Exposure and _Rotation from this material, and the stub's GetFloat gives
		// 0 for either until something sets it.
		RenderSettings.skybox = new Material("Skybox");

		GameObject sunPos = new GameObject("SunPos");
		GameObject sun = new GameObject("Sun");
		sun.transform.SetParent(sunPos.transform);
		Light light = sun.AddComponent<Light>();

		GameObject planet = new GameObject("Planet");
		GameObject sphere = new GameObject("Sphere");
		sphere.transform.SetParent(planet.transform);
		// The landing points below are children of this sphere, so they take its scale of 100 and
		// turn with it.
		sphere.transform.localScale = new Vector3(100, 100, 100);
		Renderer planetRenderer = sphere.AddComponent<Renderer>();
		planetRenderer.sharedMaterial = new Material("Planet");
		PlanetRot planetRot = sphere.AddComponent<PlanetRot>();

		//三个桌面落点在星球表面（单位球半径0.5，缩放100后为50）不同的纬度和经度上
		Vector2[] latLon = { new Vector2(20, 30), new Vector2(-15, 150), new Vector2(35, 250) };
		Transform[] points = new Transform[latLon.Length];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = new GameObject("LandPoint" + (i + 1)).transform;
			points[i].SetParent(sphere.transform);
			// Worked example for LandPoint1 (lat 20, lon 30): the x turn of -20 lifts (0, 0, 0.5)
			// to (0, 0.171, 0.470), then the y turn of 30 gives (0.235, 0.171, 0.407). Scaled by
			// 100, that lies 50 from the planet's centre. Latitude is negated so that a positive
			// value lands above the equator.
			points[i].localPosition = Quaternion.Euler(new Vector3(-latLon[i].x, latLon[i].y, 0)) * new Vector3(0, 0, 0.5f);

			GameObject land = new GameObject("mars" + (i + 1));
			Renderer landRenderer = land.AddComponent<Renderer>();
			landRenderer.sharedMaterial = new Material("mars" + (i + 1));
			// The prefab's landscape starts hidden, so Describe prints "hidden" until the
			// controller enables the loaded copy.
			landRenderer.enabled = false;
			land.AddComponent<LandscapeRotate>();
			land.AddComponent<AudioSource>();
			land.transform.localPosition = new Vector3(0, -20, 80);
			GameObject cover = new GameObject("Cover");
			cover.transform.SetParent(land.transform);
			cover.AddComponent<Renderer>().sharedMaterial = new Material("Cover" + (i + 1));
			// Add takes the prefab out of the frame loop, so only its copies get Start and Update.
			Resources.Add("Prefab/mars" + (i + 1), land);
		}

		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>().fieldOfView = 60;
		cam.AddComponent<AudioListener>();
		CameraCtrl ctrl = cam.AddComponent<CameraCtrl>();
		ctrl.AOD_prdn = new[] { new CameraCtrl.CameraPosRotDayNight
		{
			posDay = new Vector3(0, 0, -400), rotDay = Vector3.zero,
			sunStart = new Vector3(20, 0, 0), sunEnd = new Vector3(20, 360, 0),
			sunPStart = new Vector3(0, 0, 30), sunPEnd = new Vector3(0, 0, -30),
			intensityStart = 1.2f, intensityEnd = 0.4f
		} };
		ctrl.Lock_prdn = new[] { new CameraCtrl.CameraPosRotDayNight
		{
			posDay = new Vector3(0, 30, -250), rotDay = new Vector3(7, 0, 0),
			sunStart = new Vector3(30, 60, 0), sunEnd = new Vector3(10, 200, 0),
			sunPStart = new Vector3(0, 0, 20), sunPEnd = new Vector3(0, 0, -20),
			intensityStart = 1.5f, intensityEnd = 0.6f
		} };
		ctrl.sun = sun.transform;
		ctrl.sunLight = light;
		ctrl.focus = planet.transform;
		ctrl.planet = planetRenderer;
		ctrl.planetRot = planetRot;
		ctrl.landsPoint = points;
		ctrl.landsName = "mars";
		ctrl.noOnDemandRendering = false;
		return ctrl;
	}

	// frames of 1/60 s until the transition has settled for three seconds, twelve seconds at most
	public static void Settle(CameraCtrl ctrl)
	{
		int settled = 0;
		for (int i = 0; i < 720 && settled < 180; i++)
		{
			Host.Frame(1 / 60f);
			// Any frame with rt below 1 resets the count to zero, so a transition that starts
			// partway restarts the three seconds. A controller that never reaches 1 stops after
			// 720 frames.
			settled = ctrl.rt < 1 ? 0 : settled + 1;
		}
	}

	public static Transform SelectedLand(CameraCtrl ctrl)
	{
		Transform t = ctrl.transform;
		// With one child loaded, that child is used whatever tgtLandsPoint is. With several, the
		// child at index tgtLandsPoint is used; for example, after LoadAll gives three children, a
		// tgtLandsPoint of 2 picks GetChild(2). No children gives null, which Describe prints as
		// hidden.
		return t.childCount == 0 ? null : t.GetChild(t.childCount == 1 ? 0 : ctrl.tgtLandsPoint);
	}

	public static string Describe(CameraCtrl ctrl)
	{
		Transform t = ctrl.transform;
		Material m = ctrl.planet.sharedMaterial;
		Transform land = SelectedLand(ctrl);
		// The invariant culture keeps the text the same on every machine, which matters because a
		// test compares two Describe strings for equality.
		return string.Format(CultureInfo.InvariantCulture,
			"{0} (from {1}) rt {2:F2} | camera {3} angles {4} fov {5:F1} | sun {6} sunPos {7} light {8:F2}"
			+ " | planet at {9} _distt {10:F2} _landt {11:F2} _nightLight {12:F2} | sky _Exposure {13:F2} _Rotation {14:F1}"
			+ " | land {15} of {16} loaded, {17} | timeScale {18} fps {19} screen {20}x{21} pause {22} interval {23}",
			ctrl.curState, ctrl.preState, ctrl.rt, t.position, t.eulerAngles, ctrl.GetComponent<Camera>().fieldOfView,
			ctrl.sun.localEulerAngles, ctrl.sun.parent.localEulerAngles, ctrl.sunLight.intensity,
			ctrl.focus.position, m.GetFloat("_distt"), m.GetFloat("_landt"), m.GetFloat("_nightLight"),
			RenderSettings.skybox.GetFloat("_Exposure"), RenderSettings.skybox.GetFloat("_Rotation"),
			ctrl.tgtLandsPoint, t.childCount, land != null && land.GetComponent<Renderer>().enabled ? "shown" : "hidden",
			Time.timeScale, Application.targetFrameRate, Screen.width, Screen.height, AudioListener.pause,
			UnityEngine.Rendering.OnDemandRendering.renderFrameInterval);
	}
}
