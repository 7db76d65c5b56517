// The Android wallpaper service's side of the bridge: "BindClass_Wallpaper" binds this class,
// and CameraCtrl's answers reach OnUnityMessage on its mCurrentWallpaper.
public class Wallpaper
{
	public static Wallpaper mCurrentWallpaper = new Wallpaper();

	public void OnUnityMessage(string msg)
	{
		System.Console.WriteLine("OS <- " + msg);
	}
}
