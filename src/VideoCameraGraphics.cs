/*
 * Copies each rendered camera image unchanged from source to destination.
 */
using UnityEngine;


public class VideoCameraGraphics : MonoBehaviour
{
    void Start()
    {
    }

    void OnRenderImage(RenderTexture s, RenderTexture d)
    {
        Graphics.Blit(s, d);
    }

}
