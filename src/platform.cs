#if UNITY_EDITOR
using UnityEditor;
#endif //UNITY_EDITOR

public class platform
{

	public static string platformString {
		get {
			return "android";
		}
	}

	public static string platformStringInEditor {
		get {
			return "win";
		}
	}

}
