/*
 * Draws a 3D model placed by a position, a rotation quaternion and a scale vector. LoadContent
 * loads the model, creates one shared BasicEffect on first use and caches the absolute bone
 * transforms. For each mesh, Draw either sets up the shared effect or uses the custom Shader's
 * effect. The shared effect gets default lighting, black fog over the last tenth of the camera's
 * far plane, the camera's view and projection, and an optional texture. The custom effect gets
 * World, View, Projection and ColorMap parameters. The world matrix is scale times rotation times
 * translation, and each part is rebuilt only when its source field differs from its cached copy.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Content;
using Reactor.Managers;
using Reactor.Rendering;
namespace Reactor.Objects
{
	public class BaseObject3D : BaseObject
	{
		/*
		 * Sub classes are probably going to want to override LoadContent, Update and Draw for custom loading and rendering behavior
		 */
		public Model baseMesh;
		public Texture2D texture;
		/// <summary>
		/// Static, so it is shared by all instances. Settings written by one object's Draw are
		/// still set when the next object draws. It is created on the first LoadContent from
		/// Render.g_GraphicsDevice, so that device must exist by then.
		/// </summary>
		public static BasicEffect RenderEffect;
		public Shader CustomEffect;
		public string asset;
		/// <summary>
		/// Holds one absolute transform per bone; Draw indexes it by each mesh's ParentBone.Index.
		/// </summary>
		public Matrix[] baseTransforms;


		public Quaternion rotation = Quaternion.Identity;
		public Vector3 scale = Vector3.One;

		private Quaternion cache_Rotation = Quaternion.Identity;
		private Matrix rotationMatrix = Matrix.Identity;
		/// <summary>
		/// Starts at zero while scale starts at one, so the first UpdateWorldMatrix call builds the
		/// scale matrix. The rotation and position caches start equal to their defaults, and their
		/// matrices are already identity to match.
		/// </summary>
		private Vector3 cache_Scale = Vector3.Zero;
		private Matrix scaleMatrix = Matrix.Identity;
		private Vector3 cache_Position = Vector3.Zero;
		private Matrix translationMatrix = Matrix.Identity;
		private Matrix worldMatrix = Matrix.Identity;

		public BaseObject3D()
		{
			
		}

		public BaseObject3D(string Asset)
		{
			this.asset = Asset;
		}
		
		public void LoadTexture(string Asset)
		{
			texture = ReactorContent.LoadTexture(Asset);
		}
		public override void LoadContent()
		{
			// LoadContent must run before Draw, because Draw reads baseMesh and baseTransforms.
			baseMesh    = ReactorContent.LoadModel(asset);
				if (RenderEffect == null)
				{
					RenderEffect = new BasicEffect(Render.g_GraphicsDevice);
					RenderEffect.EnableDefaultLighting();
				}

				baseTransforms = new Matrix[baseMesh.Bones.Count];
				baseMesh.CopyAbsoluteBoneTransformsTo(baseTransforms);
				base.LoadContent();
		}

		public void SetRenderEffect(Shader customEffect)
		{
			CustomEffect = customEffect;
		}

		public override void Update(float dt)
		{
			base.Update(dt);
		}

		public override void Draw()
		{
			foreach (ModelMesh mesh in baseMesh.Meshes)
			{
					if (CustomEffect == null)
					{
						RenderEffect.EnableDefaultLighting();

						RenderEffect.FogColor = Vector3.Zero;
						RenderEffect.FogEnabled = true;
						float farPlane = CameraManager.GetCamera().farPlane;
						// With a far plane of 1000, fog starts at 900 and is full at 1000.
						float fogStartValue = farPlane - (farPlane / 10.0f);
						RenderEffect.FogStart = fogStartValue;
						RenderEffect.FogEnd = CameraManager.GetCamera().farPlane;

						// The bone transform is applied first, placing the mesh within the model,
						// and then the object's world matrix places the model in the scene.
						RenderEffect.World = baseTransforms[mesh.ParentBone.Index] * WorldMatrix();
						RenderEffect.View = CameraManager.GetView();
						RenderEffect.Projection = CameraManager.GetProjection();

						if (texture != null)
						{
							RenderEffect.TextureEnabled = true;
							RenderEffect.Texture = texture;
						}
						else
						{
							RenderEffect.TextureEnabled = false;
						}

						foreach(ModelMeshPart meshPart in mesh.MeshParts)
						{
							// The effect is reassigned on every part each frame, because a part
							// may still hold an effect set by an earlier draw.
							meshPart.Effect = RenderEffect;
						}
					}
					else
					{
						foreach (ModelMeshPart meshPart in mesh.MeshParts)
						{
							meshPart.Effect = CustomEffect.shaderEffect;
							// The custom shader is expected to declare World, View, Projection and
							// ColorMap parameters.
							meshPart.Effect.Parameters["World"].SetValue(baseTransforms[mesh.ParentBone.Index]  * WorldMatrix());
							meshPart.Effect.Parameters["View"].SetValue(CameraManager.GetView());
							// This assignment also writes the projection into the shared
							// RenderEffect, so that effect must already exist.
							meshPart.Effect.Parameters["Projection"].SetValue(RenderEffect.Projection = CameraManager.GetProjection());
							meshPart.Effect.Parameters["ColorMap"].SetValue(texture);
						}

						
					}
					mesh.Draw();
			}
			base.Draw();
		}

		public Matrix RotationMatrix()
		{
			// The matrix is rebuilt only when the quaternion has changed since the last build.
			if (cache_Rotation != rotation)
			{
				Matrix.CreateFromQuaternion(ref rotation, out rotationMatrix);
				cache_Rotation = rotation;
			}
			return rotationMatrix;
		}

		public Matrix ScaleMatrix()
		{
			if (cache_Scale != scale)
			{
				Matrix.CreateScale(ref scale, out scaleMatrix);
				cache_Scale = scale;
			}
			return scaleMatrix;
		}

		public Matrix TranslationMatrix()
		{
			if (cache_Position != Position)
			{
				Matrix.CreateTranslation(ref Position, out translationMatrix);
				cache_Position = Position;
			}
			return translationMatrix;
		}

		public virtual Matrix WorldMatrix()
		{
			UpdateWorldMatrix();
			return worldMatrix;
		}

		/// <summary>
		/// Returns the last built matrix without calling UpdateWorldMatrix, so it may be stale
		/// until WorldMatrix() next runs.
		/// </summary>
		public virtual void WorldMatrix(ref Matrix world)
		{
			world = worldMatrix;
		}
        public void UpdateWorldMatrix()
        {
            // Checked before the matrix getters, since they update the caches; order is scale,
            // then rotate, then translate. The model's root bone is not part of it, because Draw
            // applies it through the absolute bone transforms.
            if (cache_Position != Position || cache_Scale != scale || cache_Rotation != rotation)
            {
                this.worldMatrix =
                    ScaleMatrix() *
                    RotationMatrix() *
                    TranslationMatrix();
                  
            }

        }

        #region Transformations
        public void SetPosition(Vector3 pos)
        {
            this.Position = pos;
        }
        public void SetPosition(float x, float y, float z)
        {
            this.Position = new Vector3(x,y,z);
        }

        public void Translate_Local(float x, float y, float z)
		{
			Translate_Local(new Vector3(x,y,z));
			

		}
		public void Translate_Local(Vector3 add)
		{	
			// Normalizes the stored rotation in place, then rotates the offset into world space.
			// For example, with a 90° turn about Y, an offset of (0,0,-1) moves the object along
			// -X.
			rotation.Normalize();
			Vector3 worldAdd = Vector3.Transform(add, rotation);
			Position += worldAdd;
		}

        public void SetRotation(Quaternion q)
        {
            this.rotation = q;
            this.rotation.Normalize();
            // Resets the cache to a zero quaternion, which no rotation equals, so the next
            // RotationMatrix call always rebuilds.
            this.cache_Rotation = new Quaternion();
        }

        public void SetRotation(Vector3 axis, float angle)
        {
            this.rotation = Quaternion.Normalize(Quaternion.CreateFromAxisAngle(axis, angle));
            // Does the same as SetRotation(Quaternion), but from an axis and an angle given in
            // radians.
            this.cache_Rotation = new Quaternion();
        }

		
		// Rotate in local space

		public void Rotate_Local(Vector3 axis, float angle)
		{
			// The axis is turned by the current rotation so it is expressed in the object's own
			// frame. The result is then composed with the current rotation, and SetRotation
			// normalizes it.
			Vector3 tempAxis = Vector3.Transform(axis, this.rotation);
            this.SetRotation(Quaternion.CreateFromAxisAngle(tempAxis, angle) * this.rotation);
		}

		// Rotate in world space
		public void Rotate_World(Vector3 axis, float angle)
		{
            // The axis is used as given in world space, and the result is normalized before it is
            // stored.
            this.SetRotation(Quaternion.Normalize(Quaternion.CreateFromAxisAngle(axis, angle) * this.rotation));
		}
		#endregion




	}
}
