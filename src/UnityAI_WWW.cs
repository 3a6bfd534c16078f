/*
 * Attaches a timer to a WWW request. Timeout starts a MEC coroutine that, after the given seconds,
 * marks the WWW_timeout record as timed out and runs its callback if one is still set. GetState
 * clears that callback when checked before expiry, then reports the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;

public class WWW_timeout
{
	public int value;
	public System.Action callback;
	public bool timeout;
}

/// <summary>
/// 扩展类,WWW 超时功能
/// </summary>
public static class UnityAI_WWW
{
	/// <summary>
	/// 为请求设置超时
	/// </summary>
	/// <returns>
	/// 超时状态(超时的话,WWW请求一样会处理,只不过会回调超时处理的方法)
	/// </returns>
	/// <param name='_this'>
	/// _this
	/// </param>
	/// <param name='value'>
	/// 时限
	/// </param>
	public static WWW_timeout Timeout(this WWW _this, MonoBehaviour monoBehaviour, int value, System.Action callback)
	{
		WWW_timeout www = new WWW_timeout();

		www.value = value;
		www.callback = callback;
		www.timeout = false;

		// A value of zero or less starts no timer, so timeout stays false.
		if (value > 0) {
			Timing.RunCoroutine (RealtimeWait (www));
		}

		return www;
	}

	public static bool GetState(this WWW _this, MonoBehaviour monoBehaviour, WWW_timeout www)
	{
		if (!www.timeout) {
			www.callback = null;
		}
		
		return www.timeout;
	}
	
	private static IEnumerator<float> RealtimeWait(WWW_timeout www)
	{
		yield return Timing.WaitForSeconds(www.value);
		
		www.timeout = true;
		
		if (www.callback != null) {
			www.callback ();
		}
	}
}
