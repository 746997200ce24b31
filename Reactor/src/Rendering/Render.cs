/*
 * Owns the graphics device setup and the two off-screen targets that each frame is drawn into. The
 * constructor puts itself in the static g_Render and picks a backbuffer and target size by
 * platform: 800×480 for the phone, 1280×720 for Xbox and 1600×960 otherwise. Game code lays out
 * sprites and text in a 1600×960 virtual space, and Draw, DrawString and DrawStringBorder turn
 * that space into real pixels using cached ratios. A frame draws 3D into one target and 2D into
 * the other, returns to the backbuffer with StopRenderTarget, and then DrawFinal composites the 2D
 * image over the 3D one. Update turns the number of DrawFinal calls into a frames-per-second
 * value.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reactor.Objects;
using Reactor.Content;

#endregion

namespace Reactor.Rendering
{
    public class Render
    {
        #region Variables
        // Device Manager
        public static TargetPlatform g_TargetPlatform = TargetPlatform.Invalid;
        public static GraphicsDevice g_GraphicsDevice;
        public static GraphicsDeviceManager g_GraphicsManager;
        /// <summary>
        /// Set by the constructor, so other code (for example the HUD) reaches the renderer through
        /// Render.g_Render. Building a second Render replaces it.
        /// </summary>
        public static Render g_Render;

        public SpriteFont debugFont;
        /// <summary>
        /// The area of the backbuffer that DrawFinal stretches both targets over. SetDrawArea can
        /// change it without resizing the targets.
        /// </summary>
        public Rectangle targetRectangle = Rectangle.Empty;
        /// <summary>
        /// Layout coordinates are written against this size, and the scale getters divide by it.
        /// </summary>
        public static int VirtualWidth = 1600;
        public static int VirtualHeight = 960;
        /// <summary>
        /// A single SpriteBatch is shared by StartBatch/EndBatch, the draw methods and DrawFinal,
        /// so DrawFinal must not be called while a batch is still open.
        /// </summary>
        SpriteBatch batch;

        /// <summary>
        /// Receives all 2D drawing and is composited last, on top of the 3D target.
        /// </summary>
        public RenderTarget2D final2DTarget;
        RenderTarget2D final3DTarget;

        // Throw up a green outline to indicate title safe area
        Sprite TitleSafeArea;
        // Caliberation image for bounding box
        Sprite CalibrationImage;

        /// <summary>
        /// The real pixel size of the targets and backbuffer. The scale getters divide it by the
        /// virtual size.
        /// </summary>
        int CustomHeight = 480;
        int CustomWidth = 800;

        /// <summary>
        /// -1 means the value is not computed yet. The getters fill these lazily and
        /// SetCustomResolution puts them back to -1.
        /// </summary>
        float calcWidthOffset = -1;
        float calcHeightOffset = -1;
        float calcMinScale = -1;
        float calcMaxScale = -1;
        /// <summary>
        /// Integer layer depths are divided by this, so 0 to 100 maps onto SpriteBatch's 0 to 1
        /// range; for example, 50 becomes 0.5.
        /// </summary>
        float max2DDepth = 100f;

        /// <summary>
        /// Counts Draw calls since the last DrawFinal, which resets it.
        /// </summary>
        int draw2DCount = 0;
        /// <summary>
        /// elapsedTime collects seconds, frameCount counts DrawFinal calls and frameRate holds the
        /// last full second's count.
        /// </summary>
        float elapsedTime = 0f;
        int frameCount = 0;
        int frameRate = 0;
        #endregion

        /// <summary>
        /// The static fields are assigned before the platform check, so g_Render and the device
        /// references are already replaced even when the constructor throws. In every branch the 3D
        /// target gets the device's depth-stencil format so 3D drawing can use depth testing, while
        /// the 2D target is made without one.
        /// </summary>
        public Render(ref GraphicsDeviceManager manager, GraphicsDevice device,  TargetPlatform platform)
        {
            // Assign static reference
            g_Render = this;
            g_TargetPlatform = platform;
            // Assign Device members
            g_GraphicsDevice = device;
            g_GraphicsManager = manager;

           
            // throw error if platform is not set correctly
            if (g_TargetPlatform == TargetPlatform.Invalid)
            {
                throw new Exception("Invalid Platform Specified.  You must specify your platform in Program.cs before creating a game instance.");
            }

            batch = new SpriteBatch(g_GraphicsDevice);

            // Only the phone branch forces full screen.
            if (g_TargetPlatform == TargetPlatform.WP7)
            {
                CustomWidth = 800;
                CustomHeight = 480;
                targetRectangle = new Rectangle(0, 0, CustomWidth, CustomHeight);
                final2DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight);
                final3DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight, false, SurfaceFormat.Color, g_GraphicsDevice.PresentationParameters.DepthStencilFormat);

                g_GraphicsManager.IsFullScreen = true;
                g_GraphicsManager.PreferredBackBufferWidth = CustomWidth;
                g_GraphicsManager.PreferredBackBufferHeight = CustomHeight;
            }
            else if (g_TargetPlatform == TargetPlatform.Xbox)
            {
                CustomWidth = 1280;
                CustomHeight = 720;
                targetRectangle = new Rectangle(0, 0, CustomWidth, CustomHeight);
                final2DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight);
                final3DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight, false, SurfaceFormat.Color, g_GraphicsDevice.PresentationParameters.DepthStencilFormat);
                g_GraphicsManager.PreferredBackBufferWidth = CustomWidth;
                g_GraphicsManager.PreferredBackBufferHeight = CustomHeight;
            }
            else
            {
                CustomWidth = 1600;
                CustomHeight = 960;
                targetRectangle = new Rectangle(0, 0, CustomWidth, CustomHeight);
                final2DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight);
                final3DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight, false, SurfaceFormat.Color, g_GraphicsDevice.PresentationParameters.DepthStencilFormat);
                g_GraphicsManager.PreferredBackBufferWidth = CustomWidth;
                g_GraphicsManager.PreferredBackBufferHeight = CustomHeight;
            }

            // Commits the preferred backbuffer size and full-screen flag set above.
            g_GraphicsManager.ApplyChanges();
        }

        #region Draw Targets
        public void SetDrawArea(Rectangle drawRect)
        {
            targetRectangle = drawRect;
        }

        public Rectangle GetDrawArea()
        {
            return targetRectangle;
        }

        /// <summary>
        /// Note: This method will apply changes and the final target will have these dimensions
        /// </summary>
        public void SetCustomResolution(int width, int height)
        {
            // Switching to Custom makes Draw rescale even on a platform that drew unscaled before.
            g_TargetPlatform = TargetPlatform.Custom;
            CustomHeight = height;
            CustomWidth = width;

            // Recalculate scales for the new resolution
            calcWidthOffset = -1;
            calcHeightOffset = -1;
            calcMinScale = -1;
            calcMaxScale = -1;
            
            // Resets the draw area to the full new size, which discards any earlier SetDrawArea
            // value.
            targetRectangle = new Rectangle(0, 0, CustomWidth, CustomHeight);
          
            // The old targets are disposed before being replaced so their GPU memory is released.
            final2DTarget.Dispose();
            final3DTarget.Dispose();
            final2DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight);
            final3DTarget = new RenderTarget2D(g_GraphicsDevice, CustomWidth, CustomHeight, false, SurfaceFormat.Color, g_GraphicsDevice.PresentationParameters.DepthStencilFormat);

            g_GraphicsManager.PreferredBackBufferWidth = CustomWidth;
            g_GraphicsManager.PreferredBackBufferHeight = CustomHeight;
            g_GraphicsManager.ApplyChanges();
        }

        /// <summary>
        /// Takes effect right away through ApplyChanges.
        /// </summary>
        public void SetFullscreen(bool value)
        {
            g_GraphicsManager.IsFullScreen = value;
            g_GraphicsManager.ApplyChanges();
        }
        #endregion

        public void LoadContent()
        {
            debugFont = ReactorContent.LoadFont("ReactorContent/Fonts/Debug");
        }

        #region Render Targets
        public void ClearFrame(Color color)
        {
            g_GraphicsDevice.Clear(color);
        }

        public void Start2DRenderTarget()
        {
            g_GraphicsDevice.SetRenderTarget(final2DTarget);
            g_GraphicsDevice.Clear(Color.Black);
        }

        /// <summary>
        /// SpriteBatch changes the rasterizer, blend and depth states when it begins. This puts
        /// back back-face culling, opaque blending and depth testing so 3D geometry drawn after 2D
        /// batches renders correctly.
        /// </summary>
        public void Start3DRenderTarget()
        {
            g_GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            g_GraphicsDevice.BlendState = BlendState.Opaque;
            g_GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            g_GraphicsDevice.SetRenderTarget(final3DTarget);
            g_GraphicsDevice.Clear(Color.Black);
        }

        /// <summary>
        /// Setting null sends drawing back to the backbuffer. This must happen before DrawFinal,
        /// because a target cannot be sampled while it is bound.
        /// </summary>
        public void StopRenderTarget()
        {
            g_GraphicsDevice.SetRenderTarget(null);
        }
        #endregion

        public void DrawCalibration()
        {
            CalibrationImage.Draw();
        }

        public void DrawTitleSafeArea()
        {
            TitleSafeArea.Draw();
        }
        #region Sprite Render
        /// <summary>
        /// Immediate mode draws each sprite when it is submitted, in call order. Only Alpha and
        /// Additive begin the batch; any other mode leaves it not begun.
        /// </summary>
        public void StartBatch(RenderMode renderMode)
        {
            SpriteSortMode sortMode = SpriteSortMode.Immediate;

            if (renderMode == RenderMode.Alpha) 
            {
                batch.Begin(sortMode, BlendState.AlphaBlend);
            }
            else if (renderMode == RenderMode.Additive) 
            {
                batch.Begin(sortMode, BlendState.Additive);
            }
        }

        public void EndBatch()
        {
            batch.End();
        }

        /// <summary>
        /// The ratio of real to virtual width, computed once and cached. For example, Xbox gives
        /// 1280 / 1600 = 0.8.
        /// </summary>
        public float GetWidthOffset()
        {
            if (calcWidthOffset < 0) calcWidthOffset = CustomWidth / (float)VirtualWidth;
            return calcWidthOffset;
        }

        /// <summary>
        /// Xbox gives 720 / 960 = 0.75.
        /// </summary>
        public float GetHeightOffset()
        {
            if (calcHeightOffset < 0) calcHeightOffset = CustomHeight / (float)VirtualHeight;
            return calcHeightOffset;
        }

        /// <summary>
        /// Takes the smaller ratio so scaled content fits on both axes; on Xbox that is min(0.8,
        /// 0.75) = 0.75.
        /// </summary>
        public float GetMinScale()
        {
            if (calcMinScale < 0)
            {
                // Return the lowest scale necessary
                float minValue = GetWidthOffset();
                if (minValue > GetHeightOffset()) minValue = GetHeightOffset();

                calcMinScale = minValue;
            }
            return calcMinScale;
        }

        /// <summary>
        /// Takes the larger ratio; on Xbox that is 0.8.
        /// </summary>
        public float GetMaxScale()
        { 
            if (calcMaxScale < 0)
            { 
                // Return the highest scale necessary
                float maxValue = GetWidthOffset();
                if (maxValue < GetHeightOffset()) maxValue = GetHeightOffset();
                calcMaxScale = maxValue;

            }
            return calcMaxScale;
        }

        /// <summary>
        /// Uses white tint, no rotation, zero origin and layer 0.
        /// </summary>
        public void Draw(Texture2D image, Rectangle srcRect, Rectangle destRect, bool bRespectAspectRatio)
        {
            Draw(image, srcRect, destRect, Color.White, 0, Vector2.Zero, 0, bRespectAspectRatio);
        }

        /// <summary>
        /// Only the phone, Xbox and Custom platforms are rescaled. Other platforms draw destRect
        /// unchanged, which matches the 1600×960 targets they create.
        /// </summary>
        public void Draw(Texture2D image, Rectangle srcRect, Rectangle destRect, Color color, float rotation, Vector2 origin, int layerDepth, bool bRespectAspectRatio)
        {
            draw2DCount++;
            Rectangle drawRectangle = destRect;

            // The phone, Xbox and custom resolutions are all rescaled here from the 1600x960
            // virtual space to the target size.
            if (g_TargetPlatform == TargetPlatform.WP7 || g_TargetPlatform == TargetPlatform.Xbox || g_TargetPlatform == TargetPlatform.Custom)
            {
                float drawPivotX = 0;
                // With aspect ratio kept, one uniform scale is used, plus a left shift of
                // one-eighth of the unused width. On Xbox the shift is (1280 − 1280 × 0.75) ×
                // 0.125 = 40, so a rectangle at X 100 with width 200 becomes X 40 + 75 = 115 with
                // width 150, and Y is multiplied by 0.75.
                if (bRespectAspectRatio)
                {
                    drawPivotX = (CustomWidth - (CustomWidth * GetMinScale()));
                    drawPivotX *= 0.125f;

                    drawRectangle.X = (int)drawPivotX + (int)(drawRectangle.X * GetMinScale());
                    drawRectangle.Y = (int)(drawRectangle.Y * GetMinScale());

                    drawRectangle.Width = (int)(drawRectangle.Width * GetMinScale());
                    drawRectangle.Height = (int)(drawRectangle.Height * GetMinScale());
                }
                else
                {

                    // drawPivotX stays 0 here, so this is a plain stretch on each axis: X and
                    // width by 0.8, Y and height by 0.75 on Xbox.
                    drawRectangle.X = (int)drawPivotX + (int)(drawRectangle.X * GetWidthOffset());
                    drawRectangle.Y = (int)(drawRectangle.Y * GetHeightOffset());

                    drawRectangle.Width = (int)(drawRectangle.Width * GetWidthOffset());
                    drawRectangle.Height = (int)(drawRectangle.Height * GetHeightOffset());
                }
            }

            //If you use LayerDepth, you have to use SpriteSortMode.FrontToBack.
            batch.Draw(image, drawRectangle, srcRect, color, rotation, origin, SpriteEffects.None, layerDepth / max2DDepth);
        }

        /// <summary>
        /// Uses no rotation, zero origin and scale 1.
        /// </summary>
        public void DrawString(string text, SpriteFont font, Vector2 position, Color color)
        {
            DrawString(text, font, position, color, 0f, Vector2.Zero, 1f);
        }

        /// <summary>
        /// Position is scaled on each axis, but glyph size uses the min scale so text keeps its
        /// shape. On Xbox (400, 100) becomes (320, 75) and scale 1 becomes 0.75. The origin is
        /// passed unscaled because SpriteBatch applies it in the font's own pixels before scaling.
        /// </summary>
        public void DrawString(string text, SpriteFont font, Vector2 position, Color color, float rotation, Vector2 origin, float scale)
        {
            Vector2 drawPosition = position;
            drawPosition.X = (int)(position.X * GetWidthOffset());
            drawPosition.Y = (int)(position.Y * GetHeightOffset());
        
            batch.DrawString(font, text, drawPosition, color, rotation, origin, scale*GetMinScale(), SpriteEffects.None, 0);
        }

        public void DrawStringBorder(string text, SpriteFont font, Vector2 position, Color color, float rotation, Vector2 origin, float scale, float borderSize, Color BackColor)
        {
            //Render the text in quite a hacky manner - by rendering it 9 times - once in each direction
            //and then once in the right color on top of the result. 
            //It offsets each rendering by one pixel, resulting in an outline.

            Vector2 drawPosition = position;

            // borderSize is added after the position is scaled, so it is an offset in target
            // pixels, not in virtual units.
            float drawScale = scale * GetMinScale();

            drawPosition.X = (int)(drawPosition.X * GetWidthOffset());
            drawPosition.Y = (int)(drawPosition.Y * GetHeightOffset());
            
            // The back-colour copies walk a 3×3 grid around the scaled position. They go down the
            // left column from (−b, −b), up the middle column from (0, b) to (0, −b), and then
            // down the right column to (b, b). That makes nine copies, including the centre.
            drawPosition.X = drawPosition.X - borderSize; drawPosition.Y = drawPosition.Y - borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.X = drawPosition.X + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y - borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y - borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.X = drawPosition.X + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            drawPosition.Y = drawPosition.Y + borderSize;
            batch.DrawString(font, text, drawPosition, BackColor, rotation, origin, drawScale, SpriteEffects.None, 0);

            // The top copy goes through DrawString with the original virtual position. It gets the
            // same scaling, so it lands at the centre of the grid.
            DrawString(text, font, position, color, rotation, origin, scale);
        }
        #endregion
        #region Update 2d
        /// <summary>
        /// Once more than a second has built up, frameRate takes the number of DrawFinal calls in
        /// that window. Subtracting 1 rather than zeroing keeps the leftover time, so 1.02 s leaves
        /// 0.02 s toward the next window.
        /// </summary>
        public void Update(float dt)
        {
            elapsedTime += dt;
            if (elapsedTime > 1.0f)
            {
                elapsedTime -= 1.0f;
                frameRate = frameCount;
                frameCount = 0;
            }
        }

        /// <summary>
        /// Must run after StopRenderTarget. The 3D image is drawn first with the default
        /// SpriteBatch settings, and then the 2D image is alpha-blended on top. Both are stretched
        /// to targetRectangle.
        /// </summary>
        public void DrawFinal()
        {
            frameCount++;

            g_GraphicsDevice.Clear(Color.Black);

            // Render 3D source to device
            batch.Begin();
            batch.Draw(final3DTarget, targetRectangle, Color.White);
            batch.End();

            // Render 2D source to device
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            batch.Draw(final2DTarget, targetRectangle, Color.White);
            batch.End();

            draw2DCount = 0;
        }

        #endregion


    }
}
