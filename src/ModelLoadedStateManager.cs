/*
 * Enumerates model-load outcomes: error, null result, incomplete, timeout or success.
 */
using UnityEngine;

public enum ModelLoadedStateManager
{
	LoadError,
	LoadNull,
	LoadIncomplete,
	LoadTimeout,
	LoadOK
}
