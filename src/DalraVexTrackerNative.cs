/*
 * Declares P/Invoke entry points into two native libraries: one loader call, plus tracker
 * functions for start-up, frame capture, texture binding, tracking and reading results. Each
 * method is a bare extern binding with no managed logic, so default marshalling applies. Out
 * parameters are written by the native side. Blittable int and float arrays are pinned and passed
 * as pointers, so callers must allocate them at the size the native code will fill. TrackerBridge
 * allocates such buffers before it calls the feature-point functions.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Runtime.InteropServices;
using LitJson;

public static class DalraVexTrackerNative
{
	//加载
	[DllImport("VisageVision", EntryPoint = "_loadVisageVision")]
	public static extern void _loadVisageVision();
	//初始化
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_initTracker")]
	public static extern void _initTracker(string config, string license);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_get3DData")]
	public static extern string _get3DData(out float tx, out float ty, out float tz, out float rx, out float ry, out float rz);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getCameraInfo")]
	public static extern void _getCameraInfo(out float focus, out int ImageWidth, out int ImageHeight);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_grabFrame")]
	public static extern void _grabFrame();
	//绑定纹理
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_bindTexture")]
	public static extern void _bindTexture(int texID);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_bindTextureMetal")]
	public static extern void _bindTextureMetal(IntPtr texID);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_track")]
	public static extern int _track();
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFaceModel")]
	public static extern bool _getFaceModel(out int vertexNumber, float[] vertices, out int triangleNumber, int[] triangles, float[] texCoords);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_isAutoStopped")]
	public static extern bool _isAutoStopped();
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getActionUnitCount")]
	public static extern int _getActionUnitCount();
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getActionUnitName")]
	public static extern string _getActionUnitName(int index);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getActionUnitUsed")]
	public static extern bool _getActionUnitUsed(int index);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getGazeDirection")]
	public static extern bool _getGazeDirection(float[] direction);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFeaturePoints2D")]
	public static extern bool _getFeaturePoints2D(int number, int[] groups, int[] indices, float[] positions);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFeaturePoints3DRel")]
	public static extern bool _getFeaturePoints3DRel(int number, int[] groups, int[] indices, float[] positions);
	[DllImport("VisageTrackerUnityPlugin", EntryPoint = "_getFeaturePoints3D")]
	public static extern bool _getFeaturePoints3D(int number, int[] groups, int[] indices, float[] positions);
}
