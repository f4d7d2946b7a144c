using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using PastRoller;

namespace PastRoller.SceneEntities
{
[Serializable]
[EditorCreatedObject]
public class Water : SceneObject, IContentHost
{
    private Effect _effect;    
    /// <summary>
    /// Becomes true once the mesh vertices have been flattened, so the rewrite in Update runs only
    /// once.
    /// </summary>
    private bool setup = false;
    /// <summary>
    /// The water normal map
    /// </summary>
    private Texture2D _textureNormal;
    private TextureCube _textureEnv;

    // these are read from the file, do not use them, use the members with the first letter in UpperCase.
    private bool doubleSided = false;
    private bool sparkle = false;

    // since these are private, we can change their default values by just changing the declarations below
    private float transparency = 1f;
    private float bumpHeight = 0.5f;
    private float textureScaleX = 4f;
    private float textureScaleY = 4f;
    private float bumpSpeedX = 0f;
    private float bumpSpeedY = 0.05f;
    private float waterAmount = 0f;
    private float fresnelBias = 0.025f;
    private float fresnelPower = 1f;
    private float hdrMultiplier = 1f;
    private Vector3 deepWaterColor = Color.Black.ToVector3();
    private Vector3 shallowWaterColor = Color.SkyBlue.ToVector3();
    private Vector3 reflectionColor = Color.White.ToVector3();
    private float reflectionAmount = 0.5f;
    private float waveAmplitude = 0.5f;
    private float waveFrequency = 0.1f;

    #region Exposed Properties

    [EditorProperty(true, Description = "Double sided", ToolTipText = "Set the double sided")]
    public bool DoubleSided
    {
        get { return doubleSided; }
        set { doubleSided = value; }
    }

    [EditorProperty(true, Description = "Sparkle", ToolTipText = "Set the sparkle")]
    public bool Sparkle
    {
        get { return sparkle; }
        set { sparkle = value; }
    }  


    [EditorProperty(true, Description = "Transparency", ToolTipText = "Set the transparency"), EditorNumberPadOptions(2, 0, 1, 0.05f)]
    public float Transparency
    {
        get { return transparency; }
        set { transparency = value; }
    }

    [EditorProperty(true, Description = "Bump Height", ToolTipText = "Set the bump height"), EditorNumberPadOptions(2, 0, 2, 0.05f)]
    public float BumpHeight
    {
        get { return bumpHeight; }
        set { bumpHeight = value; }
    }

    [EditorProperty(true, Description = "Bump texture scale X", ToolTipText = "Set the bump texture scale X"), EditorNumberPadOptions(2, 0, 100, 0.01f)]
    public float TextureScaleX
    {
        get { return textureScaleX; }
        set { textureScaleX = value; }
    }

    [EditorProperty(true, Description = "Bump texture scale Y", ToolTipText = "Set the bump texture scale Y"), EditorNumberPadOptions(2, 0, 100, 0.01f)]
    public float TextureScaleY
    {
        get { return textureScaleY; }
        set { textureScaleY = value; }
    }

    [EditorProperty(true, Description = "Bump speed X", ToolTipText = "Set the bump speed X"), EditorNumberPadOptions(2, 0, 100, 0.01f)]
    public float BumpSpeedX
    {
        get { return bumpSpeedX; }
        set { bumpSpeedX = value; }
    }

    [EditorProperty(true, Description = "Bump speed Y", ToolTipText = "Set the bump speed Y"), EditorNumberPadOptions(2, 0, 100, 0.01f)]
    public float BumpSpeedY
    {
        get { return bumpSpeedY; }
        set { bumpSpeedY = value; }
    }

    [EditorProperty(true, Description = "Fresnel bias", ToolTipText = "Set the fresnel biass"), EditorNumberPadOptions(2, 0, 1, 0.05f)]
    public float FresnelBias
    {
        get { return fresnelBias; }
        set { fresnelBias = value; }
    }

    [EditorProperty(true, Description = "Fresnel Power", ToolTipText = "Set the fresnel power"), EditorNumberPadOptions(2, 0, 10, 0.1f)]
    public float FresnelPower
    {
        get { return fresnelPower; }
        set { fresnelPower = value; }
    }

    [EditorProperty(true, Description = "HDR Multiplier", ToolTipText = "Set the hdr multiplier"), EditorNumberPadOptions(2, 0, 100, 1)]
    public float HDRMultiplier
    {
        get { return hdrMultiplier; }
        set { hdrMultiplier = value; }
    }

    [EditorProperty(true, Description = "Deep water color", ToolTipText = "Set the deep water color", ControlType = ControlType.Color)]
    public Vector3 DeepWaterColor
    {
        get { return deepWaterColor; }
        set { deepWaterColor = value; }
    }

    [EditorProperty(true, Description = "Shallow water color", ToolTipText = "Set the shallow water color", ControlType = ControlType.Color)]
    public Vector3 ShallowWaterColor
    {
        get { return shallowWaterColor; }
        set { shallowWaterColor = value; }
    }

    [EditorProperty(true, Description = "Reflection color", ToolTipText = "Set the reflection color", ControlType = ControlType.Color)]
    public Vector3 ReflectionColor
    {
        get { return reflectionColor; }
        set { reflectionColor = value; }
    }

    [EditorProperty(true, Description = "Reflection amount", ToolTipText = "Set the reflection amount"), EditorNumberPadOptions(2, 0, 2, 0.1f)]
    public float ReflectionAmount
    {
        get { return reflectionAmount; }
        set { reflectionAmount = value; }
    }

    [EditorProperty(true, Description = "Water color amount", ToolTipText = "Set the water color amount"), EditorNumberPadOptions(2, 0, 2, 0.1f)]
    public float WaterAmount
    {
        get { return waterAmount; }
        set { waterAmount = value; }
    }

    [EditorProperty(true, Description = "Wave amplitude", ToolTipText = "Set the wave amplitude"), EditorNumberPadOptions(2, 0, 10, 0.1f)]
    public float WaveAmplitude
    {
        get { return waveAmplitude; }
        set { waveAmplitude = value; }
    }

    [EditorProperty(true, Description = "Wave frequency", ToolTipText = "Set the wave frequency"), EditorNumberPadOptions(2, 0, 1, 0.1f)]
    public float WaveFrequency
    {
        get { return waveFrequency; }
        set { waveFrequency = value; }
    }
    #endregion

    #region Lifecycle

    ~Water()
    {
        _effect = null;
        _textureNormal = null;
        _textureEnv = null;
    }

    /// <summary>
    /// Resources are freed only when removal comes from the object manager; removal from any other
    /// manager keeps them.
    /// </summary>
    public override void OnRemovedFromManager(IManagerService manager)
    {
        base.OnRemovedFromManager(manager);
        if (manager.ManagerType == typeof (IObjectManager))
        {
            // when the object manager is cleared (after a scene change-over), 
            // this object must release the resources it's holding onto
            _effect.Dispose();
            _effect = null;
            _textureNormal.Dispose();
            _textureNormal = null;
            _textureEnv.Dispose();
            _textureEnv = null;
        }
    }

    /// <summary>
    /// Visibility None keeps the standard renderer from also drawing the mesh, since
    /// RenderCustomPass draws it.
    /// </summary>
    protected override void Init(string name, bool infinitebounds)
    {
        base.Init(name, infinitebounds);
        // set our update and visibility types:
        // 1. we want updates every frame so we declare we are UpdateType.PerFrame
        // 2. we draw ourselves in the custom pass, so the renderer does not draw us (ObjectVisibility.None)
        UpdateType = UpdateType.PerFrame;
        Visibility = ObjectVisibility.None;

        ((PlayGameState)Application.GameState).PreLoad(this);
    }

    #endregion

    public override void Update(GameTime gametime)
    {
        base.Update(gametime);
        // Set again every frame so that later changes cannot make the renderer draw the mesh or
        // stop the per-frame updates.
        UpdateType = UpdateType.PerFrame;
        Visibility = ObjectVisibility.None;
        // The vertex rewrite waits until a mesh exists, since meshes may not be attached yet on
        // the first updates.
        if (!setup && RenderableMeshes.Count > 0)
        {

            VertexPositionNormalTextureBump[] data = new VertexPositionNormalTextureBump[RenderableMeshes[0].VertexCount];
            // Where this mesh's vertices start in the shared buffer, in bytes.
            int offset = RenderableMeshes[0].VertexStreamOffset + RenderableMeshes[0].VertexBase * RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride;

            // Fetch the vertex buffer (or one of them if there are more than one)
            // Copy the vertex buffer (can also be done without the temp buffer, just fetch it and move it to an IndexVertexData<T>
            RenderableMeshes[0].VertexBuffer.GetData<VertexPositionNormalTextureBump>(
                            offset,
                            data,
                            0,
                            RenderableMeshes[0].VertexCount,
                            RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride);

            for (int i = 0, length = data.Length; i < length; i++)
            {
                // Casting truncates to whole units, so the grid snaps to integers: a vertex at
                // (12.7, 3.2) becomes (12, 0, 3).
                int x = (int)data[i].Position.X;
                int y = (int)data[i].Position.Y;
                // The mesh's X and Y become the X and Z of a flat plane at height zero.
                data[i].Position = new Vector3(x, 0, y);
                // One texture repeat covers 30 world units, so x = 12 gives u = 0.4.
                data[i].TextureCoordinate.X = x / 30.0f;
                data[i].TextureCoordinate.Y = y / 30.0f;
            }

            // The vertices are written back where they were read in the shared buffer, so every
            // object using this mesh sees the flattened plane.
            RenderableMeshes[0].VertexBuffer.SetData(
                            offset,
                            data,
                            0,
                            data.Length,
                            RenderableMeshes[0].VertexBuffer.VertexDeclaration.VertexStride);


            setup = true;
        }
    }

    public override void RenderCustomPass(ISceneState scenestate)
    {
        // Nothing is drawn until LoadContent has supplied the effect and both textures.
        if ((_effect != null) && _textureNormal != null && _textureEnv != null)
        {
            _effect.Parameters["normalMap"].SetValue(_textureNormal);
            _effect.Parameters["cubeMap"].SetValue(_textureEnv);
            // Total game time drives the wave and bump motion in the shader; bumpSpeed scales it.
            _effect.Parameters["time"].SetValue((float)scenestate.GameTime.TotalGameTime.TotalSeconds);

            // this moves the vertices in the shader to the world space they are supposed to be in
            _effect.Parameters["wvp"].SetValue(World*scenestate.ViewProjection);
            _effect.Parameters["world"].SetValue(World);
            _effect.Parameters["worldView"].SetValue(World * scenestate.View);
            // The inverse view carries the camera position into the shader for reflection and
            // fresnel.
            _effect.Parameters["viewI"].SetValue(Matrix.Invert(scenestate.View));

            // these are parameters which can be edited by artists at runtime to get different effects (they can be set to constant or off by default and never touched too)
            _effect.Parameters["sparkle"].SetValue(sparkle);
            _effect.Parameters["transparency"].SetValue(transparency);
            _effect.Parameters["bumpHeight"].SetValue(bumpHeight);
            _effect.Parameters["textureScale"].SetValue(new Vector2(textureScaleX, textureScaleY));
            _effect.Parameters["bumpSpeed"].SetValue(new Vector2(bumpSpeedX, bumpSpeedY));
            _effect.Parameters["fresnelBias"].SetValue(fresnelBias);
            _effect.Parameters["fresnelPower"].SetValue(fresnelPower);
            _effect.Parameters["hdrMultiplier"].SetValue(hdrMultiplier);
            // The colours are widened to Vector4 with alpha set to 1; transparency is passed to
            // the shader separately.
            _effect.Parameters["deepColor"].SetValue(new Vector4(deepWaterColor, 1));
            _effect.Parameters["shallowColor"].SetValue(new Vector4(shallowWaterColor, 1));
            _effect.Parameters["reflectionColor"].SetValue(new Vector4(reflectionColor, 1));
            _effect.Parameters["reflectionAmount"].SetValue(reflectionAmount);
            _effect.Parameters["waterAmount"].SetValue(waterAmount);
            _effect.Parameters["waveAmp"].SetValue(waveAmplitude);
            _effect.Parameters["waveFreq"].SetValue(waveFrequency);
            // set the first 8 samplers to wrap with anisotropic filtering
            for (int i = 0; i < 8; ++i)
            {
                // max quality filtering
                Application.Graphics.GraphicsDevice.SamplerStates[i] = SamplerState.AnisotropicWrap;
            }
            // The rasterizer state is saved so that turning culling off for double-sided water can
            // be undone after drawing.
            RasterizerState original = Application.Graphics.GraphicsDevice.RasterizerState;

            if (doubleSided == true)
            {
                Application.Graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            }

            // set the buffers before rendering all passes
            Application.Graphics.GraphicsDevice.SetVertexBuffer(RenderableMeshes[0].VertexBuffer);
            // Both buffers are bound once, before the pass loop, and every pass draws the same
            // mesh.
            Application.Graphics.GraphicsDevice.Indices = RenderableMeshes[0].IndexBuffer;

            // traverse the number of passes in this effect
            for (int i = 0; i < _effect.CurrentTechnique.Passes.Count; ++i)
            {
                _effect.CurrentTechnique.Passes[i].Apply();

                // tell the Gpu to draw with buffers setup above
                Application.Graphics.GraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    RenderableMeshes[0].VertexBuffer.VertexCount,
                    0,
                    RenderableMeshes[0].PrimitiveCount);
            }

            // Restored only when it was changed, so the device is left as this method found it.
            if (doubleSided == true)
            {
                Application.Graphics.GraphicsDevice.RasterizerState = original;
            }
        }
    }

    #region Content Pipeline
    public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
    {
        // this method is called from the outside to make this object load all the content it uses

        if (_effect == null || _textureNormal == null || _textureEnv == null)
        {
            // Loads only when something is missing, so calling this again does not reload loaded
            // content.
            _effect = manager.Load<Effect>("Effects/XNAOcean");
            _textureNormal = manager.Load<Texture2D>("Textures/waves2");
            // load the CubeMap
            _textureEnv = manager.Load<TextureCube>("Textures/Level_" + ((PlayGameState)Application.GameState).Level + "/" + "cubeMapWater");
        }
    }

    public void UnloadContent(IContentCatalogue catalogue)
    {
        // this really is optional if you are not worried about minimizing your memory footprint of content. All games
        // content will be purged (at application shutdown) with the ContentManager above is unloaded. You only need
        // to do this when you are overflowing your available memory, and must remove unused content at timely intervals
        // like at change-over from one scene to another (need they might not be the same level).
    }
    #endregion

    #region Serialization

    /// <summary>
    /// Tells this object to custom-serialize any created fields. In this case,
    /// we will store our water settings to the <paramref name="info"/> object.
    /// </summary>
    /// <param name="info">zero or more state fields we want to serialize. If a parent default
    /// is present (like the name or the world transform, it is still visible).</param>
    /// <param name="c">defines where the root <paramref name="info"/> came from. Every node will have some identifier,
    /// which is either its editor associated id, or it #runtime unique id</param>
    public override void GetObjectData(SerializationInfo info, StreamingContext c)
    {
        // These keys must match the names read back in SetObjectData, or saved values are lost.
        base.GetObjectData(info, c);
        info.AddValue("DoubleSided", doubleSided);
        info.AddValue("Sparkle", sparkle);
        info.AddValue("Transparency", transparency);
        info.AddValue("BumpHeight", bumpHeight);
        info.AddValue("TextureScaleX", textureScaleX);
        info.AddValue("TextureScaleY", textureScaleY);
        info.AddValue("BumpSpeedX", bumpSpeedX);
        info.AddValue("BumpSpeedY", bumpSpeedY);
        info.AddValue("FresnelBias", fresnelBias);
        info.AddValue("FresnelPower", fresnelPower);
        info.AddValue("HDRMultiplier", hdrMultiplier);
        info.AddValue("DeepWaterColor", deepWaterColor);
        info.AddValue("ShallowWaterColor", shallowWaterColor);
        info.AddValue("ReflectionColor", reflectionColor);
        info.AddValue("ReflectionAmount", reflectionAmount);
        info.AddValue("WaterAmount", waterAmount);
        info.AddValue("WaveAmplitude", waveAmplitude);
        info.AddValue("WaveFrequency", waveFrequency);
    }

    /// <summary>
    /// Tells this object to custom-deserialize any created fields. In this case,
    /// we will get our water settings out of the <paramref name="info"/> object.
    /// </summary>
    /// <param name="info">zero or more state fields we will deserialize. If a parent default
    /// is present (like the name or the world transform, it is still visible).</param>
    /// <param name="c">defines where the root <paramref name="info"/> came from. Every node will have some identifier,
    /// which is either its editor associated id, or it #runtime unique id</param>
    public override void SetObjectData(SerializationInfo info, StreamingContext c)
    {
        base.SetObjectData(info, c);
        // Each field keeps its declared default when its key is absent from the saved data.
        SerializationHelper.DeserializeField(ref doubleSided, info, "DoubleSided", true);
        SerializationHelper.DeserializeField(ref sparkle, info, "Sparkle", true);
        SerializationHelper.DeserializeField(ref transparency, info, "Transparency", true);
        SerializationHelper.DeserializeField(ref bumpHeight, info, "BumpHeight", true);
        SerializationHelper.DeserializeField(ref textureScaleX, info, "TextureScaleX", true);
        SerializationHelper.DeserializeField(ref textureScaleY, info, "TextureScaleY", true);
        SerializationHelper.DeserializeField(ref bumpSpeedX, info, "BumpSpeedX", true);
        SerializationHelper.DeserializeField(ref bumpSpeedY, info, "BumpSpeedY", true);
        SerializationHelper.DeserializeField(ref fresnelBias, info, "FresnelBias", true);
        SerializationHelper.DeserializeField(ref fresnelPower, info, "FresnelPower", true);
        SerializationHelper.DeserializeField(ref hdrMultiplier, info, "HDRMultiplier", true);
        SerializationHelper.DeserializeField(ref deepWaterColor, info, "DeepWaterColor", true);
        SerializationHelper.DeserializeField(ref shallowWaterColor, info, "ShallowWaterColor", true);
        SerializationHelper.DeserializeField(ref reflectionColor, info, "ReflectionColor", true);
        SerializationHelper.DeserializeField(ref reflectionAmount, info, "ReflectionAmount", true);
        SerializationHelper.DeserializeField(ref waterAmount, info, "WaterAmount", true);
        SerializationHelper.DeserializeField(ref waveAmplitude, info, "WaveAmplitude", true);
        SerializationHelper.DeserializeField(ref waveFrequency, info, "WaveFrequency", true);            
    }

    #endregion
}
}
