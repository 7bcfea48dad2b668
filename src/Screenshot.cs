/*
 * Keys 6, 7 and 8 save a screenshot to persistentDataPath at 1×, 2× and 4× resolution, named with
 * a running number.
 */
using UnityEngine;
using System.IO;

public class Screenshot : MonoBehaviour{
	/// <summary>
	/// Static, so it is shared by every Screenshot component and starts again at 0 in each run.
	/// </summary>
	public static int count = 0;
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.Alpha6)){
			Application.CaptureScreenshot(Path.Combine(Application.persistentDataPath, "Screenshot_"+count+".png"));
			count++;
		}else if(Input.GetKeyDown(KeyCode.Alpha7)){
			// The second argument is the supersize factor that multiplies the output resolution.
			Application.CaptureScreenshot(Path.Combine (Application.persistentDataPath, "Screenshot_"+count+".png"), 2);
			count++;
		}else if(Input.GetKeyDown(KeyCode.Alpha8)){
			Application.CaptureScreenshot(Path.Combine (Application.persistentDataPath, "Screenshot_"+count+".png"), 4);
			count++;
		}
	}
}
