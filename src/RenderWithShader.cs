/*
 * Applies the Custom/BlobShader material to the whole camera image as a post-process, including in
 * edit mode, and enables the camera's depth texture. The material is created in Awake and
 * destroyed with the component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderWithShader : MonoBehaviour
{
    private Material material;

    private void Awake()
    {
        material = new Material(Shader.Find("Custom/BlobShader"));
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }

	// Postprocess the image
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }

    private void OnDestroy()
    {
        DestroyImmediate(material);
    }

}
