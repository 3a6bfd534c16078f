/*
 * Holds an integer value, a callback, and a timeout flag that starts false.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;

namespace UnitySDKs
{
	public class WWW_timeout
	{
		public int value;

		public Action callback;

		public bool timeout = false;
	}
}
