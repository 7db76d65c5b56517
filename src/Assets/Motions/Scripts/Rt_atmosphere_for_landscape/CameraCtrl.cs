/*
 * Drives a Unity camera, a sun and a planet scene through three screen states (AOD, Lock, Land),
 * blending them by one progress value curPer that runs 0 at AOD, 1 at Lock and 2 at Land. String
 * commands arrive through Message, which routes to switchTo, the forced switches, landscape
 * loading, zoom, sound, frame-rate and resolution settings. switchTo records where the blend
 * starts and ends and sets the duration and the landscape zoom and fade thresholds. Update then
 * advances the timer each frame, eases it with spring, and splits curPer into aod2lock and
 * lock2land to place the camera, sun, planet shader values and skybox. Landscape prefabs live as
 * children of this transform; SetLand picks one and UpdateChangeLand cross-fades them, while
 * UpdateRefresh lowers the render rate when nothing moves. Start must run first because it caches
 * cam, sunP and skyBox, which Update uses.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class CameraCtrl : MonoBehaviour
{
	#region variable defines
	#region camera params
	/// <summary>
	/// Assigned in Start; Zoom, the AOD finish message and AODOffsetTo all convert through it.
	/// </summary>
	private Camera cam; //摄像机缓存组件
	/// <summary>
	/// NULL is never a switch target here; switchCache uses it to mean no deferred switch is
	/// waiting.
	/// </summary>
	public enum ViewState //摄像机状态的3个值，AOD闪屏幕，Lock锁屏，Land桌面
	{
		AOD,
		Lock,
		Land,
		NULL
	}

	/// <summary>
	/// AOD_prdn and Lock_prdn entries are read at index camIdx; the Start/End pairs are blended by
	/// a day-phase value in getAODSun and getLockSun, and posDay/rotDay give the camera pose for
	/// that state.
	/// </summary>
	[Serializable]
	public struct CameraPosRotDayNight
	{
		[Tooltip("摄像机位置")]
		public Vector3 posDay;
		[Tooltip("摄像机角度")]
		public Vector3 rotDay;
		[Tooltip("白天的太阳角度")]
		public Vector3 sunStart;
		[Tooltip("夜晚的太阳角度")]
		public Vector3 sunEnd;
		[Tooltip("白天的太阳父节点SunPos角度")]
		public Vector3 sunPStart;
		[Tooltip("夜晚的太阳父节点SunPos角度")]
		public Vector3 sunPEnd;
		[Tooltip("白天的太阳光强度")]
		public float intensityStart;
		[Tooltip("夜晚的太阳光强度")]
		public float intensityEnd;
	}

	/// <summary>
	/// curState is where the running transition goes and preState where it began; switchTo is the
	/// only place that changes either.
	/// </summary>
	[NonSerialized] public ViewState curState;
	[NonSerialized] public ViewState preState;
	protected float curPer; //当前的状态，从0到1的过程中，从AOD逐渐向Lock过渡
	/// <summary>
	/// Captured from curPer when a switch starts, so a switch made mid-transition carries on from
	/// the current blend instead of jumping.
	/// </summary>
	protected float fromPer;
	protected float toPer;
	protected float AODAtom = 1; //大气层效果强度
	[NonSerialized] public float aod2lock; //AOD与锁屏之间的过度百分比
	[NonSerialized] public float lock2land; //锁屏与桌面之间的过度百分比
	/// <summary>
	/// Seconds for the running transition, overwritten by every switch; Update clamps stateTrans to
	/// exactly this value, and switchTo and Update both test equality with it to mean finished.
	/// </summary>
	protected float TransTime = 2; //状态从A到B过程 (3种状态的切换)
	/// <summary>
	/// Despite its comment this holds elapsed scaled seconds, not a fraction; Update divides it by
	/// TransTime to get progress.
	/// </summary>
	protected float stateTrans; //状态从A到B过程的百分比

	[Tooltip("熄屏幕状态时的摄像机和太阳参数")]
	public CameraPosRotDayNight[] AOD_prdn; //熄屏状态时的摄像机参数
	[Tooltip("锁屏幕状态时的摄像机和太阳参数")]
	public CameraPosRotDayNight[] Lock_prdn; //锁屏状态时的摄像机参数

	[Tooltip("星空的最大亮度,这个亮度在锁屏时达到这个最大值，其他状态为0")]
	public float skyBoxExposure = 0.25f; //星空的最大亮度
	[Tooltip("星空在切换锁屏启动时最大旋转速度,这样向普通速度过度时产生一个减速效果")]
	public float maxSkyRotationSpeed = 10; //星空在切换锁屏启动时最大旋转速度
	[Tooltip("星空的旋转速度")]
	public float minSkyRotationSpeed = 3; //星空的旋转速度
	protected float curRotSky; //这是星空当前的旋转角度
	/// <summary>
	/// Set to maxSkyRotationSpeed on a switch, then eased back to minSkyRotationSpeed by Update at
	/// 100 degrees per second per second.
	/// </summary>
	protected float curRotSpeed = 3f; //这是星空当前的速度

	#endregion

	#region planet params
	//这里开始定义星球相关变量
	[Header("Object Relation(Do Not Need Edit)")]
	[Tooltip("当前太阳的位置组件，从太阳Sun拖拽至此，无需编辑")]
	public Transform sun; //这是当前Scene场景中Sun对象的太阳引用
	/// <summary>
	/// Taken from sun.parent in Start and given curPSun every frame.
	/// </summary>
	protected Transform sunP; //这是当前Scene场景中Sun对象上一层父节点，用于当前场景中，左右太阳设定的问题
	[Tooltip("当前太阳的灯光组件，从太阳Sun拖拽至此，无需编辑")]
	public Light sunLight; //这是当前Scene场景中Sun对象的上的灯光组件定义
	[Tooltip("星球的位置组件，从星球拖拽至此，无需编辑")]
	public Transform focus; //这是当前Scene场景中Planet星球的父节点的引用
	[Tooltip("星球的渲染组件，从星球子节点Sphere拖拽至此，无需编辑")]
	public Renderer planet; //这是场景中星球的渲染组件
	[Tooltip("星球的旋转控制器组件，从星球子节点Sphere拖拽至此，无需编辑")]
	public PlanetRot planetRot; //这是场景中星球的控制组件（变换角度，自动旋转，屏幕控制旋转）

	public float planetLandRotHSpeed = 60; //从锁屏到桌面水平转动的速度 度/秒
	public float planetLandRotVSpeed = 15;  //从锁屏到桌面垂直偏移的速度 度/秒
	public float planetLandZoomTime = 0.8f;	//从锁屏到桌面缩放发生的时间线上的时长
	protected float planetLandRotStart; //开始状态的星球角度偏移
	protected float planetLandRotEnd; //结束状态的星球角度偏移
	/// <summary>
	/// Elevation of the chosen landscape point in degrees, used as the z tilt of focus while in
	/// Land.
	/// </summary>
	protected float focusV; //星球垂直方向偏移

	//下面为Tooltip定义星球属性，这些属性用来控制星球的效果
	[Tooltip("星球夜间半球在熄屏下的亮度")]
	public float darkLightAOD = 0.1f;
	[Tooltip("星球夜间半球在锁屏下的亮度")]
	public float darkLightLock = 0.1f;
	[Tooltip("星球夜间半球在桌面下的亮度")]
	public float darkLightLand = 1;
	//下面为保存的星球相关变量
	protected Vector3 focusOrgRot = Vector3.zero;
	protected Vector3 curSun = Vector3.zero;
	protected Vector3 curPSun = Vector3.zero;
	/// <summary>
	/// Smoothed accelerometer offset added to the camera position, scaled by aod2lock.
	/// </summary>
	protected Vector3 curAcce = Vector3.zero;
	//下面这是调试时用，下面的变量控制没加锁时间没切换桌面时候的慢动作调试
	[Header("Test landscape")]
	[Tooltip("启用下面的切换桌面分段慢速播放，用来调试切换桌面时候的3个过程的细节，如果关闭，则这些参数不起作用。")]
	public bool enableTestTime = true;
	[Tooltip("显示第一层覆盖图时的播放速度")]
	public float forceCaverTime = 1;
	[Tooltip("显示第二层覆盖图时的播放速度")]
	public float forceCaver2Time = 1;
	[Tooltip("显示模型时的播放速度")]
	public float forceLandscapeTime = 1;
	#endregion

	#endregion
	/// <summary>
	/// Clock-driven day phase when true; TimeChange and forceDay turn it off, and nothing here
	/// turns it back on.
	/// </summary>
	protected bool autoTime = true;
	/// <summary>
	/// Last switch asked for while a Land transition was still running; Update replays it when that
	/// transition ends, so only the most recent request survives.
	/// </summary>
	protected ViewState switchCache = ViewState.NULL;
	protected int switchAODOffset = 1;
    #region invoke from outside program, include C and Java
    /// <summary>
    /// Pins the day phase to value (0 to 1 of a day) and forces full-rate rendering for the next
    /// 1.5 seconds, which UpdateRefresh counts down.
    /// </summary>
    public void TimeChange(float value)
    {
        timeScale = value;
        autoTime = false;

        OnDemandRendering.renderFrameInterval = 1;
        goSlowTimer = 1.5f;
    }

    /// <summary>
    /// Returns true only when a new transition starts; false when already in sta or when the
    /// request is deferred.
    /// </summary>
    public bool switchTo(ViewState sta, int AODOff = 1)
	{
		if (curState != sta)
		{
			startSwitchTimer = 0;
			aodStopTimer = 0;

			OnDemandRendering.renderFrameInterval = 1;
			goSlowTimer = 1.5f;

			// Any switch into or out of Land must finish first; the request is parked in
			// switchCache and replayed by Update once stateTrans reaches TransTime.
			if ((curState == ViewState.Land || preState == ViewState.Land) && TransTime != stateTrans)
			{
				switchCache = sta;
				switchAODOffset = AODOff;
				return false;
			}

			// realDeltatime feeds the planet spin; clearing it here drops any time that piled up
			// while rendering was paused in AOD.
			if (curState == ViewState.AOD)
			{
				realDeltatime = 0.0f;
			}
				

			preState = curState;
			curState = sta;
			fromPer = curPer;

			if (sta == ViewState.AOD)
			{
				// Tells Update to send the AOD finish message once, when this transition
				// completes.
				changeToLanding = true;
				rotAddSpeed = 0.0f;
				// Extra planet spin that Update fades out over the transition through rotStop;
				// only the Lock to AOD move gets the 100 degrees per second push.
				if (preState == ViewState.Lock)
					rotAddSpeed = 100.0f;
				toPer = 0f;
				// Lock to AOD takes 1.5 s and others 1 s; from Land it is stretched to at least
				// planetLandZoomTime.
				TransTime = preState == ViewState.Lock ? 1.5f : 1f;
				if (preState == ViewState.Land)
				{
					if (TransTime < planetLandZoomTime)
						TransTime = planetLandZoomTime;

					// Thresholds are fractions of the whole transition, with zooming in the last
					// planetLandZoomTime seconds; for TransTime 1 and planetLandZoomTime 0.8,
					// landZoomStart is 0.2, and a fadeStart of 0.5 would give landFadeStart 0.2 +
					// 0.8*0.5/1 = 0.6.
					landZoomStart = 1 - planetLandZoomTime / TransTime;
					landFadeStart = landZoomStart + planetLandZoomTime * landCtrl.fadeStart / TransTime;
					landFadeEnd = landZoomStart + planetLandZoomTime * landCtrl.fadeEnd / TransTime;
				}
				curRotSpeed = maxSkyRotationSpeed;
				// The integer Random.Range excludes 15, so the window starts at 130 or 140 degrees
				// and spans 30; Update boosts spin while the landscape point's bearing lies inside
				// it.
				toAODSaveAreaStart = UnityEngine.Random.Range(13, 15) * 10;
				toAODSaveAreaEnd = toAODSaveAreaStart + 30;
				aodcur = Vector3.zero;

				// AODOff 1 keeps the planet centred (aodtgt equals the zeroed aodcur); 0 targets
				// 80 units up and any other value 80 units down on world y.
				if (AODOff == 1)
				{
					aodtgt = aodcur;
				}
				else
				{
					aodtgt = new Vector3(0, (AODOff == 0 ? 1 : -1) * 80, 0);
				}

			}
			else if (sta == ViewState.Lock)
			{
				rotAddSpeed = 0.0f;
				if (preState == ViewState.AOD)
					rotAddSpeed = 100.0f;
				toPer = 1f;
				// Lock always takes 1.3 s, or planetLandZoomTime if that is longer when coming
				// from Land.
				TransTime = 1.3f;
				if (preState == ViewState.Land)
				{
					TransTime = 1.3f;
					if (TransTime < planetLandZoomTime)
						TransTime = planetLandZoomTime;

					landZoomStart = 1 - planetLandZoomTime / TransTime;
					landFadeStart = landZoomStart + planetLandZoomTime * landCtrl.fadeStart / TransTime;
					landFadeEnd = landZoomStart + planetLandZoomTime * landCtrl.fadeEnd / TransTime;
				}
				curRotSpeed = maxSkyRotationSpeed;
			}
			else if (sta == ViewState.Land)
			{
				changeToLanding = true;
				rotAddSpeed = 0.0f;
				toPer = 2f;
				// Snapshot of the camera pose the Land blend starts from; Update moves from these
				// toward GetLandsPosition and GetLandsRotation.
				startPos = transform.position;
				startRot = transform.rotation;
				// Angles above 180 become negative so the blend toward focusV takes the short way
				// round.
				startFocus = PeriodRotationInv(focus.eulerAngles);

				CameraCtrl.SunSet srcSunsky = getAODSun(getTimeScale());
				CameraCtrl.SunSet srcSunlock = getLockSun(getTimeScale());
				CameraCtrl.SunSet srcSunland = getLandSun(curSun, getTimeScale());
				// The starting sun mixes AOD and Lock by the current aod2lock, so leaving a
				// half-finished AOD/Lock blend does not make the light jump.
				startSun = Vector3.Lerp(srcSunsky.sun, srcSunlock.sun, aod2lock);
				startPSun = Vector3.Lerp(srcSunsky.pSun, srcSunlock.pSun, aod2lock);
				startSunIntensity = Mathf.Lerp(srcSunsky.intensity, srcSunlock.intensity, aod2lock);
				
				planetLandRotStart = planetRot.transform.localEulerAngles.y;
				// Horizontal turn that brings the target landscape point in front of the Land
				// camera; the sky spins against its sign.
				planetLandRotEnd = GetPlanetRotAngleH();
				curRotSpeed = planetLandRotEnd > 0 ? -maxSkyRotationSpeed : maxSkyRotationSpeed;

				focusV = GetPlanetRotAngleV();

				landCtrl.ResetT();

				if (preState == ViewState.Lock)
				{//从锁屏状态切换桌面时候总时长由横向移动速度和纵向移动速度中的最大值决定
					// The first term reduces to 20/planetLandRotHSpeed for any nonzero
					// planetLandRotEnd; with a 30 degree tilt change and planetLandRotVSpeed 15
					// the second term is 2 s, so TransTime is max(0.33, 2) + 0.8 = 2.8 s.
					TransTime = Mathf.Max(Mathf.Abs(planetLandRotEnd / (planetLandRotHSpeed * planetLandRotEnd / 20)),
					Mathf.Abs((focusV - focusOrgRot.z) / (planetLandRotVSpeed))) + planetLandZoomTime;
				}
				else
				{//从AOD状态切换桌面时候，由于不需要旋转星球，全部时间都是放大效果，所以时间缩短
					TransTime = Mathf.Max(Mathf.Abs(planetLandRotEnd / (planetLandRotHSpeed * planetLandRotEnd / 20)),
					Mathf.Abs((focusV - focusOrgRot.z) / (planetLandRotVSpeed))) + planetLandZoomTime;
				}
				// Entering Land before the Lock transition reached 0.9 sets the base of the
				// _distt/_bloomt blend to 1 instead of 0.
				if (preState == ViewState.Lock && rt<0.9f)
				{
					bloomOffset = 1;
				}
				else
				{
					bloomOffset = 0;
				}

				landZoomStart = 1 - planetLandZoomTime / TransTime;
				landFadeStart = landZoomStart + planetLandZoomTime * landCtrl.fadeStart / TransTime;
				landFadeEnd = landZoomStart + planetLandZoomTime * landCtrl.fadeEnd / TransTime;
			}
			
			// Restarts progress; with fromPer saved, curPer moves from its current value toward
			// toPer.
			stateTrans = 0;


			return true;
		}
		return false;
    }
    #endregion

    #region runtime behaviour
    [NonSerialized] public float landZoomStart; //切换桌面状态时候，从第几个百分比开始缩放星球
    [NonSerialized] public float landFadeStart; //切换桌面状态时候，从第几个百分比之前开始出现第一层覆盖图
    [NonSerialized] public float landFadeEnd; //切换桌面状态时候，从第几个百分比之后开始消失第二层覆盖图
	/// <summary>
	/// Set to 500/Time.timeScale by the forced switches for one Update call so the transition
	/// completes at once.
	/// </summary>
	protected float DeltaTimeScale = 1f;  //全局动画速度控制，第一层覆盖图，模型，第二层覆盖图都受这个值影响
	/// <summary>
	/// Set to 1.3 when a deferred switch fires and decays by 1 per second back to 1.
	/// </summary>
	protected float speedUp = 1f;
	private float bloomOffset;
	[Range(0f, 1f)]
	public float AODOffsetStart = 0.5f;
	public float AODSpeedUp = 2f;
	private Vector3 aodtgt = Vector3.zero;
	private Vector3 aodcur = Vector3.zero;
	private float toAODSaveAreaStart;
	private float toAODSaveAreaEnd;
	private float showSwitchTimer;
	private float aodStopTimer;
	private Vector3 startPos = Vector3.zero;
	private Quaternion startRot = Quaternion.identity;
	private Vector3 startFocus = Vector3.zero;
	private Vector3 startSun = Vector3.zero;
	private Vector3 startPSun = Vector3.zero;
	private float startSunIntensity = 1.0f;
	private float rotAddSpeed = 100;
	private float startSwitchTimer = -1;


	private bool changeToLanding;
	/// <summary>
	/// Linear progress 0 to 1 before spring easing; many checks treat rt &gt;= 1 as the transition
	/// being done.
	/// </summary>
	[NonSerialized] public float rt;
	/// <summary>
	/// Grows each Update and is cleared at its end, so it equals one frame's scaled step unless
	/// Update returned early while rendering was paused; then it piles up and the planet spin
	/// catches up on the next full frame.
	/// </summary>
	private float realDeltatime = 0.0f;
	private int count;
	/// <summary>
	/// Fixed day phase used when autoTime is off.
	/// </summary>
	private float timeScale;

	//桌面桌面父节点引用，每增加一个桌面，需要拖拽一次组件
	public Transform[] landsPoint;
	//桌面切换经过特写场景
	private float landChangeTimer = 0;

	//桌面成功调用Java语言反射的类名
	[NonSerialized] public string javaClass;
	public float land2AodPlanrosTime = 0.75f;


	private float curZoom;
	private float tgtZoom;

	/// <summary>
	/// Native screen size captured in Start, the base SetResolution scales from.
	/// </summary>
	private float swidth;
	private float sheight;

	/// <summary>
	/// Frames to keep rendering at full rate after an AOD offset, counted down in UpdateRefresh.
	/// </summary>
	protected int goSlowCount = 0;

	/// <summary>
	/// lockLerp and aodlerp ramp 0 to 1 toward night at 1 per second each time getLockSun or
	/// getAODSun is called.
	/// </summary>
	[NonSerialized] public float lockLerp;
	[NonSerialized] public float aodlerp;
	/// <summary>
	/// After a forced switch counts down from 0.5 or 1 s; sun, skybox and planet are dimmed by (1 -
	/// forceTimer) so they fade back in.
	/// </summary>
	protected float forceTimer = 0.0f;
	private void Update()
    {
		UpdateRefresh();

		// Added before the paused check so time skipped while paused still reaches the planet spin
		// later.
		realDeltatime += Time.deltaTime * DeltaTimeScale * speedUp;

		// A frame interval of 10000 is handled as paused: the scene is not updated at all.
		if (OnDemandRendering.renderFrameInterval == 10000)
		{
			return;
		}

		float realDT = Time.deltaTime * DeltaTimeScale * speedUp;

		// Skipped during the forced Update call, where DeltaTimeScale is large, so the dimming
		// lasts real time afterwards.
		if (DeltaTimeScale == 1 && forceTimer > 0)
		{
			forceTimer -= Time.deltaTime;
			if (forceTimer < 0)
				forceTimer = 0;
		}
	
		// A deferred switch is replayed only after the running one has finished exactly, then runs
		// 30 percent faster at first.
		if (switchCache != ViewState.NULL && TransTime == stateTrans)
		{
			switchTo(switchCache, switchAODOffset);
			switchCache = ViewState.NULL;
			speedUp = 1.3f;
		}


		if (speedUp > 1f)
		{
			speedUp -= Time.deltaTime;
			if (speedUp < 1f)
				speedUp = 1f;
		}
		Zoom();

		UpdateChangeLand();


        #region falloff
		// While a switch is still waiting, the current transition runs four times faster so the
		// wait is short.
		stateTrans += realDT * (switchCache != ViewState.NULL ? 4 : 1);
		float per = 1f;
		if( stateTrans < TransTime )
		{
			per = TransTime > 0 ? stateTrans / TransTime : 0;
		}
		else
		{
			// Clamping to exactly TransTime is what makes the equality tests for finished work.
			stateTrans = TransTime;
			if(curState == ViewState.Land && preState != ViewState.Land 
				&& changeToLanding)
			{
				SendMsgToOS("LandFinish");
				changeToLanding = false;
			}
			if (curState == ViewState.AOD && changeToLanding)
			{
				// Reports the row of the AOD planet target measured down from the screen top.
				Vector3 p = cam.WorldToScreenPoint(aodtgt);
				p.x -= Screen.width / 2;
				int y = Screen.height - (int)p.y;

				SendMsgToOS("AODFinish_" + y);

				changeToLanding = false;
			}
		}
		rt = per;
		// spring starts at 0 and overshoots by about 0.15 percent near 0.97, so curPer can pass
		// toPer briefly before settling.
		per = spring(per, 0.9f, 0.85f);

		curPer = Mathf.Lerp(fromPer, toPer, per);


		//计算AOD和Lock之间的百分比，在真实进度（0~1）小于1的时候，该变量为0~1，否则为1
		aod2lock = Mathf.Min(curPer, 1);
		//计算Lock与桌面之间的百分比，该变量是一个相对值，锁屏状态下，该变量值为0，否则为1
		lock2land = Math.Max(curPer - 1, 0);

		// Leaving Land the offset starts chasing only after AODOffsetStart and speeds up with rt;
		// at rt 0.8 and AODSpeedUp 2 it closes realDT*1.6 of the gap per frame.
		if (preState == ViewState.Land)
		{
			if (rt > AODOffsetStart)
			{
				float aods = realDT * Mathf.Lerp(0, AODSpeedUp, rt);
				if (aods > 1) aods = 1;
				aodcur += (aodtgt - aodcur) * aods;
			}
		}
		else if (preState == ViewState.Lock)
		{
			// Leaving Lock the offset closes 10 times realDT of the gap per frame, capped at the
			// whole gap.
			float aods = realDT * 10;
			if (aods > 1) aods = 1;
			aodcur += (aodtgt - aodcur) * aods;
		}

		// AOD to Land recentres at twice the progress rate, so focus is back at the origin by rt
		// 0.5.
		if(preState == ViewState.AOD && curState == ViewState.Land)
		{
			focus.position = Vector3.Lerp(aodcur, Vector3.zero, sinOut(Mathf.Clamp01(2*rt)));
		}
		else
		{
			focus.position = Vector3.Lerp(aodcur, Vector3.zero, sinOut(aod2lock));
		}


		//如果状态切换类型是桌面特征，则进行第一层和第二次图片透明度的过渡
		if (preState == ViewState.Land || curState == ViewState.Land)
		{
			// Leaving Land runs the thresholds backward, so zoom and fades mirror the way in.
			float rrt = rt;
			if (preState == ViewState.Land)
				rrt = 1 - rt;
			// Scale goes 0 to 1 over the zoom phase; with landZoomStart 0.2, rrt 0.6 gives 0.4/0.8
			// = 0.5.
			landCtrl.UpdateScale(Mathf.Clamp01(rrt - landZoomStart) / (1 - landZoomStart));

			// Alpha rises from landZoomStart to landFadeStart and falls from there to landFadeEnd;
			// with 0.2, 0.6 and 0.8, rrt 0.4 gives 0.5 and rrt 0.7 gives 0.5.
			float a = rrt < landFadeStart ? Mathf.Clamp01(rrt - landZoomStart) / (landFadeStart - landZoomStart) : 1 - Mathf.Clamp01((rrt - landFadeStart) / (landFadeEnd - landFadeStart));

			landscaver2.sharedMaterial.SetColor("_Color", new Color(1, 1, 1, a));
			landscaver2.enabled = a > 0 ? true : false;

			// During a cross-fade between two landscapes UpdateChangeLand controls visibility
			// instead.
			if (preLandscape == landscape)
			{
				landscape.enabled = rrt < landFadeStart ? false : true;
			}

			if (rrt == 1)//时间线尽头时隐藏星球
			{
				planet.enabled = false;
			}
			else
			{
				if (!planet.enabled)
					planet.enabled = true;
			}

			// When both layers are visible the model setting wins because it is applied last.
			if (enableTestTime)
			{
				if (landscaver2.enabled)
				{
					Time.timeScale = forceCaver2Time;
				}
				if (landscape.enabled)
				{
					Time.timeScale = forceLandscapeTime;
				}
			}
		}

		// curLandLerp moves toward 1 by day and 0 by night at rate 2 per second and is capped at
		// 1.
		float landScapePower = landscapeInDay()?1:0;
		curLandLerp += realDT * (landScapePower - curLandLerp)*2;
		if(curLandLerp>1)
			curLandLerp = 1;
		if(landCtrl != null)
			landCtrl.UpdateTexture(curLandLerp);


		//陀螺仪抖动计算
		Vector3 acceM = Input.acceleration;
		// Tilt uses only the screen-plane direction; after normalising, y is doubled and x scaled
		// by -4, smoothed at rate 1 per second and cleared once AOD is reached.
		acceM.z = 0;
		acceM.Normalize();

		acceM.y *= 2;
		acceM.x *= -4;

		curAcce.x += realDT * (acceM.x - curAcce.x);
		curAcce.y += realDT * (acceM.y - curAcce.y);
		if (rt >= 1 && curState == ViewState.AOD)
			curAcce = Vector3.zero;

		if (curState == ViewState.Land)
		{
			// The turn finishes halfway between the zoom and fade thresholds; with 0.2 and 0.6 it
			// is complete at rt 0.4.
			float rrt = Mathf.Clamp01(rt / (0.5f * (landZoomStart + landFadeStart)));
			float rot = planetLandRotStart + planetLandRotEnd * (preState == ViewState.AOD ? spring(rrt, 0.9f, 0.85f) : sinInOut(rrt));
			planetRot.transform.localEulerAngles = new Vector3(0, rot, 0);
			// Stored negated because the non-Land branches write y as -offsetRot, so the next
			// transition starts from this angle.
			offsetRot = -rot;
		}
		else
		{
			if (preState == ViewState.Land)
			{
				// Leaving Land the planet resumes its own spin only once rt passes 1 -
				// landZoomStart.
				if (rt - (1 - landZoomStart) > 0)
				{
					float s = planetRot.curSpeed;
					offsetRot += s * realDT;
					planetRot.transform.localEulerAngles = new Vector3(0, -offsetRot, 0);
				}
			}
			else
			{
				if (preState == ViewState.AOD && curState == ViewState.AOD)
				{
					rotAddSpeed = 0;
				}
				//AOD状态下自动调整
				else if (curState == ViewState.AOD && landCtrl != null)
				{
					// Extra spin ramps 0 to 100 across the random window; with 130 to 160 and a
					// bearing of 145 it is 50.
					if (tgtLandsPoint >= 0 && tgtLandsPoint < landsPoint.Length)
					{
						Vector3 v = landsPoint[tgtLandsPoint].position;
						v.y = 0;
						v.Normalize();
						float a = period(Mathf.Rad2Deg * Mathf.Atan2(v.x, v.z));

						if (a > toAODSaveAreaStart && a < toAODSaveAreaEnd
							&& rt>0.5)
						{
							rotAddSpeed = 100 * (a - toAODSaveAreaStart) / (toAODSaveAreaEnd - toAODSaveAreaStart);
						}
					}
				}

				// rotStop is near 1 when a transition starts and 0 when it ends, so the extra spin
				// fades out.
				float rotStop = Mathf.Clamp01(spring((1 - rt), 0.9f, 0.85f));
				if (rotStop > 0)
					aodStopTimer += realDT;

				offsetRot += (planetRot.curSpeed + rotAddSpeed * rotStop) * realDeltatime;
				planetRot.transform.localEulerAngles = new Vector3(0, -offsetRot, 0);
			}
		}
		// These calls also advance aodlerp and lockLerp, so the night ramp moves only while Update
		// runs.
		var aodtmp = getAODSun(getTimeScale());
		var locktmp = getLockSun(getTimeScale());
		var landtmp = getLandSun(curSun, getTimeScale());


		float curint = 0;
		if (curState != ViewState.Land)
		{
			float rrt = rt;
			if (curState == ViewState.AOD && preState == ViewState.Land)//从桌面切换出来的时候
			{
				// Camera and tilt return from the Land pose only in the final landFadeStart + 0.1
				// of the timeline; with landFadeStart 0.6 that starts at rt 0.3.
				float a0 = cubicInOut(Mathf.Clamp01((rt - (1 - (landFadeStart + 0.1f))) / (landFadeStart + 0.1f)));
				if (a0 > 0)
				{
					focus.eulerAngles = Vector3.Lerp(new Vector3(0, 0, focusV), focusOrgRot, a0);

					transform.position = Vector3.Lerp(GetLandsPosition(), AOD_prdn[camIdx].posDay, a0);
					transform.rotation = Quaternion.Slerp(GetLandsRotation(), Quaternion.Euler(AOD_prdn[camIdx].rotDay), a0);
				}

				float rrtsun = rrt;
				// Takes the short way round; a Land yaw of 10 and an AOD yaw of 350 become 10 and
				// -10, passing through 0 rather than 180.
				if (Mathf.Abs(aodtmp.sun.y - landtmp.sun.y) > 180 && rrtsun < 1 && aodtmp.sun.y > 180)
				{
					aodtmp.sun.y -= 360;
				}
				curSun = Vector3.Lerp(landtmp.sun, aodtmp.sun, rrtsun);
				curPSun = Vector3.Lerp(landtmp.pSun, aodtmp.pSun, rrtsun);

				curint = Mathf.Lerp(landtmp.intensity, aodtmp.intensity, rrtsun);

			}
			else if (curState == ViewState.Lock && preState == ViewState.Land)
			{
				// perin and perout fall from 1 to 0, mirroring the way in: x returns once perin
				// drops below landFadeStart, y and z below landZoomStart.
				float perin = sinIn(1 - rt);
				float perout = quadOut(1 - rt);

				Vector3 pos = GetLandsPosition();
				Vector3 start = Lock_prdn[camIdx].posDay;
				pos.x = Mathf.Lerp(start.x, pos.x, sinIn(Mathf.Clamp01(perin / landFadeStart)));
				pos.y = Mathf.Lerp(start.y, pos.y, quartOut(Mathf.Clamp01(perin / landZoomStart)));
				pos.z = Mathf.Lerp(start.z, pos.z, spring(Mathf.Clamp01(perin / landZoomStart),0.9f,0.85f));

				// Adds an arc that is 0 at both ends and peaks at perout 0.5 with 0.04 times the
				// AOD position.
				float angle = Mathf.Abs(perout - 0.5f) * Mathf.PI;
				pos += AOD_prdn[0].posDay * (Mathf.Cos(angle) * 0.1f) * 0.4f;

				transform.position = pos;
				transform.rotation = Quaternion.Slerp(Quaternion.Euler(Lock_prdn[camIdx].rotDay), GetLandsRotation(), perin);
				planet.sharedMaterial.SetFloat("_distt", Mathf.Clamp01(sinIn(1 - rt)));
				planet.sharedMaterial.SetFloat("_bloomt", Mathf.Clamp01(sinIn(1 - rt)));


				curSun = Vector3.Lerp(landtmp.sun, locktmp.sun, rrt);
				curPSun = Vector3.Lerp(landtmp.pSun, locktmp.pSun, rrt);
				curint = Mathf.Lerp(landtmp.intensity, locktmp.intensity, rrt);


				// Tilt returns during the last landZoomStart of progress, started 0.1 early.
				float tt = sinInOut(Mathf.Clamp01((Mathf.Clamp01(rt + 0.1f) - (1 - landZoomStart)) / (landZoomStart)));
				focus.eulerAngles = Vector3.Lerp(new Vector3(0, 0, focusV), focusOrgRot, tt);
			}
			else
			{
				focus.eulerAngles = Vector3.Lerp(focusOrgRot, new Vector3(0, 0, focusV), quartIn(lock2land));

				// Below aod2lock 1 the pose blends AOD to Lock, after it Lock to Land, so one
				// curPer covers all three states.
				transform.position = aod2lock < 1 ? Vector3.Lerp(AOD_prdn[camIdx].posDay, Lock_prdn[camIdx].posDay, aod2lock) : Vector3.Lerp(Lock_prdn[camIdx].posDay, GetLandsPosition(), lock2land);
				transform.position += aod2lock * curAcce;

				transform.rotation = aod2lock < 1 ? Quaternion.Slerp(Quaternion.Euler(AOD_prdn[camIdx].rotDay), Quaternion.Euler(Lock_prdn[camIdx].rotDay), aod2lock) : Quaternion.Slerp(Quaternion.Euler(Lock_prdn[camIdx].rotDay), GetLandsRotation(), lock2land);


				curSun = aod2lock < 1 ? Vector3.Lerp(aodtmp.sun, locktmp.sun, aod2lock) : Vector3.Lerp(locktmp.sun, landtmp.sun, lock2land);
				curPSun = aod2lock < 1 ? Vector3.Lerp(aodtmp.pSun, locktmp.pSun, aod2lock) : Vector3.Lerp(locktmp.pSun, landtmp.pSun, lock2land);
				curint = aod2lock < 1 ? Mathf.Lerp(aodtmp.intensity, locktmp.intensity, aod2lock) : Mathf.Lerp(locktmp.intensity, landtmp.intensity, lock2land);


				// _distt and _bloomt are 1 at AOD, 0 at Lock and 1 again at Land.
				float dist = aod2lock < 1 ? Mathf.Lerp(1, 0.0f, aod2lock) : Mathf.Lerp(0.0f, 1, lock2land);
				planet.sharedMaterial.SetFloat("_distt", dist);
				planet.sharedMaterial.SetFloat("_bloomt", dist);

			}
		}
		else
		{
			float rrt = rt;
			float rrt2 = rt;

			float rrt3 = quadOut(rt);

			// Reaches 1 at rt 0.833 because of the 1.2 factor.
			float rrt5 = quartOut(Mathf.Clamp01(rrt * 1.2f));

			float rrt6 = spring(Mathf.Clamp01(rt / landZoomStart), 0.9f ,0.85f);


			focus.eulerAngles = Vector3.Lerp(startFocus, new Vector3(0, 0, focusV), rrt6);

			if (preState == ViewState.AOD)
			{
				// startPos is changed every frame, so y and z shrink toward 0 compounding rather
				// than in one linear blend.
				startPos.y = Mathf.Lerp(startPos.y, 0, rrt5);
				startPos.z = Mathf.Lerp(startPos.z, 0, rrt5);

				transform.position = Vector3.Lerp(startPos, GetLandsPosition(), sinOut(Mathf.Clamp01(rt / landFadeStart)));
				planet.sharedMaterial.SetFloat("_distt", 1);
				planet.sharedMaterial.SetFloat("_bloomt", 1);


				var sunp = PeriodRotation(landtmp.sun);
				if (Mathf.Abs(startSun.y - sunp.y) > 180 && rrt5 < 1 && startSun.y > 180)
				{
					startSun.y -= 360;
				}

				curSun = Vector3.Lerp(startSun, sunp, rrt);
				curPSun = Vector3.Lerp(startPSun, landtmp.pSun, rrt);
				curint = Mathf.Lerp(startSunIntensity, landtmp.intensity, rrt);
			}
			else
			{
				Vector3 pos = GetLandsPosition();
				Vector3 start = startPos;

				pos.x = Mathf.Lerp(start.x, pos.x, sinIn(Mathf.Clamp01(rrt2 / landFadeStart)));
				pos.y = Mathf.Lerp(start.y, pos.y, quartOut(Mathf.Clamp01(rt / landZoomStart)));
				pos.z = Mathf.Lerp(start.z, pos.z, spring(Mathf.Clamp01(rt / landZoomStart), 0.9f, 0.85f));

				float angle = Mathf.Abs(rrt3 - 0.5f) * Mathf.PI;
				// Arc height grows with the turn size; a 90 degree turn gives 0.5 + 0.1 = 0.6 of
				// the full bump.
				pos += AOD_prdn[0].posDay * (Mathf.Cos(angle) * 0.4f) * Mathf.Clamp01(Mathf.Abs(planetLandRotEnd) / 180 + 0.1f);

				transform.position = pos;
				planet.sharedMaterial.SetFloat("_distt", aod2lock < 1 ? Mathf.Lerp(1, bloomOffset, aod2lock) : quartIn( Mathf.Lerp(bloomOffset, 1, lock2land)));
				planet.sharedMaterial.SetFloat("_bloomt", aod2lock < 1 ? Mathf.Lerp(1, bloomOffset, aod2lock) : Mathf.Lerp(bloomOffset, 1, lock2land));

				curSun = Vector3.Lerp(startSun, PeriodRotation(landtmp.sun), rrt5);
				curPSun = Vector3.Lerp(startPSun, landtmp.pSun, rrt5);
				curint = Mathf.Lerp(startSunIntensity, landtmp.intensity, rrt5);
			}

			transform.rotation = Quaternion.Slerp(startRot, GetLandsRotation(), rrt5);
		}

		planet.sharedMaterial.SetFloat("_landt", lock2land);

		sun.localEulerAngles = curSun;
		sunP.localEulerAngles = curPSun;
		// Sun parameters are written once here from whichever branch ran above.
		sunLight.intensity = curint * (1 - forceTimer);

		planet.sharedMaterial.SetFloat("_nightLight", aod2lock < 1 ? Mathf.Lerp(darkLightAOD, darkLightLock, aod2lock) : Mathf.Lerp(darkLightLock, darkLightLand, lock2land));
		planet.sharedMaterial.SetFloat("_AtomDistPower", Mathf.Lerp(AODAtom, 0, lock2land));
		planet.sharedMaterial.SetFloat("_timeNow", getTimeScale());

		// Exposure peaks at skyBoxExposure at Lock and is 0 at AOD and Land; it is left unchanged
		// for transitions that do not involve Lock.
		if(curState == ViewState.Lock || preState == ViewState.Lock)
		{
			skyBox.SetFloat("_Exposure", (aod2lock < 1 ? Mathf.Lerp(0, skyBoxExposure, aod2lock) : Mathf.Lerp(0, skyBoxExposure, 1-lock2land))*(1-forceTimer));
		}
		
		planet.sharedMaterial.SetFloat("_forceDark", 1-forceTimer);
        #endregion

		// Eases the sky speed back toward minSkyRotationSpeed from either side at 100 degrees per
		// second per second.
		if (curRotSpeed > minSkyRotationSpeed)
		{
			curRotSpeed -= realDT * 100;
			if (curRotSpeed < minSkyRotationSpeed)
				curRotSpeed = minSkyRotationSpeed;
		}
		else if (curRotSpeed < minSkyRotationSpeed)
		{
			curRotSpeed += realDT * 100;
			if (curRotSpeed > minSkyRotationSpeed)
				curRotSpeed = minSkyRotationSpeed;
		}

		curRotSky += curRotSpeed * realDT;

		skyBox.SetFloat("_Rotation", curRotSky);

        #region falloff END
        realDeltatime = 0.0f;
        // A landscape asked for during a transition is applied once that transition has finished.
        if (cacheLand != -1 && rt >= 1)
        {
            SetLand(cacheLand);
            cacheLand = -1;
        }
        #endregion
    }
	#endregion

	#region AOD time update camera and sun and planet
    /// <summary>
    /// Applied only after AOD has settled: x is ignored and y, a row from the top in unscaled
    /// pixels, is multiplied by resScale and unprojected at the camera's distance from the origin;
    /// otherwise the offset is cleared.
    /// </summary>
    public void AODOffsetTo(int x, int y)
    {
		if (curState == ViewState.AOD && rt >= 1)
		{
			Console.consoleStr = "接收到的位置" + x + "(忽略)" + " " + y + "\r\n";
			OnDemandRendering.renderFrameInterval = 1;
			goSlowCount = 2;
			aodtgt = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height - y * resScale, transform.position.magnitude));

			aodcur = aodtgt;

			if (landCtrl != null)
			{
				if (tgtLandsPoint >= 0 && tgtLandsPoint < landsPoint.Length)
				{
					Vector3 v = landsPoint[tgtLandsPoint].localPosition;
					// Turns the planet 180 to 300 degrees past the landscape point's bearing.
					float a = Mathf.Rad2Deg * Mathf.Atan2(v.x, v.z) + UnityEngine.Random.Range(180f, 180f + 120f);

					offsetRot = a;
					planetRot.transform.localEulerAngles = new Vector3(0, -offsetRot, 0);
				}
			}

			CameraCtrl.SunSet suntmp = getAODSun(getTimeScale());
			sun.localEulerAngles = suntmp.sun;
			sunP.localEulerAngles = suntmp.pSun;
			sunLight.intensity = suntmp.intensity;


		}
		else
        {
			aodcur = aodtgt = Vector3.zero;
        }
    }
	/// <summary>
	/// Picks a row within a sixth of the screen height of the middle and routes it through Message
	/// as AODOffset_0_row.
	/// </summary>
	public void RandomAODPos()
	{
		int offx = 0;
		int offy = Screen.height / 2 + UnityEngine.Random.Range(-Screen.height / 6, Screen.height / 6);//左右上下之间的偏移量
		string s = "AODOffset_" + offx + "_" + offy;
		Message(s);
	}

	public void AODStep()
    {
		int width = 0;
		// Cycles the row through 0, 0.2, 0.4, 0.6 and 0.8 of the screen height on successive
		// calls.
		float ph = (count % 5 / (float)5);
		float height = Screen.height * ph;
		count++;
		int offy = (int)(height);
		string s = "AODOffset_" + width + "_" + offy;
		Message(s);
	}

	/// <summary>
	/// 把超越360组其余区间的角度缩至0~360
	/// </summary>
	/// <param name="t"></param>
	/// <returns></returns>
	public float period(float t)
    {
		// Strips whole turns then lifts negatives: -370 gives -10 then 350, and 725 gives 5.
		int e = (int)(t / 360);
		t -= 360 * e;
		if (t < 0) t += 360;
		return t;
    }

	/// <summary>
	/// Returns the fraction of the day from 0 to 1; 18:00 gives 64800/86400 = 0.75, and forceDay
	/// pins 0.5 and switches autoTime off for good.
	/// </summary>
	public float getTimeScale()
	{
		if (forceDay)
		{
			autoTime = false;
			timeScale = 0.5f;
			return timeScale;
		}
		if (autoTime)
		{
			DateTime t = DateTime.Now;
			int hh = t.Hour;
			int mm = t.Minute;
			int ss = t.Second;
			return ((hh * 60 * 60 + mm * 60 + ss) % 86400) / (86400.0f);
		}

		return timeScale;
	}

	/// <summary>
	/// 这个方法把角度限制在0~360度这个区间内，用来给三个阶段取得太阳角度转换为0~360，避免插值问题
	/// </summary>
	/// <param name="ea"></param>
	/// <returns></returns>
	private Vector3 PeriodRotation(Vector3 ea)
	{
		// Adds 360 once to a negative x or y, so -90 becomes 270; z is left as is.
		if (ea.x < 0) ea.x = 360 + ea.x;
		if (ea.y < 0) ea.y = 360 + ea.y;
		if (ea.y < 0) ea.y = 360 + ea.y;
		return ea;
	}
	/// <summary>
	/// 反算太阳角度到正负180度区间（如果大于180，则减去360）
	/// </summary>
	/// <param name="ea"></param>
	/// <returns></returns>
	private Vector3 PeriodRotationInv(Vector3 ea)
	{
		// Maps x or y above 180 into the negative range, so 270 becomes -90.
		if (ea.x > 180) ea.x = ea.x - 360;
		if (ea.y > 180) ea.y = ea.y - 360;
		if (ea.y > 180) ea.y = ea.y - 360;
		return ea;
	}

	#endregion

	#region move functions
	/// <summary>
	/// The easing helpers map 0 to 0 and 1 to 1; the sin variants follow quarter or half a cosine
	/// wave.
	/// </summary>
	private float sinOut(float per)
	{
		float pi = Mathf.PI * 0.5f;
		return Mathf.Sin(per * pi);
	}

	private float sinIn(float per)
	{
		float pi = Mathf.PI * 0.5f;
		return -(Mathf.Cos((per) * pi)) + 1;
	}

	private float sinInOut(float per)
	{
		return -0.5f * (Mathf.Cos(Mathf.PI * per) - 1);
	}

	private float cubicOut(float per)
	{
		return getEaseRatio(per, 1, 2);
	}

	private float cubicIn(float per)
	{
		return getEaseRatio(per, 2, 2);
	}

	private float cubicInOut(float per)
	{
		return getEaseRatio(per, 3, 2);
	}

	private float quartOut(float per)
	{
		return getEaseRatio(per, 1, 3);
	}

	private float quartIn(float per)
	{
		return getEaseRatio(per, 2, 3);
	}

	private float quartInOut(float per)
	{
		return getEaseRatio(per, 3, 3);
	}

	private float quintOut(float per)
	{
		return getEaseRatio(per, 1, 4);
	}

	private float quintIn(float per)
	{
		return getEaseRatio(per, 2, 4);
	}

	private float quintInOut(float per)
	{
		return getEaseRatio(per, 3, 4);
	}

	private float quadOut(float per)
	{
		return getEaseRatio(per, 1, 1);
	}

	private float quadIn(float per)
	{
		return getEaseRatio(per, 2, 1);
	}

	private float quadInOut(float per)
	{
		return getEaseRatio(per, 3, 1);
	}

	/// <summary>
	/// _type 1 eases out, 2 eases in and 3 in and out; _power n raises to n+1, so quartOut(0.5)
	/// gives 1 - 0.5^4 = 0.9375, and other powers leave the curve linear.
	/// </summary>
	private float getEaseRatio(float p, float _type, float _power)
	{

		// For in and out, p is folded so each half uses the eased-in curve, then halved and
		// mirrored below.
		float ratio = _type == 1 ? 1 - p : _type == 2 ? p : p < 0.5 ? p * 2 : (1 - p) * 2;

		if (_power == 1) ratio *= ratio;
		else if (_power == 2) ratio *= ratio * ratio;
		else if (_power == 3) ratio *= ratio * ratio * ratio;
		else if (_power == 4) ratio *= ratio * ratio * ratio * ratio;

		return _type == 1 ? 1 - ratio : _type == 2 ? ratio : p < 0.5 ? ratio / 2 : 1 - ratio / 2;
	}

	/// <summary>
	/// Underdamped spring step response from 0 toward 1: damping sets the damping ratio and
	/// response the period; at 0.9 and 0.85 it peaks about 0.15 percent above 1 and is not exactly
	/// 1 at x = 1.
	/// </summary>
	private float spring(float x, float damping, float response)
	{
		float X0 = -1;
		float V0 = 1;
		float b = X0;
		float w = Mathf.Pow(2 * Mathf.PI / response, 2) * V0;
		float y = 4 * Mathf.PI * damping * V0 / response;
		float z = Mathf.Sqrt(4 * V0 * w - y * y) / (2 * V0), B = -(y / 2 * V0), C = (0 - B * X0) / z;

		return Mathf.Pow(Mathf.Exp(1), B * x) * (b * Mathf.Cos(z * x) + C * Mathf.Sin(z * x)) + 1;
	}

	#endregion

	#region IO and control
	
	/// <summary>
	/// Order matters: the native size must be read before SetResolution, sunP and cam must exist
	/// before Update, and focusOrgRot is read after SetPos.
	/// </summary>
	private void Start()
	{
		
		SetRefresh(90);

		SoundSet(false);

		swidth = Screen.width;
		sheight = Screen.height;
		SetResolution(resScale);

		sunP = sun.parent;
		curSun = getAODSun(getTimeScale()).sun;

		stateTrans = 0;

		skyBox = RenderSettings.skybox;
		// RenderSettings.skybox is the scene's material, so exposure and rotation changes here
		// affect that material itself.
		skyBox.SetFloat("_Exposure", 0);

		cam = GetComponent<Camera>();

		if (planet != null)
		{
			planet.sharedMaterial.SetFloat("_nightLight", 1);
			planet.sharedMaterial.SetFloat("_distt", 0);

			planet.sharedMaterial.SetFloat("_AtomDistPower", AODAtom);
		}
		
		SetLand(0);
		SetPos(curState);

		
		focusOrgRot = PeriodRotationInv(focus.eulerAngles);

		if (landscaver2 != null)
		{
			landscaver2.enabled = false;
		}

		if (noOnDemandRendering)
		{
			loadAllLand();
		}
	}

	/// <summary>
	/// Places the camera from slot camIdx for AOD or Lock according to curState; Land leaves the
	/// transform as it is.
	/// </summary>
	private void SetPos(ViewState state)
	{
		if (curState == ViewState.AOD)
		{

			Vector3 pos = AOD_prdn[camIdx].posDay;
			Quaternion rot = Quaternion.Euler(AOD_prdn[camIdx].rotDay);

			transform.position = pos;
			transform.rotation = rot;
		}
		else if (curState == ViewState.Lock)
		{
			Vector3 pos = Lock_prdn[camIdx].posDay;
			Quaternion rot = Quaternion.Euler(Lock_prdn[camIdx].rotDay);

			transform.position = pos;
			transform.rotation = rot;
		}
	}

	/// <summary>
	/// The Land camera sits on negative x at 1.1 times the planet's x scale and looks along
	/// positive x.
	/// </summary>
	public Vector3 GetLandsPosition()
	{
		return new Vector3(-planet.transform.localScale.x * 1.1f, 0, 0);
	}
	public Quaternion GetLandsRotation()
	{
		return Quaternion.LookRotation(Vector3.right, Vector3.up);
	}
	/// <summary>
	/// Rotates the landscape point by the planet's current turn and measures how far to turn it in
	/// front of the camera; a point already on negative x gives 0, one on positive x gives 180.
	/// </summary>
	public float GetPlanetRotAngleH()
	{
		if (tgtLandsPoint < landsPoint.Length)
		{
			Vector3 v2 = landsPoint[tgtLandsPoint].localPosition;
			v2.y = 0;
			v2 = Vector3.Normalize(planetRot.transform.localRotation * v2);

			float a = Mathf.Rad2Deg * Mathf.Atan2(v2.z, v2.x) - 180;

			if (a < -180) a += 360;

			return a;
		}
		return 0;
	}

	/// <summary>
	/// Elevation of the landscape point above the planet's equator plane; (1, 1, 0) gives 45
	/// degrees.
	/// </summary>
	public float GetPlanetRotAngleV()
	{
		Vector3 v2 = landsPoint[tgtLandsPoint].localPosition;
		return Mathf.Rad2Deg * Mathf.Atan2(v2.y, Mathf.Sqrt(v2.x * v2.x + v2.z * v2.z));
	}

	public bool landscapeInDay()
	{
		if (forceNight)
		{
			return false;
		}
		float value = getTimeScale();
		// Day runs from 300 to 1260 minutes, that is 05:00 to 21:00.
		return value > 300.0f / 1440 && value < 1260.0f / 1440;
	}

	#region landscape loader
	/// <summary>
	/// -1 means no landscape yet; it indexes both landsPoint and this transform's children.
	/// </summary>
	[NonSerialized] public int tgtLandsPoint = -1;

	public string landsName = "mars";
	protected int cacheLand = -1;

	/// <summary>
	/// With at most one child the old one is destroyed and Prefab/{landsName}{idx+1} loaded (idx 0
	/// of mars gives Prefab/mars1); with more children, as after loadAllLand, child idx is used.
	/// </summary>
	public void SetLand(int idx)
	{
		if (idx != tgtLandsPoint)
		{
			Transform inst = null;

			tgtLandsPoint = idx;

			if (transform.childCount <= 1)
			{
				if (transform.childCount == 1)
				{
					Transform obj = transform.GetChild(0);
					obj.SetParent(null);
					DestroyImmediate(obj.gameObject);
					Resources.UnloadUnusedAssets();
				}
				if (landsName != "")
				{
					inst = Instantiate((GameObject)Resources.Load(string.Format("Prefab/{0}{1}", landsName, idx+1)), transform).transform;
				}

				preLandscape = null;
				landscape = null;
				landscaver2 = null;
				landCtrl = null;
				landChangeTimer = 1;
			}
			else
			{
				inst = transform.GetChild(tgtLandsPoint);
			}

			if (inst != null)
			{
				AudioSource aud = inst.GetComponent<AudioSource>();
				if (aud != null)
				{
					aud.Play();
				}
			}
			// A second change within the first half of a cross-fade only swaps the incoming
			// landscape.
			if (landChangeTimer < 0.5f && curState == ViewState.Land)
			{
				landscape = inst.GetComponent<Renderer>();
			}
			else
			{
				// Mirroring 0.5 to 1 into 0 to 0.5 keeps brightness: at 0.7 the incoming one is at
				// 0.4, and after 0.3 the new outgoing one is also at 0.4.
				if (landChangeTimer >= 0.5f && landChangeTimer < 1 && curState == ViewState.Land)
				{
					landChangeTimer = 1 - landChangeTimer;
				}
				else
				{
					landChangeTimer = 0;
				}

				if (preLandscape != null && preLandscape != landscape && preLandscape.enabled == true)
				{
					preLandscape.enabled = false;
				}

				preLandscape = landscape;
				landscape = inst != null ? inst.GetComponent<Renderer>() : null;

				// Outside Land, or with nothing before, both point at the new landscape so no
				// cross-fade runs.
				if (preLandscape == null ||
					curState != ViewState.Land)
					preLandscape = landscape;

				if (preLandscape != null && !preLandscape.enabled && curState == ViewState.Land)
				{
					landscape.enabled = true;
				}
				if (landscape != null)
				{
					// In AOD or Lock the landscape is set fully bright and the timer ended, so no
					// fade shows on the next Land entry.
					if (curState == ViewState.AOD || curState == ViewState.Lock)
					{
						landscape.material.SetColor("_Hint", new Color(1, 1, 1, 1));
						landChangeTimer = 1;
					}
				}
			}
		
			if (inst != null)
			{
				// The cover layer is the first child's renderer and the controller sits on the
				// instance root.
				landscaver2 = inst.GetChild(0).GetComponent<Renderer>();

				landCtrl = inst.GetComponent<LandscapeRotate>();
			}


			if(landCtrl!=null)
			{
				if( curState == ViewState.Land)
				{
					landCtrl.ResetT();
					
				}
			}

			// While in Land the planet and tilt jump straight to face the new landscape, with no
			// blend.
			if (curState == ViewState.Land)
			{
				planetLandRotStart = planetRot.transform.localEulerAngles.y;
				planetLandRotEnd = GetPlanetRotAngleH();
				planetRot.transform.localEulerAngles = new Vector3(0, planetLandRotStart + planetLandRotEnd, 0);

				focusV = GetPlanetRotAngleV();
				focus.eulerAngles = new Vector3(0, 0, focusV);
			}
		}
	}

	/// <summary>
	/// Reloads all prefabs only when the child count differs from landsPoint; prefabs that fail to
	/// load are skipped, the current index is reapplied by clearing tgtLandsPoint so SetLand does
	/// not ignore it, and LoadAllFinish is sent.
	/// </summary>
	private void loadAllLand()
	{
		noOnDemandRendering = true;
		if (transform.childCount != landsPoint.Length)
		{
			while (transform.childCount > 0)
			{
				Transform child = transform.GetChild(0);
				child.SetParent(null);
				DestroyImmediate(child.gameObject);
				Resources.UnloadUnusedAssets();
			}
			for (int i = 0; i < landsPoint.Length; i++)
			{
				GameObject obj = (GameObject)Resources.Load(string.Format("Prefab/{0}{1}", landsName, i + 1));
				if (obj != null)
				{
					Instantiate((GameObject)Resources.Load(string.Format("Prefab/{0}{1}", landsName, i + 1)), transform);
				}
			}

			preLandscape = null;
			landscape = null;
			landscaver2 = null;
			landCtrl = null;
			landChangeTimer = 1;

			int idx = tgtLandsPoint;
			tgtLandsPoint = -1;
			SetLand(idx);

			SendMsgToOS("LoadAllFinish");
		}
	}

	#endregion

	#region landscape fader
	protected Renderer preLandscape;
	protected Renderer landscape;
	protected Renderer landscaver2;
	protected LandscapeRotate landCtrl;
	protected float offsetRot = 0;

	/// <summary>
	/// True while two different landscapes are cross-fading and the timer has not reached 1.
	/// </summary>
	public bool landChanging()
	{
		if (preLandscape != landscape && landChangeTimer < 1)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// The fade takes one scaled second: the old landscape darkens over the first half (0.5 at 0.25
	/// s) and is swapped out at 0, the new one brightens over the second and becomes preLandscape
	/// at full brightness.
	/// </summary>
	public void UpdateChangeLand()
	{
		if (landChanging())
		{
			landChangeTimer += Time.deltaTime;
			if (landChangeTimer > 1)
				landChangeTimer = 1;

			if (preLandscape != null && preLandscape.enabled)
			{
				float c = 1 - Mathf.Clamp01(landChangeTimer * 2);
				preLandscape.material.SetColor("_Hint", new Color(c, c, c, 1));
				if (c == 0)
				{
					preLandscape.enabled = false;
					landscape.enabled = true;
				}
			}
			if (landscape != null && landscape.enabled)
			{
				float c = Mathf.Clamp01(landChangeTimer * 2 - 1);
				landscape.material.SetColor("_Hint", new Color(c, c, c, 1));
				if (c == 1)
				{
					preLandscape = landscape;
				}
			}
		}
	}

	#endregion

	#region C# unity message
	protected Material skyBox;
	protected float curLandLerp;

	protected int camIdx=0;

	[Header("Editor location and rotation")]
	[Tooltip("编辑器下禁用鼠标模拟陀螺仪")]
	public bool disableOffset;
	[Tooltip("拷贝机位信息到AOD_prdn或者Lock_prdn时候的索引值，当前因为都只有一个机位，所以全是0")]
	public int copyToIdx;
	[Tooltip("夜间模式开关，开启夜间模式之后，锁屏会改变灯光角度，桌面会变暗")]
	public bool forceNight;
	[Tooltip("强制使用中午12点进行调试，这可以避免默认的自动真实时间时，调试落地点无法确定白天黑夜的问题。")]
	public bool forceDay;
	public float returnSpeedNum;
	public bool playToyEnable;
	[NonSerialized] public bool playToy;

    /// <summary>
    /// Exact commands are checked first, then substrings in this order; AODOffset must precede
    /// Offset because it contains it, and a malformed number makes Parse throw.
    /// </summary>
    public void Message(string op)
    {
		if (op == "Night")
		{
			forceNight = true;
			return;
		}
		if (op == "Day")
		{
			forceNight = false;
			return;
		}
		if (op == "Lock")
		{
			switchTo(ViewState.Lock,1);
			return;
		}
		if (op == "Desk")
		{
			switchTo(ViewState.Land,1);
			return;
		}
		if (op == "AOD")
		{
			if (curState != ViewState.AOD)
				switchTo(ViewState.AOD,1);
			return;
		}
		if (op == "AOD_0")
		{
			if (curState != ViewState.AOD)
				switchTo(ViewState.AOD, 0);
			return;
		}
		if (op == "AOD_1")
		{
			if (curState != ViewState.AOD)
				switchTo(ViewState.AOD, 1);
			return;
		}
		if (op == "AOD_2")
		{
			if (curState != ViewState.AOD)
				switchTo(ViewState.AOD, 2);
			return;
		}
		if (op == "MsgIn")
		{
			switchTo(ViewState.Lock, 1);
			return;
		}
		if (op == "MsgOut")
		{
			switchTo(ViewState.Lock, 1);
			return;
		}
		if (op == "ForceAOD")
		{
			forceAOD(1);
			return;
		}
		if (op == "ForceAOD_0")
		{
			forceAOD(0);
			return;
		}
		if (op == "ForceAOD_1")
		{
			forceAOD(1);
			return;
		}
		if (op == "ForceAOD_2")
		{
			forceAOD(2);
			return;
		}
		if (op == "ForceLock")
		{
			forceLock();
			return;
		}
		if (op == "ForceLand")
		{
			forceLand();
			return;
		}
		if (op == "ZoomIn")
		{
			tgtZoom = 1;
			OnDemandRendering.renderFrameInterval = 1;
			goSlowTimer = 1.5f;
			return;
		}
		if (op == "ZoomOut")
		{
			tgtZoom = 0;
			OnDemandRendering.renderFrameInterval = 1;
			goSlowTimer = 1.5f;
			return;
		}
		if (op == "LoadAll")
		{
			loadAllLand();
			return;
		}
		// Land_2 stores 2 and applies it now only when Land has settled, otherwise Update applies
		// it later.
		if (op.IndexOf("Land") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			cacheLand = int.Parse(lsnd);
			if (curState == ViewState.Land && rt>=1)
			{
				SetLand(cacheLand);
				cacheLand = -1;
			}
			return;
		}
		if(op.IndexOf("BindClass") >= 0)
        {
			int idx = op.IndexOf("_") + 1;
			javaClass = op.Substring(idx);
			SendMsgToOS("InitFinish");
			return;
        }
		// AODOffset_0_540 splits into x 0 and y 540.
		if(op.IndexOf("AODOffset") >= 0)
        {
			int idx = op.IndexOf("_") + 1;
			string p = op.Substring(idx);
			int idy = p.IndexOf("_") + 1;
			string spy = p.Substring(idy);
			idx = int.Parse(p.Substring(0, idy - 1));
			idy = int.Parse(spy);
			AODOffsetTo(idx, idy);
			return;
        }
		if( op.IndexOf("Offset") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			// Offset_50 passes 0.5.
			DeskChange(float.Parse(lsnd) / 100);
			return;
		}
		if(op.IndexOf("Sound") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			SoundSet(lsnd == "On" ? true : false);
			return;
		}
		if(op.IndexOf("Refresh") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			SetRefresh(int.Parse(lsnd));
			return;
		}
		if(op.IndexOf("Speed") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			// Only integer speeds parse, for example Speed_2 sets Time.timeScale to 2.
			SpeedChange(int.Parse(lsnd));
			return;
		}
		if (op.IndexOf("ResScale") >= 0)
		{
			int idx = op.IndexOf("_") + 1;
			string lsnd = op.Substring(idx);
			SetResolution(float.Parse(lsnd));
			return;
		}
	}

	/// <summary>
	/// Pauses the global listener only when this object carries an AudioListener.
	/// </summary>
	public void SoundSet(bool set)
	{
		if (GetComponent<AudioListener>() != null)
			AudioListener.pause = set ? false : true;
	}

	public void SpeedChange(float s)
	{
		Time.timeScale = s;
	}

	public void DeskChange(float value)
	{
		if (curState == ViewState.Land && landCtrl != null)
			landCtrl.DeskChange(value);
	}

	private void Zoom()
	{
		// Closes 1/50 of the gap each frame, so the zoom rate depends on frame rate.
		curZoom += (tgtZoom - curZoom) / 50;

		// Field of view stays 60 until Land, then narrows toward 50 by lock2land times curZoom.
		float fov = aod2lock < 1 ? Mathf.Lerp(60, 60, aod2lock) : Mathf.Lerp(60, 50, lock2land * curZoom);

		cam.fieldOfView = fov;
	}

	public void ChangeLock()
	{
		if (curState == ViewState.Lock)
		{
			forceAcce = UnityEngine.Random.insideUnitCircle * forceAccePower;
		}
	}
	/// <summary>
	/// Nothing is sent until BindClass sets javaClass; messages go to the static mCurrentWallpaper
	/// object's OnUnityMessage.
	/// </summary>
	public void SendMsgToOS(string msg)
	{
		if (javaClass != null)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass(javaClass))
			{
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("mCurrentWallpaper"))
				{
					jo.Call("OnUnityMessage", msg);
				}
			}
		}
	}

	private Vector3 forceAcce = Vector3.zero;
	public float forceAccePower = 10;

	/// <summary>
	/// Scales from the native size taken in Start; 1080 by 2400 at 0.5 gives 540 by 1200, full
	/// screen.
	/// </summary>
	public void SetResolution(float v)
	{
		resScale = v;
		Screen.SetResolution((int)(swidth*resScale), (int)(sheight*resScale), true);
	}
	public float resScale = 1;
	protected float goSlowTimer = 1.5f;
	/// <summary>
	/// Rates of 0 or less are ignored.
	/// </summary>
	public void SetRefresh(int rate)
	{
		if (rate > 0)
		{
			Application.targetFrameRate = rate;
		}
	}
	/// <summary>
	/// Transitions, landscape shifts and cross-fades force full rate; once idle, 1.5 s and
	/// goSlowCount frames pass before Lock or Land drop to every 2nd frame, or every 4th at targets
	/// of 120 and above.
	/// </summary>
	public void UpdateRefresh()
	{
		bool zoomingZone = rt < 1 || (landCtrl && landCtrl.isShift()) || landChanging();//rt<1不能满足延时拖尾，landctrl保证拖尾，
		//landChanging表示正在从一个桌面改变到另一个桌面的过程中，用来控制过度拖尾，避免快速滑动时候的错误现象
		if (OnDemandRendering.renderFrameInterval>1 &&
			zoomingZone)
		{
			OnDemandRendering.renderFrameInterval = 1;
			goSlowTimer = 1.5f;
		}
		else if (OnDemandRendering.renderFrameInterval == 1 && 
			!(zoomingZone))
		{
			if (goSlowTimer> 0 || goSlowCount>0 )
			{
				goSlowCount--;
				goSlowTimer -= Time.deltaTime;
				return;
			}

			if (!noOnDemandRendering)
			{
				if (!playToy)
				{
					if (curState == ViewState.Lock || curState == ViewState.Land)
						OnDemandRendering.renderFrameInterval = Application.targetFrameRate>=120 ? 4 : 2;
				}
			}
		}
	}

	public struct SunSet
	{
		public Vector3 sun;
		public Vector3 pSun;
		public float intensity;
	}

	public SunSet getLockSun(float value)
	{
		// preValue is 0 at noon and 1 at midnight; at 0.75 it is 0.5, giving 0.25 on the day curve
		// and 0.5 on the night curve, blended by lockLerp.
		float preValue = Mathf.Abs(value * 2 - 1);
		float newTimeScape = preValue;

		if (forceNight)
		{
			lockLerp += Time.deltaTime;
			if (lockLerp > 1)
				lockLerp = 1;
		}
		else
		{
			lockLerp -= Time.deltaTime;
			if (lockLerp < 0)
				lockLerp = 0;
		}
		newTimeScape = Mathf.Lerp(Mathf.Clamp01(preValue * 1.5f - 0.5f),
			Mathf.Clamp01(preValue - 0.5f) + 0.5f,
			lockLerp);

		float lit = Mathf.Lerp(Lock_prdn[camIdx].intensityStart, Lock_prdn[camIdx].intensityEnd, newTimeScape);

		Vector3 nsunp = Vector3.Lerp(Lock_prdn[camIdx].sunPStart, Lock_prdn[camIdx].sunPEnd, newTimeScape);
		Vector3 sunrot = PeriodRotation(Vector3.Lerp(Lock_prdn[camIdx].sunStart, Lock_prdn[camIdx].sunEnd, newTimeScape));

		SunSet set = new SunSet();
		set.sun = sunrot;
		set.pSun = nsunp;
		set.intensity = lit;

		return set;
	}
	//得到AOD下的太阳参数值，该参数值使用forceNight这个变量表示白天还是夜晚
	public SunSet getAODSun(float value)
	{
		// Unlike Lock, the sun angle follows the raw day phase, so the AOD sun sweeps the whole
		// day while light and parent tilt follow the eased value.
		float preValue = Mathf.Abs(value * 2 - 1);
	
		if (forceNight)
		{
			aodlerp += Time.deltaTime;
			if (aodlerp > 1)
				aodlerp = 1;
		}
		else
		{
			aodlerp -= Time.deltaTime;
			if (aodlerp < 0)
				aodlerp = 0;
		}
		float newTimeScape = Mathf.Lerp(Mathf.Clamp01(preValue * 1.5f - 0.5f),
			Mathf.Clamp01(preValue + 0.5f),
			quartOut(aodlerp));

		float lit = Mathf.Lerp(AOD_prdn[camIdx].intensityStart, AOD_prdn[camIdx].intensityEnd, newTimeScape);


		Vector3 nsunp = Vector3.Lerp(AOD_prdn[camIdx].sunPStart, AOD_prdn[camIdx].sunPEnd, newTimeScape);
		Vector3 sunrot = PeriodRotation(Vector3.Lerp(AOD_prdn[camIdx].sunStart, AOD_prdn[camIdx].sunEnd, value));

		CameraCtrl.SunSet set = new CameraCtrl.SunSet();
		set.sun = sunrot;
		set.pSun = nsunp;
		set.intensity = lit;

		return set;
	}

	/// <summary>
	/// By day (0.2 to 21:00) and not forced night, the sun faces along positive x for a positive
	/// planet scale, giving yaw 90, parent tilt (0, 0, -60) and intensity 1; otherwise it reuses
	/// the AOD or Lock sun by preState.
	/// </summary>
	public SunSet getLandSun(Vector3 start,float value)
	{
		Vector3 p2 = GetLandsPosition();

		bool noDarklight = true;
		if (value >= 0.2f && value <= 1260.0f / 1440 && !forceNight)
		{
			p2 = -p2;
			noDarklight = false;
		}
		else
		{
			if (preState == ViewState.AOD)
				return getAODSun(value);
			else
				return getLockSun(value);
		}
		p2.y = 0;
		p2.Normalize();

		Quaternion qt = Quaternion.LookRotation(p2);

		float v = Mathf.Abs(value * 2 - 1);

		float lit = 1;

		Vector3 sunrot = qt.eulerAngles;
		Vector3 sunp = new Vector3(0, 0, noDarklight ? 60 : -60);

		start -= sunrot;
		CameraCtrl.SunSet set = new CameraCtrl.SunSet();
		set.sun = sunrot;
		set.pSun = sunp;
		set.intensity = lit;

		return set;
	}

	/// <summary>
	/// One Update at 500/timeScale speed runs the transition to its end at once, then restores the
	/// time scale and fades the lights in over 0.5 s; a deferred switch is not forced.
	/// </summary>
	protected void forceAOD(int AODOffset = 1)
	{
		OnDemandRendering.renderFrameInterval = 1;
		if (switchTo(ViewState.AOD, AODOffset))
		{
			float f = Time.timeScale;
			Time.timeScale = 1;
			DeltaTimeScale = 500.0f / f;
			Update();
			DeltaTimeScale = 1;
			forceTimer = 0.5f;
			Time.timeScale = f;
		}
	}

	/// <summary>
	/// Same single-step completion as forceAOD, into Lock.
	/// </summary>
	protected void forceLock()
	{
		OnDemandRendering.renderFrameInterval = 1;
		if (switchTo(ViewState.Lock, 1))
		{
			float f = Time.timeScale;
			Time.timeScale = 1;
			DeltaTimeScale = 500.0f / f;
			Update();
			DeltaTimeScale = 1;
			forceTimer = 0.5f;
			Time.timeScale = f;
		}
	}

	/// <summary>
	/// Same single-step completion into Land, with the lights fading in over a full second.
	/// </summary>
	protected void forceLand()
	{
		OnDemandRendering.renderFrameInterval = 1;
		if (switchTo(ViewState.Land, 1))
		{
			float f = Time.timeScale;
			Time.timeScale = 1;
			DeltaTimeScale = 500.0f / f;
			Update();
			DeltaTimeScale = 1;
			forceTimer = 1f;
			Time.timeScale = f;
		}
	}
	/// <summary>
	/// Brightness factor that goes 0 to 1 as the forced-switch dimming wears off.
	/// </summary>
	public float getForceTimer()
	{
		return (1 - forceTimer);
	}
	#endregion

	#region general settings
	/// <summary>
	/// While true, UpdateRefresh never lowers the render rate; loadAllLand also sets it.
	/// </summary>
	public bool noOnDemandRendering = true;
	#endregion
	#endregion
}
