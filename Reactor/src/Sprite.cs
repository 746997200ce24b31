/*
 * Draws a textured 2D object and tests it for collisions. LoadContent loads the texture once,
 * sizes both rectangles to it, centres Origin, and builds a Polygon hull shaped by collisionType.
 * Rectangular and Box types get four corners, and Spherical gets six points on a circle, unless
 * OverrideCollision supplied custom points. Update rebuilds the hull after a scale change and
 * moves its offset to the current position. CheckCollision chooses a test by type: a bounding box
 * followed by the polygon test, a radius distance, or a box alone. Draw scales the source
 * rectangle into destRectangle and renders it through Render.g_Render.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using Reactor.Rendering;
using Reactor.Content;

namespace Reactor
{
	namespace Objects
	{
		public class Sprite : BaseObject2D
		{
			/// <summary>
			/// A 1x1 black texture shared by all sprites. It is created on the first LoadContent
			/// and drawn by DrawSphereCollision.
			/// </summary>
			public static Texture2D blackTexture;
			public Texture2D texture;
			public Vector2 Origin = Vector2.Zero;
			public Color drawColor = Color.White;
			public bool collided;
			public string asset;
			public Collisiontype collisionType;
			public Rectangle sourceRectangle;
			public Rectangle destRectangle;
			public int texWidth;
			public int texHeight;
			public float XScale = 1.0f;
			public float YScale = 1.0f;
			/// <summary>
			/// The scales the hull was last built at; Update compares them with XScale and YScale.
			/// </summary>
			public float Cached_XScale = 1.0f;
			public float Cached_YScale = 1.0f;
			public int Grid_VisualOffsetX;
			public int Grid_VisualOffsetY;
            public bool bUseCustomCollision;
            private static Random rand = new Random();

            public Sprite()
            {
                // asset has no initializer, so it is null at this point and nothing is loaded
                // here. LoadContent must be called once asset has been set.
                if (!string.IsNullOrEmpty(asset))
                {
                    LoadContent();
                }
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="_asset">The texture asset for this sprite.</param>
            public Sprite(string _asset)
            {
                this.asset = _asset;
                // LoadContent is virtual, so an override runs here before the derived
                // constructor's body has set any of its own fields.
                LoadContent();
            }

			public override void LoadContent()
			{
                //Load a black texture
                if (Sprite.blackTexture == null)
                {
                    // Needs Render.g_GraphicsDevice to exist.
                    blackTexture = new Texture2D(Render.g_GraphicsDevice, 1, 1);
                    blackTexture.SetData<Color>(new Color[] { Color.Black });
                }
               
				if (texture == null)
				{
					texture = ReactorContent.LoadTexture(asset);
					// Both rectangles cover the whole texture. For example, a 64x48 texture gets
					// an origin of (32,24) from integer halves.
					sourceRectangle = destRectangle = new Rectangle(0, 0, texture.Width, texture.Height);
					texWidth = texture.Width; 
					texHeight = texture.Height;
					Origin.X = texWidth / 2; 
					Origin.Y = texHeight / 2;
                    BuildCollision();
				}

			}
            public virtual void OverrideCollision(List<Vector2> points)
            {
                bUseCustomCollision = true;
                // The old hull's points are cleared before it is replaced, so a hull must already
                // exist. bUseCustomCollision stops AdjustCollisionHull from overwriting these
                // points later.
                collisionHull.ResetPoints();
                collisionHull = new Polygon();
                foreach (Vector2 v in points)
                {
                    collisionHull.AddPoint(v);
                    
                }
                collisionHull.Create();
            }

            /// <summary>
            /// Generates the collision using the existing types of collision
            /// </summary>
            public virtual void BuildCollision()
            {
                // A new Polygon is made on each call, and AdjustCollisionHull fills it.
                collisionHull = new Polygon();
                AdjustCollisionHull();
            }

            public void AdjustCollisionHull()
            {
                if (!bUseCustomCollision)
                {
                    collisionHull.ResetPoints();

                    if (collisionType == Collisiontype.Rectangular || collisionType == Collisiontype.Box)
                    {
                        // For example, texWidth 64 and XScale 2 give xHalf 64, so the corners sit
                        // at ±64. The hull is centred on zero, and Update later shifts it by the
                        // sprite's position.
                        float xHalf = ((texWidth * XScale) / 2.0f);
                        float yHalf = ((texHeight * YScale) / 2.0f);
                        Cached_XScale = XScale;
                        Cached_YScale = YScale;
                        collisionHull.AddPoint(new Vector2(-xHalf, -yHalf));
                        collisionHull.AddPoint(new Vector2(-xHalf, yHalf));
                        collisionHull.AddPoint(new Vector2(xHalf, yHalf));
                        collisionHull.AddPoint(new Vector2(xHalf, -yHalf));

                        collisionHull.Create();
                    }
                    else if (collisionType == Collisiontype.Spherical)
                    {
                        
                        // GetWidth()/2 is integer division, so a width of 65 gives a radius of 32.
                        float rad = GetWidth() / 2;
                        for (int i = 0; i < 6; i++)
                        {
                            // π/3·i steps by 60°, so i from 0 to 5 gives six points. Using sin and
                            // -cos puts the first point at (0,-rad), and each coordinate is
                            // truncated to an int.
                            float tempRad = (float)((Math.PI / (180.0f / 60.0f)) * i);
                            Vector2 vecTemp = new Vector2((float)Math.Sin(tempRad), -(float)Math.Cos(tempRad));

                            vecTemp = vecTemp * rad;
                            collisionHull.AddPoint(new Vector2((int)vecTemp.X, (int)vecTemp.Y));
                        }
                        collisionHull.Create();
                    }
                }
            }

			public virtual int GetWidth()
			{
				return (int)(texWidth * XScale);
			}

			public virtual int GetHeight()
			{
				return (int)(texHeight * YScale);
			}

            public override void Update(float dt)
            {
                base.Update(dt);
                // A change of scale since the last build makes the hull fit the new size.
                if (XScale != Cached_XScale || YScale != Cached_YScale)
                {
                    AdjustCollisionHull();
                }
                //Update the position for collision checks
                if (collisionHull != null)
                {
                    // The hull points stay relative to the sprite, and the offset carries its
                    // world position.
                    collisionHull.Offset = (GetPosition());
                }
            }

            /// <summary>
            /// Stops this sprite from going past the edge of the screen
            /// </summary>
            public void ConstrainToScreen()
            {
                // Only the velocity component heading out of bounds is zeroed; the position is not
                // moved back. Origin is used as the half-size, and Render.VirtualWidth and
                // Render.VirtualHeight give the right and bottom edges.
                if (Position.X - Origin.X < 0.0f && Velocity.X < 0.0f)
                {
                    Velocity.X = 0;
                }
                if (Position.Y - Origin.Y < 0.0f && Velocity.Y < 0.0f)
                {
                    Velocity.Y = 0;
                }
                if (Position.X + Origin.X > Render.VirtualWidth && Velocity.X > 0.0f)
                {
                    Velocity.X = 0;
                }
                if (Position.Y + Origin.Y > Render.VirtualHeight && Velocity.Y > 0.0f)
                {
                    Velocity.Y = 0;
                }
            }

            public CollisionResult2D GetCollision(Sprite collider)
            {
                // Each sprite's X and Y velocity is passed to the hull test along with the two
                // hulls.
                return this.collisionHull.PolygonCollision(collider.collisionHull, new Vector2(Velocity.X, Velocity.Y), new Vector2(collider.Velocity.X, collider.Velocity.Y));
            }
            public bool BroadCollision(Sprite collider)
            {
                // Each size is halved with integer division before it becomes a float, so a width
                // of 33 gives 16.
                float myWidth = this.GetWidth() / 2;
                float myHeight = this.GetHeight() / 2;
                float otherWidth = collider.GetWidth() / 2;
                float otherHeight = collider.GetHeight() / 2;

                // For each axis, this Sprite must be contained between the
                // bounds of the Sprite passed in, in order for a Collision
                // to occur.

                if (Position.X + myWidth < collider.Position.X - otherWidth) { return false; }
                if (Position.X - myWidth > collider.Position.X + otherWidth) { return false; }
                if (Position.Y - myHeight > collider.Position.Y + otherHeight ) { return false; }
                if (Position.Y + myHeight < collider.Position.Y - otherHeight ) { return false; }
                // Boxes that only touch still count, because the comparisons are strict. For
                // example, X 0 with a half-width of 10 against X 20 with a half-width of 10 gives
                // 10 < 10, which is false, so this returns true.
                return true;
            }

            /// <summary>
            /// Determines if another Sprite object is intersecting
            /// with this Sprite object.
            /// </summary>
            /// <param name="collider">
            /// The other Sprite to compare against.
            /// </param>
            /// <returns>
            /// This sprite's position if the two sprites are
            /// colliding, or a zero vector if they are not colliding.
            /// </returns>
            public Vector2 CheckCollision(Sprite collider)
            {
                // If either sprite is Rectangular, the box test runs first and then the polygon
                // test. The Spherical branch checks only this sprite's type and uses only this
                // sprite's radius.
                if (collisionType == Collisiontype.Rectangular || collider.collisionType == Collisiontype.Rectangular)
                {
                    if (!BroadCollision(collider))
                    {
                        return Vector2.Zero;
                    }
                    else
                    {
                        // When the boxes overlap but the polygon test fails, control falls through
                        // to the zero vector at the end.
                        if (this.collisionHull.PolygonCollisionLowMemory(collider.collisionHull, new Vector2(Velocity.X, Velocity.Y), new Vector2(collider.Velocity.X, collider.Velocity.Y)))
                        {
                            return GetPosition();
                        }

                    }
                }
                else if (collisionType == Collisiontype.Spherical)
                {
                    float rad = GetWidth() / 2;
                    rad *= rad;
                    Vector3 dis = Position - collider.Position;
                    // Squared lengths are compared, and the Z difference is included. For example,
                    // width 40 gives a radius of 20, or 400 squared. An offset of (12,16,0) has a
                    // squared length of 400, which is not greater, so the sprites collide.
                    if (dis.LengthSquared() > rad)
                    {
                        return Vector2.Zero;
                    }
                    return GetPosition();
                }
                else
                {
                    // Any other combination, including Box with a non-Rectangular collider, uses
                    // the box test alone.
                    if (BroadCollision(collider))
                    {
                        return GetPosition();
                    }
                }
                return Vector2.Zero;
            }

			public virtual void UpdateDrawRect()
			{
				destRectangle.X = (int)Position.X;
				destRectangle.Y = (int)Position.Y;
				// The size comes from sourceRectangle, not the texture, so an animated sprite
				// draws just one frame scaled.
				destRectangle.Width = (int)(sourceRectangle.Width * XScale);
				destRectangle.Height = (int)(sourceRectangle.Height * YScale);
			}

			public override void Draw()
			{
				if (texture != null)
				{
					UpdateDrawRect();
                    // Origin is passed so the texture is centred on Position and rotated about
                    // that point.
                    Render.g_Render.Draw(texture,sourceRectangle, destRectangle, drawColor, Rotation, Origin, 
					0, false);
				}
				base.Draw();
			}

            public void DrawSphereCollision()
            {
                Vector2 debugPos = new Vector2(Position.X, Position.Y);
          
                float rad = GetWidth() / 2;
                for (int i = 0; i < 6; i++)
                {
                    float tempRad = (float)((Math.PI / (180.0f / 60.0f)) * i);
                    Vector2 vecTemp = new Vector2((float)Math.Sin(tempRad), -(float)Math.Cos(tempRad));

                    vecTemp = vecTemp * rad;

                    // Each of the six hexagon points used by the spherical hull gets a 5x5 black
                    // square with its top-left corner at the point. blackTexture must already have
                    // been created by LoadContent.
                    Rectangle posRect = new Rectangle((int)(debugPos.X  + vecTemp.X), (int)(debugPos.Y  + vecTemp.Y), 5, 5);
                    Render.g_Render.Draw(blackTexture, new Rectangle(0,0,1,1), posRect, false);
                }

            }
            
		}
	}
}
