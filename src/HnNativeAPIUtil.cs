/*
 * Returns fixed country and language codes rather than querying the device.
 */
using UnityEngine;
public class HnNativeAPIUtil : MonoBehaviour
{
	public static string getCountryCode() { return "zh_CN"; }
	public static string getLanguageCode() { return "zh_Hans"; }
}
