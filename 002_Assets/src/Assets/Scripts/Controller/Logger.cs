/*
 * Sends exceptions to the Unity console through Debug.LogException, which keeps their stack trace.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Controller
{
	public static class Logger
	{
		/// <summary>
		/// 例外をエラーログに出す
		/// </summary>
		public static void LogError(Exception ex)
		{
			Debug.LogException(ex);
		}
	}
}
