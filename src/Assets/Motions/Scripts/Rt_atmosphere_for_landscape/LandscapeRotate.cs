/*
 * Turns the landscape about its up axis to follow the desktop page: DeskChange sets a target, each
 * Update eases the current offset toward it and maps it to 0 to turnAngle degrees, and isShift
 * reports whether easing is still running.
 */
using UnityEngine;

public class LandscapeRotate : MonoBehaviour
{
	[Tooltip("切换桌面缩放时间线上第一层覆盖图完全显示的百分比")]
	public float fadeStart = 0.4f;
	[Tooltip("切换桌面缩放时间线上覆盖图完全消失的百分比")]
	public float fadeEnd = 0.9f;

	private float curOffset; //当前的桌面页偏移，从0到1
	private float tgtOffset; //目标桌面页偏移
	private float turnAngle = 40; //桌面从第一页滑到最后一页时，地貌绕上方向转过的角度
	private float followSpeed = 6; //当前偏移追赶目标偏移的速度

	private void Update()
	{
		// At deltaTime 1/60, 1/60 × 6 = 0.1 closes a tenth of the gap; Min stops a long frame
		// overshooting.
		curOffset += (tgtOffset - curOffset) * Mathf.Min(Time.deltaTime * followSpeed, 1);
		if (Mathf.Abs(tgtOffset - curOffset) < 0.001f)
			curOffset = tgtOffset;
		transform.localEulerAngles = new Vector3(0, curOffset * turnAngle, 0);
	}

	public void DeskChange(float value)
	{
		tgtOffset = value;
	}

	public bool isShift()
	{
		return curOffset != tgtOffset;
	}

	public void ResetT()
	{
		curOffset = tgtOffset;
	}

	public void UpdateScale(float t)
	{
		transform.localScale = new Vector3(t, t, t);
	}

	public void UpdateTexture(float t)
	{
		GetComponent<Renderer>().material.SetFloat("_dayt", t); //0为夜晚地貌，1为白天地貌
	}
}
