/*
 * Holds only the planet's spin speed; this script rotates nothing itself.
 */
using UnityEngine;

public class PlanetRot : MonoBehaviour
{
	public float curSpeed = 5; //星球自转速度 度/秒，CameraCtrl在AOD和锁屏下用它转动星球
}
