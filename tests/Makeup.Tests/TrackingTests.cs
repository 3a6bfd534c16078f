/*
 * Starts the player with scripted face input and checks the tracking side. The Player's optional
 * text gives poses and 2-D feature points, and the before callback sets PlayerPrefs and assets
 * before anything starts. p.Face swaps the pose between frames, and p.Step lets bones, shaders and
 * track-state reports catch up. The tests check the settings read at start, the bones and face
 * model mapped onto the 100-high video plane, camera and tracker commands, scene reloads,
 * quitting, and feature-point lookups.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackingTests
{
    [Fact]
    public void StartLoadsMainRestoresSettingsAndStartsTracker()
    {
        using var p = new Player(before: p =>
        {
            PlayerPrefs.SetFloat("MakeupSetting_MouthScale", 0.3f);
            PlayerPrefs.SetFloat("BeautifyFilter_Bate", 1.5f);
            // The asset mixes good keys, a line without '=' and an unknown key. The good keys must
            // apply, the rest must be skipped without exceptions, and the missing
            // DefaultCameraHeight leaves the height at 480.
            p.Asset("DalraVexTracker", "Orientation=2\nDevice=0\nbroken line\nDefaultCameraWidth=1280\nUnknown=5\n");
        });
        Assert.NotNull(GameObject.Find("Main"));
        Assert.Equal(1, p.Calls.Count(c => c == "OnTrackerStart()"));
        Assert.Equal(0.3f, Player.Main.makeupController.mouthScale);
        // No pref was set for the lash scale, so it keeps 0.12.
        Assert.Equal(0.12f, Player.Main.makeupController.lashScaleValue);
        var tracker = Player.Main.trackerBridge.DalraVexTracker;
        Assert.Equal(1.5f, tracker.CameraViewMaterial.GetFloat("_Bate"));
        Assert.Equal(2, tracker.Orientation);
        Assert.Equal(0, tracker.currentDevice);
        Assert.Equal(1280, tracker.defaultCameraWidth);
        Assert.Equal(480, tracker.defaultCameraHeight);
        Assert.Null(GameObject.Find("BGImage"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BonesFollowTheFaceAndLossIsReported()
    {
        using var p = new Player("pose 0 0 0.5 0 0 0");
        var brow = GameObject.Find("EyebrowBone_0").transform;
        var mouth = GameObject.Find("MouthBone_6").transform;
        Vector3 brow1 = brow.position, mouth1 = mouth.position;
        Assert.True(brow1.y > mouth1.y);
        // The bones lie on the video plane at z 100.
        Assert.Equal(100f, brow1.z, 3);
        Assert.Equal(25, Player.Find<MeshFilter>("FaceMesh").mesh.vertices.Length);
        Assert.Equal(25, Player.Find<MeshFilter>("FaceModel").mesh.vertices.Length);

        p.Face("pose 0.05 0.02 0.4 0.3 0.4 0.2");
        p.Step(2);
        Assert.NotEqual(brow1, brow.position);
        // Nearer the camera, the face is bigger on the video quad and so are the bones.
        Assert.True(Vector3.Distance(brow.position, mouth.position) > Vector3.Distance(brow1, mouth1));
        Assert.True(brow.localScale.x > 1.2f);
        // The pose and the face model land on the video plane (z 100, 100 high, so the 640x480
        // image is 133.3 wide) where the model's image points, and so the bones, do.
        var tracker = Player.Main.trackerBridge.DalraVexTracker;
        var model = GameObject.Find("FaceModel").transform;
        for (int i = 0; i < tracker.Vertices.Length; i++)
        {
            Vector3 w = model.TransformPoint(tracker.Vertices[i]);
            // The model point is scaled by 100 / w.z onto the z 100 plane. For example, a texture
            // x of 0.75 must land 133.333 × 0.25 = 33.33 to the right of centre.
            Assert.Equal(133.333f * (tracker.TexCoords2[i].x - 0.5f), 100 * w.x / w.z, 2);
            Assert.Equal(100f * (tracker.TexCoords2[i].y - 0.5f), 100 * w.y / w.z, 2);
        }

        p.Face(null);
        p.Step(2);
        // Losing the face reports state 2 after the first state 1, each exactly once.
        Assert.Equal(new[] { "OnTrackState(1)", "OnTrackState(2)" }, p.Calls.Where(c => c.StartsWith("OnTrackState")));
        p.Face("pose 0 0 0.5 0 0 0");
        p.Step();
        Assert.Equal("OnTrackState(1)", p.Calls.Last());
    }

    [Fact]
    public void MouthShadingFollowsYawAndWarpsGetEyePoints()
    {
        using var p = new Player("pose 0 0 0.5 0 0.2 0");
        var mouth = Player.Find<SkinnedMeshRenderer>("Mouth_TL");
        mouth.material = new Material(Shader.Find("Sydania/Mouth"));
        p.Step();
        float yaw = GameObject.Find("Tracker").transform.rotation.eulerAngles.y;
        // Worked example: a yaw of 176 gives _G = 24 − 16 × 0.625 = 14.
        Assert.Equal(24f - (yaw - 160f) * 0.625f, mouth.material.GetFloat("_G"), 3);

        var warp = Object.FindObjectOfType<MakeupBigEyeOrFace>();
        Vector4 eyes = warp.imageEye.material.GetVector("_position");
        // Both eye x values must be normalised into (0, 1) and must differ.
        Assert.True(eyes.x > 0 && eyes.x < 1 && eyes.z > 0 && eyes.z < 1 && eyes.x != eyes.z);
        // The expected radius is 0.2 / 0.75 ≈ 0.2667, to four places.
        Assert.Equal(0.2f / (0.5f * 1.5f), warp.imageEye.material.GetFloat("_radius"), 4);
        // The warp works on its own material object, so MakeupBigEye itself is left unedited.
        Assert.NotSame(warp.MakeupBigEye, warp.imageEye.material);
    }

    [Fact]
    public void CameraAndTrackerControl()
    {
        using var p = new Player();
        var tracker = Player.Main.trackerBridge.DalraVexTracker;
        p.Send("SwitchCamera", "BackFacing");
        Assert.Equal(0, tracker.currentDevice);
        p.Send("SwitchCamera", "FrontFacing");
        Assert.Equal(1, tracker.currentDevice);
        // An unknown camera name leaves the device as it was, while "0" is read as a device
        // number.
        p.Send("SwitchCamera", "abc");
        Assert.Equal(1, tracker.currentDevice);
        p.Send("SwitchCamera", "0");
        Assert.Equal(0, tracker.currentDevice);

        p.Send("StopTracker");
        p.Face("pose 0.1 0 0.5 0 0 0");
        p.Step(2);
        // While stopped, the new pose is not applied.
        Assert.Equal(0f, tracker.Translation.x);
        p.Send("StartTracker");
        p.Step();
        Assert.Equal(0.1f, tracker.Translation.x, 4);

        p.Send("setFieldOfView", "50");
        Assert.Equal(50f, Camera.main.fieldOfView);
        Assert.Equal(50f, tracker.VideoCamera.fieldOfView);
        p.Send("ScreenResolution", "1081x1921");
        // The odd requested sizes come out one larger: 1081 becomes 1082 and 1921 becomes 1922.
        Assert.Equal((1082, 1922), (Screen.width, Screen.height));
        p.Send("ScreenResolution", "0x1921");
        // A zero width is ignored, so the width stays 1082.
        Assert.Equal(1082, Screen.width);
        p.Send("trakerListener");
        Assert.False(tracker.ADs.activeSelf);

        p.Send("loadEmptyScene");
        p.Step();
        // Main is gone after one frame and back after three more, which starts the tracker a
        // second time.
        Assert.Null(GameObject.Find("Main"));
        p.Step(3);
        Assert.NotNull(GameObject.Find("Main"));
        Assert.Equal(2, p.Calls.Count(c => c == "OnTrackerStart()"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CameraOpensWithTheSettingsAndReopensOnSwitch()
    {
        using var p = new Player("pose 0 0 0.5 0 0 0\nfp2d 4 3 0.75 0.5\n", p =>
            p.Asset("DalraVexTracker", "Orientation=0\nIsMirrored=0\nDevice=0\nDefaultCameraWidth=1280\nDefaultCameraHeight=720\n"));
        var tracker = Player.Main.trackerBridge.DalraVexTracker;
        // The texture sizes 2048 and 1024 are the powers of two at or above 1280 and 720.
        Assert.Equal((1280, 720, 2048, 1024), (tracker.ImageWidth, tracker.ImageHeight, tracker.TexWidth, tracker.TexHeight));
        // On the 100-high video plane the 16:9 image is 177.8 wide: image x 0.75 is 44.4 right.
        Assert.Equal(-284.444f, GameObject.Find("Video").transform.lossyScale.x, 2);
        Assert.Equal(44.444f, GameObject.Find("EyebrowBone_7").transform.position.x, 2);
        Assert.Equal(0f, GameObject.Find("EyebrowBone_7").transform.position.y, 2);
        // Under a parent at half scale the quad is half as big about its centre, and so is the map.
        var half = new GameObject("Half").transform;
        half.localScale = new Vector3(0.5f, 0.5f, 1f);
        GameObject.Find("Video").transform.SetParent(half);
        p.Step(2);
        Assert.Equal(48.889f, GameObject.Find("EyebrowBone_7").transform.position.x, 2);
        Assert.Equal(-10.556f, GameObject.Find("EyebrowBone_7").transform.position.y, 2);

        var texture = tracker.CameraViewMaterial.GetTexture("_MainTex");
        p.Send("SwitchCamera", "abc");
        p.Step();
        // An unknown camera name must not reopen the camera, so the texture object stays the same.
        Assert.Same(texture, tracker.CameraViewMaterial.GetTexture("_MainTex"));
        p.Send("SwitchCamera", "FrontFacing");
        p.Step();
        // A real switch reopens the camera with a new texture of the same 2048 width.
        Assert.NotSame(texture, tracker.CameraViewMaterial.GetTexture("_MainTex"));
        Assert.Equal(2048, tracker.CameraViewMaterial.GetTexture("_MainTex").width);
    }

    [Fact]
    public void QuittingRevokesMakeupAndClearsTheCache()
    {
        using var p = new Player();
        var eyebrow = Player.Find<SkinnedMeshRenderer>("Eyebrow_TL");
        eyebrow.materials = new[] { new Material(Shader.Find("Sydania/Eyebrow")) };
        string cache = UnitySDKs.UnitySDK.unitysdk_persistentDataPath_cache;
        File.WriteAllText(cache + "/x.png", "x");
        // Quit must hide the eyebrow's makeup and delete the whole cache directory, including
        // files that were written into it.
        Application.Quit();
        Assert.True(Host.HasQuit);
        Assert.Equal("MakeupMaterial_hide", eyebrow.materials[0].name);
        Assert.False(Directory.Exists(cache));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FeaturePointRequestsArePairedAndOddEntryDropped()
    {
        using var p = new Player("pose 0 0 0.5 0 0 0\nfp2d 3 5 0.25 0.75\n");
        var bridge = Player.Main.trackerBridge;
        // The ids are read in pairs and the odd 9 is dropped, giving the one 2-D point (0.25,
        // 0.75).
        Assert.Equal(new[] { 0.25f, 0.75f }, bridge.GetFeaturePoints2D(new[] { 3, 5, 9 }));
        float[] both = bridge.GetFeaturePoints3D(new[] { 3, 5, 3, 6 });
        Assert.Equal(6, both.Length);
        // Two 3-D points give six floats. The third is the first point's z, which matches the
        // pose's 0.5.
        Assert.True(both[0] > both[3]);
        Assert.Equal(0.5f, both[2], 2);
    }
}
