/*
 * Draws a camera video texture as the background of a Unity camera. Init adds the component to the
 * camera and calls setup, which builds a material from a shader in Resources, registers a command
 * buffer before forward opaque rendering, and records a blit of the texture through that material.
 * Each frame, OnPreRender pushes the delegate's matrix into the material. Disabling clears the
 * recorded blit, and enabling records it again.
 */
using UnityEngine;
using UnityEngine.Rendering;

public delegate Matrix4x4 AffineTransformDelegate();

public class SlamARVideo : MonoBehaviour
{
	private const string shaderName = "RGBShader";

	private AffineTransformDelegate getAffineTransform;

	private Camera renderCamera;
	private Material material;
	private Texture texture;
	CommandBuffer commandBuffer;
	bool initFlag = false;
	bool commandFlag = false;

	public static SlamARVideo Init(Texture videoTexture, Camera renderCamera, AffineTransformDelegate affineTransformDelegate)
	{
        //获取摄像头 
		Camera targetCamera = (renderCamera == null ? Camera.main : renderCamera);
		
		// AddComponent runs OnEnable right away while initFlag is still false, so nothing is
		// recorded until setup calls OnEnable itself.
		var com = targetCamera.gameObject.AddComponent<SlamARVideo>();
		com.setup(videoTexture, targetCamera, affineTransformDelegate);
		return com;
	}

	void OnEnable()
	{
		if (initFlag)
		{
			// commandFlag keeps the blit from being recorded twice into the same buffer.
			if (!commandFlag)
			{
				// 使用commandBuffer绘制相机采集视频的贴图
				commandBuffer.Blit(texture, BuiltinRenderTextureType.CurrentActive, material);
				commandFlag = true;
			}
		}
	}

	void OnDisable()
	{
		commandBuffer.Clear();
		commandFlag = false;
	}
	
	public void setup(Texture videoTexture, Camera renderCamera, AffineTransformDelegate affineTransformDelegate)
	{
		this.texture = videoTexture;
        //摄像头
		this.renderCamera = renderCamera;
        //RGBShader：把视频图片绘制到背景的shader
		this.material = new Material(Resources.Load<Shader>(SlamARVideo.shaderName));
        this.commandBuffer = new CommandBuffer();

		if (affineTransformDelegate == null)
			this.getAffineTransform = this.dummyDelegate;
		else
			this.getAffineTransform = affineTransformDelegate;
        //遍历process时调用cb，相当于渲染场景的额外操作
        //这里的commandBuffer中绘制的是setup传进来的videoTexture
        this.renderCamera.AddCommandBuffer(CameraEvent.BeforeForwardOpaque, commandBuffer);
		
		initFlag = true;
		OnEnable();
	}

	void OnPreRender()
	{
		if (initFlag)
		{
            /*
             * set affine transform every frame, to make sure it will not affected by other.
             */
            //更新displayTransform矩阵
            this.material.SetMatrix("_DisplayTransform", this.getAffineTransform());
		}
	}

	void OnDestroy()
	{
		if (initFlag)
		{
			Destroy(this.material);
			this.renderCamera.RemoveCommandBuffer(CameraEvent.BeforeForwardOpaque, this.commandBuffer);
			initFlag = false;
		}
	}

	private Matrix4x4 dummyDelegate()
	{
		return Matrix4x4.identity;
	}
}
