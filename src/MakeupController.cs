/*
 * Moves and scales makeup bones (eyebrows, eyelashes, eye shadow, eyeballs, lips) to follow
 * face-tracker output each time the tracker raises its update event. OnUpdate first builds a
 * mapping from tracker image coordinates onto the world rectangle of the video object.
 * TrackerPoint then fetches a flat array of 2D feature coordinates, on a worker thread by default,
 * and EyeBrow, EyeLash, Mouth and Face run in that order on the main thread; each maps its slice
 * of the array through _2DTo3D and places bones. videoPoint, defaultPoint, videoZ and point2D are
 * the state these steps share. The slider_ handlers and OpenMakeupSetting bind UI sliders to the
 * tuning fields and save each value with PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class MakeupController : MonoBehaviour
{
    private Spline spline = new Spline();

    /// <summary>
    /// Transform of the VideoController object; its position and lossyScale define the rectangle
    /// that tracker points are mapped onto.
    /// </summary>
    private Transform Video;
    private float videoZ;
    /// <summary>
    /// Offset added to each mapped point in _2DTo3D. OnUpdate sets it every frame: x is half the
    /// video width right of its centre, and y is the video's bottom edge raised by the unused
    /// texture height.
    /// </summary>
    private Vector2 videoPoint = new Vector2(0, 0);
    /// <summary>
    /// Per-axis multiplier in _2DTo3D. OnUpdate sets it every frame; x is negative, so the
    /// horizontal axis comes out mirrored.
    /// </summary>
    private Vector2 defaultPoint = new Vector2(0, 0);
    private int runIntValue = 0;
    private float[] point3D;
    /// <summary>
    /// Flat x,y array filled by TrackerPoint. The readers take eye lashes from 0–15 and 16–31,
    /// eyeballs from 32–35, outer lips from 36–55, inner lips from 56–71, face from 72–81 and
    /// eyebrows from 82–101, so the array must hold at least 102 values.
    /// </summary>
    private float[] point2D;

    /// <summary>
    /// When true, OnUpdate runs TrackerPoint on a worker thread through an MEC coroutine; when
    /// false, everything runs inline on the calling thread.
    /// </summary>
    private bool isRunToMultiThread = true;

    public Transform[] eyeBrowBone;
    [Range(0.1f, 0.5f)]
    public float eyeBrowScale = 0.27f;
    [Range(0.0f, 0.5f)]
    public float eyeBrowValue = 0.15f;
    /// <summary>
    /// Reused buffer for the 10 eyebrow points; _2DTo3D returns a new array that replaces it on
    /// each pass.
    /// </summary>
    private Vector3[] eyeBrowBone2Dpoit = new Vector3[10];

    public Transform[] eyeLashBone;
    public Transform[] eyeShadowBone;
    [HideInInspector]
    public float eyeLashBoneScale = 0;
    /// <summary>
    /// Eight control points plus a ninth copy of the first, which closes the loop before the spline
    /// is computed.
    /// </summary>
    private Vector3[] oldLashPoints2D = new Vector3[9];
    private Vector3[] lashPointsLeft = new Vector3[17];
    private Vector3[] lashPointsRight = new Vector3[17];
    public Transform[] eyeSphereBone;
    [HideInInspector]
    public Vector3[] eyeSphere2D = new Vector3[2];
    private Vector3[] eyeSphere = new Vector3[2];
    /// <summary>
    /// Eight eye-shadow corners: indices 0–3 frame the left eye and 4–7 frame the right eye.
    /// </summary>
    private Vector3[] planePoin2D = new Vector3[8];
    /// <summary>
    /// Multiplies every eye-shadow corner offset; it stays at 1 because nothing in this class
    /// changes it.
    /// </summary>
    private float Eyeshadowarea = 1.0f;
    /// <summary>
    /// Horizontal nudge applied to one lash control point per eye before the spline is built, and
    /// applied in the opposite direction to one lash bone.
    /// </summary>
    public float lashZeroValue = 0f;
    public float lashYValue = 0f;
    [Range(0f, 1f)]
    public float lashScaleValue = 0.12f;
    [Range(0f,1f)]
    public float eyeSphereValue = 0.23f;

    public Transform[] mouthBone;
    [HideInInspector]
    public bool openMouth = false;
    private Vector3[] oldMouthOutPoints = new Vector3[11];
    private Vector3[] MouthOutPoints = new Vector3[21];
    private Vector3[] oldMouthInPoints = new Vector3[9];
    private Vector3[] MouthInPoints = new Vector3[17];
    [Range(0f, 2f)]
    public float mouthFeng = 0.5f;
    [Range(0.1f, 2f)]
    public float mouthScale = 0.12f;
    [HideInInspector]
    public Vector3 mouthZPoin2D;

    [HideInInspector]
    public Vector3[] facePoin2D = new Vector3[5];

    public Button InitializeValueButton;
    public Button clearButton;
    public Text readme_message;

    public Slider mlashYValue_Slider;
    public Text m_lashYValue;

    public Slider mlashScaleValue_Slider;
    public Text m_lashScaleValue;

    public Slider mmouthScale_Slider;
    public Text m_mouthScale;

    public Slider mMeitong2dScale_Slider;
    public Text m_Meitong2dScale;

    public Slider mEyeshadowLight_Slider;
    public Text m_EyeshadowLight;

    public Slider mEyebrowScale_Slider;
    public Text m_EyebrowScale;

    public Slider mEyebrowValue_Slider;
    public Text m_EyebrowValue;

    public Slider m_ControlAlpha_Slider;
    public Text m_ControlAlpha;

    public Slider m_Bate_Slider;
    public Text m_Bate;

    /// <summary>
    /// Must run before the first tracker update, because OnUpdate reads Video. FindObjectOfType
    /// throws here if no VideoController exists in the scene.
    /// </summary>
    void Start()
    {
        Video = FindObjectOfType<VideoController>().GetComponent<Transform>();
        MainManager.Instance.trackerBridge.DalraVexTracker.OnUpdate += OnUpdate;
    }

    /// <summary>
    /// Maps each point as (defaultPoint.x*x + videoPoint.x, defaultPoint.y*y + videoPoint.y,
    /// videoZ) into a new array and leaves the input untouched. Example: if defaultPoint.x is -10
    /// and videoPoint.x is 5, x = 0 maps to 5 and x = 1 maps to -5. The input z is ignored.
    /// </summary>
    Vector3[] _2DTo3D(Vector3[] points)
    {
        Vector3[] point3D = new Vector3[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            point3D[i] = new Vector3(defaultPoint.x * points[i].x + videoPoint.x, defaultPoint.y * points[i].y + videoPoint.y, videoZ);
        }
        return point3D;
    }

    /// <summary>
    /// Recomputes the mapping every update, so moving or rescaling the video object takes effect on
    /// the next frame.
    /// </summary>
    void OnUpdate()
    {
        videoPoint.x = Video.lossyScale.x / 2f + Video.position.x;
        // Fraction of the texture height not covered by the image, converted to world units.
        // Example: TexHeight 1024 and ImageHeight 720 give 304/1024 ≈ 0.297 of the video height.
        float unusedHeight = (float)(MainManager.Instance.trackerBridge.DalraVexTracker.TexHeight - MainManager.Instance.trackerBridge.DalraVexTracker.ImageHeight) / MainManager.Instance.trackerBridge.DalraVexTracker.TexHeight * Video.lossyScale.y;
        videoPoint.y = Video.position.y - Video.lossyScale.y / 2f + unusedHeight;
        // The sign is negated, so the image is flipped horizontally across the video quad. Scaling
        // by ImageWidth/TexWidth keeps padding columns in the texture out of the mapping.
        defaultPoint.x = -Video.lossyScale.x * ((float)MainManager.Instance.trackerBridge.DalraVexTracker.ImageWidth / MainManager.Instance.trackerBridge.DalraVexTracker.TexWidth);
        defaultPoint.y = Video.lossyScale.y * ((float)MainManager.Instance.trackerBridge.DalraVexTracker.ImageHeight / MainManager.Instance.trackerBridge.DalraVexTracker.TexHeight);
        videoZ = Video.position.z;
        // The mapping fields above are written before either path runs, so the main-thread steps
        // read this frame's values.
        if (isRunToMultiThread)
        {
            // A new coroutine starts on every update; each one writes point2D on its worker thread
            // and reads it again back on the main thread.
            Timing.RunCoroutine(runToMultiThread());
        }
        else
        {
            TrackerPoint();
            runToMainThread();
        }
    }

    IEnumerator<float> runToMultiThread()
    {
        // Everything after this yield runs off the main thread until the switch back, so only
        // TrackerPoint, which touches no Unity objects, runs there.
        yield return Threading.SwitchToExternalThread(System.Threading.ThreadPriority.Normal);
        TrackerPoint();
        // Bone transforms can only be changed on Unity's main thread, which is why the placement
        // steps wait for this switch.
        yield return Threading.SwitchBackToGUIThread;
        runToMainThread();
    }

    static UnityEngine.Events.UnityAction cc;
    /// <summary>
    /// Order matters: Face reads mouthBone positions, so it must run after Mouth.
    /// </summary>
    void runToMainThread()
    {
        EyeBrow();
        EyeLash();
        Mouth();
        Face();
    }

    void OnDestroy()
    {
        // The null checks let teardown proceed when the bridge or the event is already gone.
        if (MainManager.Instance.trackerBridge != null && MainManager.Instance.trackerBridge.DalraVexTracker.OnUpdate != null)
        {
            MainManager.Instance.trackerBridge.DalraVexTracker.OnUpdate -= OnUpdate;   
        }
    }

    void TrackerPoint()
    {
        // The request holds 102 entries, and the readers use point2D indices 0 through 101, so any
        // change here must keep the slices listed on point2D in step.
        point2D = MainManager.Instance.trackerBridge.GetFeaturePoints2D(new int[] {
            3, 12, 12, 10, 3, 2, 12, 6, 3, 8, 12, 8, 3, 4, 12, 12, 3, 11, 12, 9, 3, 1, 12, 5, 3, 7, 12, 7, 3, 3, 12, 11, 3, 6, 3, 5, 8,
            4, 8, 6, 8, 9, 8, 1, 8, 10, 8, 5, 8, 3, 8, 7, 8, 2, 8, 8, 2, 5, 2, 7, 2, 2, 2, 6, 2, 4, 2, 8, 2, 3, 2, 9, 2, 14, 2, 13, 2, 12, 2, 11, 9, 3, 4, 6,
            14, 4, 4, 4, 14, 2, 4, 2, 4, 1, 14, 1, 4, 3, 14, 3, 4, 5
        });
    }

    void EyeBrow()
    {
        //眉毛缩放
        float size = 1;
        if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0)
        {
            // 0.008726646 is π/360, so this is tan(fov/2) in radians times depth, the half-height
            // of the view at that depth. Example: fov 60 and z 50 give 50*0.577 ≈ 28.9, so
            // eyeBrowScale 0.27 gives size ≈ 0.0094. When z is 0, size stays 1.
            size = eyeBrowScale / (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * Mathf.Tan(Camera.main.fieldOfView * 0.008726646f));
        }

        //把2D转3D
        for (byte i = 0; i < 10; i++)
        {
            // Eyebrow points come from point2D[82..101]; eyeBrowBone must have at least 10
            // entries.
            eyeBrowBone2Dpoit[i] = new Vector3(point2D[i * 2 + 82], point2D[i * 2 + 83], 0);
        }
        eyeBrowBone2Dpoit = _2DTo3D(eyeBrowBone2Dpoit);

        //摆放位置
        for (byte i = 0; i < 10; i++)
        {
            eyeBrowBone[i].localPosition = eyeBrowBone2Dpoit[i];
            eyeBrowBone[i].localScale = new Vector3(size, size, size);
        }

        //算出移动值
        for (byte i = 0; i < 10; i++)
        {
            eyeBrowBone2Dpoit[i] = new Vector3(point2D[i * 2 + 82], point2D[i * 2 + 83], 0f);
        }
        eyeBrowBone2Dpoit = _2DTo3D(eyeBrowBone2Dpoit);
        // The stretch is a fraction of each brow's span. Example: a span of 2 world units with
        // eyeBrowValue 0.15 moves the end bones by 0.3.
        float PointX_1 = Vector3.Distance(eyeBrowBone2Dpoit[0], eyeBrowBone2Dpoit[4]) * eyeBrowValue;
        float PointX_2 = Vector3.Distance(eyeBrowBone2Dpoit[5], eyeBrowBone2Dpoit[9]) * eyeBrowValue;

        
        //移动
        for (byte i = 0; i < 10; i++)
        {
            // Bones 0 and 5 shift by -PointX_1 and bones 4 and 9 by +PointX_2; the inner bones
            // keep the mapped points.
            if (i == 0 || i == 5)
            {
                eyeBrowBone[i].localPosition = new Vector3(eyeBrowBone2Dpoit[i].x - PointX_1, eyeBrowBone2Dpoit[i].y, eyeBrowBone2Dpoit[i].z);
            }
            else if (i == 9 || i == 4)
            {
                eyeBrowBone[i].localPosition = new Vector3(eyeBrowBone2Dpoit[i].x + PointX_2, eyeBrowBone2Dpoit[i].y, eyeBrowBone2Dpoit[i].z);
            }
            else
            {
                eyeBrowBone[i].localPosition = eyeBrowBone2Dpoit[i];
            }
            eyeBrowBone[i].localScale = new Vector3(size, size, size);
        }
    }
    void EyeLash()
    {
        #region 左
        //左
        for (byte i = 0; i < 8; i++)
        {
            oldLashPoints2D[i] = new Vector3(point2D[i * 2], point2D[i * 2 + 1], 0);
        }
        // The closing copy is taken before mapping, so it does not get the lashZeroValue shift
        // applied to point 0 below.
        oldLashPoints2D[8] = oldLashPoints2D[0];
        oldLashPoints2D = _2DTo3D(oldLashPoints2D);
        oldLashPoints2D[0] = new Vector3(oldLashPoints2D[0].x - lashZeroValue, oldLashPoints2D[0].y, oldLashPoints2D[0].z);
        lashPointsLeft = spline.CalcSpline(oldLashPoints2D);

        //右
        for (byte i = 0; i < 8; i++)
        {
            oldLashPoints2D[i] = new Vector3(point2D[i * 2 + 16], point2D[i * 2 + 17], 0);
        }
        oldLashPoints2D[8] = oldLashPoints2D[0];
        oldLashPoints2D = _2DTo3D(oldLashPoints2D);
        // On the right eye the nudge goes to control point 4 and in the +x direction, the reverse
        // of the left eye.
        oldLashPoints2D[4] = new Vector3(oldLashPoints2D[4].x + lashZeroValue, oldLashPoints2D[4].y, oldLashPoints2D[4].z);
        lashPointsRight = spline.CalcSpline(oldLashPoints2D);

        //眼珠
        for (byte i = 0; i < 2; i++)
        {
            eyeSphere[i] = new Vector3(point2D[i * 2 + 32], point2D[i * 2 + 33], 0);
        }
        eyeSphere2D = _2DTo3D(eyeSphere);
        // Eyeballs are placed only when exactly two bones are assigned; eyeSphere2D is still
        // updated either way.
        if (eyeSphereBone.Length == 2)
        {
            float size = 1f;
            if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0)
            {
                size = eyeSphereValue / (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * Mathf.Tan(Camera.main.fieldOfView * 0.008726646f));
            }

            eyeSphereBone[0].localPosition = eyeSphere2D[0];
            eyeSphereBone[0].localScale = new Vector3(size, size, size);
            eyeSphereBone[1].localPosition = eyeSphere2D[1];
            eyeSphereBone[1].localScale = new Vector3(size, size, size);
        }

        //左节点
        float vaule = Vector3.Distance(lashPointsLeft[0], lashPointsLeft[8]);
        // Corners extend 0.819*span sideways, 0.8275*span upward and 0.8965*span downward.
        // Example: span 2 gives 1.638, 1.655 and 1.793.
        planePoin2D[0] = new Vector3(lashPointsLeft[0].x - vaule * 0.819f * Eyeshadowarea, lashPointsLeft[0].y + vaule * 0.8275f * Eyeshadowarea, lashPointsLeft[0].z);
        planePoin2D[1] = new Vector3(lashPointsLeft[8].x + vaule * 0.819f * Eyeshadowarea, lashPointsLeft[8].y + vaule * 0.8275f * Eyeshadowarea, lashPointsLeft[8].z);
        planePoin2D[2] = new Vector3(lashPointsLeft[8].x + vaule * 0.819f * Eyeshadowarea, lashPointsLeft[8].y - vaule * 0.8965f * Eyeshadowarea, lashPointsLeft[8].z);
        planePoin2D[3] = new Vector3(lashPointsLeft[0].x - vaule * 0.819f * Eyeshadowarea, lashPointsLeft[0].y - vaule * 0.8965f * Eyeshadowarea, lashPointsLeft[0].z);

        //右节点
        planePoin2D[4] = new Vector3(lashPointsRight[0].x - vaule * 0.819f * Eyeshadowarea, lashPointsRight[0].y + vaule * 0.8275f * Eyeshadowarea, lashPointsRight[0].z);
        planePoin2D[5] = new Vector3(lashPointsRight[8].x + vaule * 0.819f * Eyeshadowarea, lashPointsRight[8].y + vaule * 0.8275f * Eyeshadowarea, lashPointsRight[8].z);
        planePoin2D[6] = new Vector3(lashPointsRight[8].x + vaule * 0.819f * Eyeshadowarea, lashPointsRight[8].y - vaule * 0.8965f * Eyeshadowarea, lashPointsRight[8].z);
        planePoin2D[7] = new Vector3(lashPointsRight[0].x - vaule * 0.819f * Eyeshadowarea, lashPointsRight[0].y - vaule * 0.8965f * Eyeshadowarea, lashPointsRight[0].z);

        //左-计算角度
        float angleValue_Left = ThreePointsToAngle(lashPointsLeft[7], lashPointsLeft[8], lashPointsLeft[9]);

        //右-计算角度
        float angleValue_Right = ThreePointsToAngle(lashPointsRight[1], lashPointsRight[0], lashPointsRight[15]);

        if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0)
        {
            // Same depth-based scaling as the eyebrows, driven by lashScaleValue; it is stored in
            // a public field so it persists after this method.
            eyeLashBoneScale = lashScaleValue / (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * Mathf.Tan(Camera.main.fieldOfView * 0.008726646f));
        }
        else
        {
            eyeLashBoneScale = 1f;
        }

        #endregion


        // Needs at least 16 left spline points, 40 eyeShadowBone entries and 32 eyeLashBone
        // entries across the loops below.
        for (byte i = 0; i < 16; i++)
        {
            eyeShadowBone[i].localPosition = lashPointsLeft[i];
            eyeShadowBone[i].localScale = new Vector3(eyeLashBoneScale, eyeLashBoneScale, eyeLashBoneScale);

            if (i > 0 && i < 8)
            {
                // Lash bones sit 2 units lower in z than the shadow bones on the same spline
                // point; bones 1–7 are also lowered by lashYValue.
                eyeLashBone[i].localPosition = new Vector3(lashPointsLeft[i].x, lashPointsLeft[i].y - lashYValue, lashPointsLeft[i].z - 2f);
            }
            else if (i == 0)
            {
                eyeLashBone[i].localPosition = new Vector3(lashPointsLeft[i].x + lashZeroValue, lashPointsLeft[i].y, lashPointsLeft[i].z - 2f);
            }
            else
            {
                eyeLashBone[i].localPosition = new Vector3(lashPointsLeft[i].x, lashPointsLeft[i].y, lashPointsLeft[i].z - 2f);
            }
            eyeLashBone[i].localScale = new Vector3(eyeLashBoneScale, eyeLashBoneScale, eyeLashBoneScale);

            // Rotations are set in world space while positions are local. Example: an angle of 100
            // gives z = -110 for bones 1–7 and -70 for bones 9–15; bones 0 and 8 keep their
            // previous rotation.
            if (i > 0 && i < 8)
            {
                eyeLashBone[i].eulerAngles = new Vector3(0f, 90f, -160f + (angleValue_Left / 2));
            }
            else if (i > 8 && i <= 15)
            {
                eyeLashBone[i].eulerAngles = new Vector3(0f, 90f, -20f - (angleValue_Left / 2));
            }
        }


        for (byte i = 16; i < 32; i++)
        {
            // Right-eye bones 16–31 reuse right spline points 0–15.
            eyeShadowBone[i].localPosition = lashPointsRight[i - 16];
            eyeShadowBone[i].localScale = new Vector3(eyeLashBoneScale, eyeLashBoneScale, eyeLashBoneScale);
            if (i > 16 && i < 24)
            {
                eyeLashBone[i].localPosition = new Vector3(lashPointsRight[i - 16].x, lashPointsRight[i - 16].y - lashYValue, lashPointsRight[i - 16].z - 2f);
            }
            else if (i == 24)
            {
                // The right eye's bone 24 gets -lashZeroValue, while its control-point nudge went
                // to index 4 with the opposite sign.
                eyeLashBone[i].localPosition = new Vector3(lashPointsRight[i - 16].x - lashZeroValue, lashPointsRight[i - 16].y, lashPointsRight[i - 16].z - 2f);
            }
            else
            {
                eyeLashBone[i].localPosition = new Vector3(lashPointsRight[i - 16].x, lashPointsRight[i - 16].y, lashPointsRight[i - 16].z - 2f);
            }
            eyeLashBone[i].localScale = new Vector3(eyeLashBoneScale, eyeLashBoneScale, eyeLashBoneScale);

            if (i > 16 && i < 24)
            {
                eyeLashBone[i].eulerAngles = new Vector3(0f, 90f, -160f + (angleValue_Right / 2));
            }
            else if (i > 24 && i <= 31)
            {
                eyeLashBone[i].eulerAngles = new Vector3(0f, 90f, -20f - (angleValue_Right / 2));
            }
        }


        for (byte i = 32; i < 40; i++)
        { //0.12f偏移参数
            // Bones 32–39 take the eight eye-shadow corners, each lowered by 0.12 world units in
            // y.
            eyeShadowBone[i].localPosition = planePoin2D[i - 32] - new Vector3(0f, 0.12f, 0f);
        }
    }
    void Mouth()
    {
        //嘴t-口红外轮廓
        for (byte i = 0; i < 10; i++)
        {
            // Ten outer-lip points from point2D[36..55], closed with a copy of the first before
            // mapping and splining.
            oldMouthOutPoints[i] = new Vector3(point2D[i * 2 + 36], point2D[i * 2 + 37], 0);
        }
        oldMouthOutPoints[10] = oldMouthOutPoints[0];
        oldMouthOutPoints = _2DTo3D(oldMouthOutPoints);
        MouthOutPoints = spline.CalcSpline(oldMouthOutPoints);

        //口红内轮廓
        for (byte i = 0; i < 8; i++)
        {
            // Eight inner-lip points from point2D[56..71], closed the same way.
            oldMouthInPoints[i] = new Vector3(point2D[i * 2 + 56], point2D[i * 2 + 57], 0);
        }
        oldMouthInPoints[8] = oldMouthInPoints[0];
        oldMouthInPoints = _2DTo3D(oldMouthInPoints);
        MouthInPoints = spline.CalcSpline(oldMouthInPoints);

        //口红缩放
        float size = 1f;
        if (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z != 0)
        {
            size = mouthScale / (MainManager.Instance.trackerBridge.DalraVexTracker.Translation.z * Mathf.Tan(Camera.main.fieldOfView * 0.008726646f));
        }
        //嘴吧闭上
        if ((MouthInPoints[4].y - MouthInPoints[12].y) < mouthFeng * size)
        {
            MouthInPoints[1].y = MouthInPoints[15].y = ((MouthInPoints[1].y + MouthInPoints[15].y) / 2);
            MouthInPoints[2].y = MouthInPoints[14].y = ((MouthInPoints[2].y + MouthInPoints[14].y) / 2);
            MouthInPoints[3].y = MouthInPoints[13].y = ((MouthInPoints[3].y + MouthInPoints[13].y) / 2);
            MouthInPoints[4].y = MouthInPoints[12].y = ((MouthInPoints[4].y + MouthInPoints[12].y) / 2);
            MouthInPoints[5].y = MouthInPoints[11].y = ((MouthInPoints[5].y + MouthInPoints[11].y) / 2);
            MouthInPoints[6].y = MouthInPoints[10].y = ((MouthInPoints[6].y + MouthInPoints[10].y) / 2);
            MouthInPoints[7].y = MouthInPoints[9].y = ((MouthInPoints[7].y + MouthInPoints[9].y) / 2);
        }

        //口红
        for (byte j = 0; j < 20; j++)
        {
            // Unlike the eye bones, mouth bones take world positions; mouthBone needs at least 36
            // entries, outer points go to 0–19 and inner points to 20–35.
            mouthBone[j].position = MouthOutPoints[j];
            mouthBone[j].localScale = new Vector3(size, size, size);
        }
        for (byte j = 20; j < 36; j++)
        {
            mouthBone[j].position = MouthInPoints[j - 20];
            mouthBone[j].localScale = new Vector3(size, size, size);
        }

        //计算嘴张开程度
        if ((MouthInPoints[4] - MouthInPoints[12]).magnitude > 2)
        {
            openMouth = true;
        }
        else
        {
            openMouth = false;
        }
    }

    void Face()
    {
        for (byte i = 0; i < 5; i++)
        {
            // Face points come from point2D[72..81] and are exposed through facePoin2D.
            facePoin2D[i] = new Vector3(point2D[i * 2 + 72], point2D[i * 2 + 73], 0);
        }
        facePoin2D = _2DTo3D(facePoin2D);

        mouthZPoin2D = (mouthBone[6].position + mouthBone[16].position) / 2;
    }

    //计算夹角
    public float ThreePointsToAngle(Vector3 A, Vector3 B, Vector3 C)
    {
        float angle = 0;
        Vector3 _AB = A - B;
        Vector3 _BC = C - B;
        angle = Vector3.Angle(_AB, _BC);
        return angle;
    }

    //下面是控制函数
    public void slider_lashYValue(float value)
    {
        lashYValue = value;
        if (m_lashYValue != null && m_lashYValue.isActiveAndEnabled)
        {
            m_lashYValue.text = "睫 毛 上 下 值 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_EyelashYValue", value);
    }
    public void slider_lashScaleValue(float value)
    {
        lashScaleValue = value;
        if (m_lashScaleValue != null && m_lashScaleValue.isActiveAndEnabled)
        {
            m_lashScaleValue.text = "睫 毛 长 短 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_EyelashScale", value);
    }
    public void slider_mouthScale(float value)
    {
        mouthScale = value;
        if (m_mouthScale != null && m_mouthScale.isActiveAndEnabled)
        {
            m_mouthScale.text = "口 红 羽 化 范 围 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_MouthScale", value);
    }
    public void slider_Meitong2dScale(float value)
    {
        eyeSphereValue = value;
        if (m_Meitong2dScale != null && m_Meitong2dScale.isActiveAndEnabled)
        {
            m_Meitong2dScale.text = "美 瞳 大 小 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_ContactlensesScale", value);
    }
    public void slider_EyeshadowLight(float value)
    {
        // Brightness lives on MainManager instead of this class, and it is also pushed directly to
        // the eye-shadow material.
        MainManager.Instance.eyeshadow_Light = value;
        if (m_EyeshadowLight != null && m_EyeshadowLight.isActiveAndEnabled)
        {
            m_EyeshadowLight.text = "眼 影 亮 度 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_EyeshadowLight", value);

        if (MainManager.Instance.eyeshadowManager.Eyeshadow_TL != null)
        {
            if (MainManager.Instance.eyeshadowManager.Eyeshadow_TL.material != null)
            {
                // The material is updated only when its shader exposes _Light; otherwise the value
                // is stored but has no visible effect.
                if (MainManager.Instance.eyeshadowManager.Eyeshadow_TL.material.HasProperty("_Light"))
                {
                    MainManager.Instance.eyeshadowManager.Eyeshadow_TL.material.SetFloat("_Light", value);
                }
            }
        }
    }
    public void slider_EyebrowScale(float value)
    {
        eyeBrowScale = value;
        if (m_EyebrowScale != null && m_EyebrowScale.isActiveAndEnabled)
        {
            m_EyebrowScale.text = "眉 毛 缩 放 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_EyebrowScale", value);
    }
    public void slider_EyebrowValue(float value)
    {
        eyeBrowValue = value;
        if (m_EyebrowValue != null && m_EyebrowValue.isActiveAndEnabled)
        {
            m_EyebrowValue.text = "眉 毛 拉 伸 =" + value;
        }
        PlayerPrefs.SetFloat("MakeupSetting_EyebrowValue", value);
    }
    public void slider_ControlAlpha(float value)
    {
        // This writes the tracker field before the null check below, so a missing DalraVexTracker
        // throws here first.
        MainManager.Instance.trackerBridge.DalraVexTracker._ControlAlpha = value;
        if (m_ControlAlpha != null && m_ControlAlpha.isActiveAndEnabled)
        {
            m_ControlAlpha.text = "美 颜 程 度 =" + value;
        }
        PlayerPrefs.SetFloat("BeautifyFilter_ControlAlpha", value);

        if (MainManager.Instance.trackerBridge.DalraVexTracker != null && MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial != null)
        {
            if (MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial.HasProperty("_ControlAlpha"))
            {
                MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial.SetFloat("_ControlAlpha", value);
            }
        }
    }
    public void slider_Bate(float value)
    {
        // Like slider_ControlAlpha, this stores the value on the tracker and then updates the
        // camera-view material only when it has a _Bate property.
        MainManager.Instance.trackerBridge.DalraVexTracker._Bate = value;
        if (m_Bate != null && m_Bate.isActiveAndEnabled)
        {
            m_Bate.text = "美 白 程 度 =" + value;
        }
        PlayerPrefs.SetFloat("BeautifyFilter_Bate", value);

        if (MainManager.Instance.trackerBridge.DalraVexTracker != null && MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial != null)
        {
            if (MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial.HasProperty("_Bate"))
            {
                MainManager.Instance.trackerBridge.DalraVexTracker.CameraViewMaterial.SetFloat("_Bate", value);
            }
        }
    }
    /// <summary>
    /// true shows and rebinds every assigned control; false removes the listeners and hides them.
    /// Each control is optional and skipped when unassigned.
    /// </summary>
    public void OpenMakeupSetting(bool value)
    {
        if (value)
        {
            if (InitializeValueButton != null)
            {
                InitializeValueButton.gameObject.SetActive(true);
                InitializeValueButton.onClick.RemoveAllListeners();
                // The reset runs the handlers, so fields, labels and saved prefs change, but the
                // slider widgets keep their positions until the panel is reopened.
                InitializeValueButton.onClick.AddListener(delegate 
                {
                    slider_lashYValue(0f);
                    slider_lashScaleValue(0.12f);
                    slider_mouthScale(0.12f);
                    slider_Meitong2dScale(0.23f);
                    slider_EyeshadowLight(3.5f);
                    slider_EyebrowScale(0.25f);
                    slider_EyebrowValue(0.15f);
                    slider_ControlAlpha(0.32f);
                    slider_Bate(2f);
                
                });
            }
            if (clearButton != null)
            {
                clearButton.gameObject.SetActive(true);
                clearButton.onClick.RemoveAllListeners();
                clearButton.onClick.AddListener(delegate 
                {
                    MainManager.Instance.Unity2Native.ClearCache();
                });
            }
            if (readme_message != null) 
            {
                readme_message.gameObject.SetActive(true);
            }
            if (mlashYValue_Slider != null)
            {
                mlashYValue_Slider.gameObject.SetActive(true);
                // Listeners are removed before value is assigned, because setting Slider.value
                // raises onValueChanged; this keeps the handler from firing and rewriting prefs
                // during setup. The label is then set by hand.
                mlashYValue_Slider.onValueChanged.RemoveAllListeners();
                mlashYValue_Slider.value = lashYValue;
                if (m_lashYValue != null)
                {
                    m_lashYValue.text = "睫 毛 上 下 值 =" + lashYValue;
                }
                mlashYValue_Slider.onValueChanged.AddListener(slider_lashYValue);
            }
            if (mlashScaleValue_Slider != null)
            {
                mlashScaleValue_Slider.gameObject.SetActive(true);
                mlashScaleValue_Slider.onValueChanged.RemoveAllListeners();
                mlashScaleValue_Slider.value = lashScaleValue;
                if (m_lashScaleValue != null)
                {
                    m_lashScaleValue.text = "睫 毛 长 短 =" + lashScaleValue;
                }
                mlashScaleValue_Slider.onValueChanged.AddListener(slider_lashScaleValue);
            }
            if (mmouthScale_Slider != null)
            {
                mmouthScale_Slider.gameObject.SetActive(true);
                mmouthScale_Slider.onValueChanged.RemoveAllListeners();
                mmouthScale_Slider.value = mouthScale;
                if (m_mouthScale != null)
                {
                    m_mouthScale.text = "口 红 羽 化 范 围 =" + mouthScale;
                }
                mmouthScale_Slider.onValueChanged.AddListener(slider_mouthScale);
            }
            if (mMeitong2dScale_Slider != null) 
            {
                mMeitong2dScale_Slider.gameObject.SetActive(true);
                mMeitong2dScale_Slider.onValueChanged.RemoveAllListeners();
                mMeitong2dScale_Slider.value = eyeSphereValue;
                if (m_Meitong2dScale != null)
                {
                    m_Meitong2dScale.text = "美 瞳 大 小 =" + eyeSphereValue;
                }
                mMeitong2dScale_Slider.onValueChanged.AddListener(slider_Meitong2dScale);
            }
            if (mEyeshadowLight_Slider != null)
            {
                mEyeshadowLight_Slider.gameObject.SetActive(true);
                mEyeshadowLight_Slider.onValueChanged.RemoveAllListeners();
                mEyeshadowLight_Slider.value = MainManager.Instance.eyeshadow_Light;
                if (m_EyeshadowLight != null)
                {
                    m_EyeshadowLight.text = "眼 影 亮 度 =" + MainManager.Instance.eyeshadow_Light;
                }
                mEyeshadowLight_Slider.onValueChanged.AddListener(slider_EyeshadowLight);
            }
            if (mEyebrowScale_Slider != null)
            {
                mEyebrowScale_Slider.gameObject.SetActive(true);
                mEyebrowScale_Slider.onValueChanged.RemoveAllListeners();
                mEyebrowScale_Slider.value = eyeBrowScale;
                if (m_EyebrowScale != null)
                {
                    m_EyebrowScale.text = "眉 毛 缩 放 =" + eyeBrowScale;
                }
                mEyebrowScale_Slider.onValueChanged.AddListener(slider_EyebrowScale);
            }
            if (mEyebrowValue_Slider != null) 
            {
                mEyebrowValue_Slider.gameObject.SetActive(true);
                mEyebrowValue_Slider.onValueChanged.RemoveAllListeners();
                mEyebrowValue_Slider.value = eyeBrowValue;
                if (m_EyebrowValue != null)
                {
                    m_EyebrowValue.text = "眉 毛 拉 伸 =" + eyeBrowValue;
                }
                mEyebrowValue_Slider.onValueChanged.AddListener(slider_EyebrowValue);
            }
            if (m_ControlAlpha_Slider != null)
            {
                m_ControlAlpha_Slider.gameObject.SetActive(true);
                m_ControlAlpha_Slider.onValueChanged.RemoveAllListeners();
                // Reads the tracker directly, so a missing DalraVexTracker throws here while the
                // panel opens.
                m_ControlAlpha_Slider.value = MainManager.Instance.trackerBridge.DalraVexTracker._ControlAlpha;
                if (m_ControlAlpha != null)
                {
                    m_ControlAlpha.text = "美 颜 程 度 =" + MainManager.Instance.trackerBridge.DalraVexTracker._ControlAlpha;
                }
                m_ControlAlpha_Slider.onValueChanged.AddListener(slider_ControlAlpha);
            }
            if (m_Bate_Slider != null)
            {
                m_Bate_Slider.gameObject.SetActive(true);
                m_Bate_Slider.onValueChanged.RemoveAllListeners();
                m_Bate_Slider.value = MainManager.Instance.trackerBridge.DalraVexTracker._Bate;
                if (m_Bate != null)
                {
                    m_Bate.text = "美 白 程 度 =" + MainManager.Instance.trackerBridge.DalraVexTracker._Bate;
                }
                m_Bate_Slider.onValueChanged.AddListener(slider_Bate);
            }
        }
        else
        {
            if (InitializeValueButton != null)
            {
                InitializeValueButton.onClick.RemoveAllListeners();
                InitializeValueButton.gameObject.SetActive(false);
            }
            if (clearButton != null)
            {
                clearButton.onClick.RemoveAllListeners();
                clearButton.gameObject.SetActive(false);
            }
            if (readme_message != null) 
            {
                readme_message.gameObject.SetActive(false);
            }
            if (mlashYValue_Slider != null)
            {
                // Removing the listeners before hiding means a hidden slider can no longer change
                // the tuning fields.
                mlashYValue_Slider.onValueChanged.RemoveAllListeners();
                mlashYValue_Slider.gameObject.SetActive(false);
            }
            if (mlashScaleValue_Slider != null)
            {
                mlashScaleValue_Slider.onValueChanged.RemoveAllListeners();
                mlashScaleValue_Slider.gameObject.SetActive(false);
            }
            if (mmouthScale_Slider != null)
            {
                mmouthScale_Slider.onValueChanged.RemoveAllListeners();
                mmouthScale_Slider.gameObject.SetActive(false);
            }
            if (mMeitong2dScale_Slider != null) 
            {
                mMeitong2dScale_Slider.onValueChanged.RemoveAllListeners();
                mMeitong2dScale_Slider.gameObject.SetActive(false);
            }
            if (mEyeshadowLight_Slider != null)
            {
                mEyeshadowLight_Slider.onValueChanged.RemoveAllListeners();
                mEyeshadowLight_Slider.gameObject.SetActive(false);
            }
            if (mEyebrowScale_Slider != null)
            {
                mEyebrowScale_Slider.onValueChanged.RemoveAllListeners();
                mEyebrowScale_Slider.gameObject.SetActive(false);
            }
            if (mEyebrowValue_Slider != null)
            {
                mEyebrowValue_Slider.onValueChanged.RemoveAllListeners();
                mEyebrowValue_Slider.gameObject.SetActive(false);
            }
            if (m_ControlAlpha_Slider != null)
            {
                m_ControlAlpha_Slider.onValueChanged.RemoveAllListeners();
                m_ControlAlpha_Slider.gameObject.SetActive(false);
            }
            if (m_Bate_Slider != null)
            {
                m_Bate_Slider.onValueChanged.RemoveAllListeners();
                m_Bate_Slider.gameObject.SetActive(false);
            }
        }
    }
}
