/*
 * Plays a sprite-sheet flipbook on top of Sprite. LoadContent loads the texture once, then
 * FinalLoad reads a "key=value" text file that sits beside the asset. That file gives the frame
 * count, frames per row, row count and frame size, and FinalLoad also sets the frame interval, the
 * source and destination rectangles and a centred origin. Update adds up elapsed time, and once
 * the frame interval has passed it calls SetCurrentFrame. SetCurrentFrame walks along a row and
 * then down to the next row, and either wraps or holds once FrameCount is reached. The source
 * rectangle is then moved onto the current cell of the sheet. GetWidth and GetHeight cache the
 * scaled frame size in texWidth and texHeight.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reactor.Maths;
using Reactor.Content;


namespace Reactor
{
	namespace Objects
	{
		public class AnimatedSprite : Sprite
		{
			public int FPS;
			protected int FrameHeight;
			protected int FrameWidth;
			protected int CurrentFrame;
			protected int CurrentRow;
			protected float timeBetweenFrames;
			protected float timeSinceFrameChange;
			public bool isLooping = true;
			public bool IsPlaying = true;
			protected int FrameCount = 1;
			protected int FramesPerRow = 1;
			protected int RowCount = 1;
			/// <summary>
			/// The separator for "Key=Value" lines; each value is read from parts[1].
			/// </summary>
			static char[] split = { '=' };
			public bool randomizeLoop;

			#region "Sprite Creation"

			public AnimatedSprite()
			{}


			//Load from an asset containts       

			public void LoadAssetData(string asset)
			{
				using StreamReader rdr = new StreamReader(TitleContainer.OpenStream(asset));
				while (!rdr.EndOfStream)
				{
					string values = rdr.ReadLine();
					string[] parts = values.Split(split);
					// Keys are matched with Contains on the whole line, in this order, so a line
					// containing two keys only sets the first one matched. A line such as
					// "FrameWidth=64" sets FrameWidth to 64, and unknown lines are ignored.
					// int.Parse throws if the value part is missing or not numeric.
					if (values.Contains("TotalFrames"))
					{
						FrameCount = int.Parse(parts[1]);
					}
					else if (values.Contains("FramesPerRow"))
					{
						FramesPerRow = int.Parse(parts[1]);
					}
					else if (values.Contains("TotalRows"))
					{
						RowCount = int.Parse(parts[1]);
					}
					else if (values.Contains("FrameHeight"))
					{
						FrameHeight = int.Parse(parts[1]);
					}
					else if (values.Contains("FrameWidth"))
					{
						FrameWidth = int.Parse(parts[1]);
					}
				}
				rdr.Close();
			}

			public AnimatedSprite(string Asset, int baseFPS)
			{
				this.asset = Asset;
				FPS = baseFPS;
			}

			#endregion

			public override int GetWidth()
			{
                // Once texWidth is non-zero it is returned as is, so a later change to XScale does
                // not change the width. For example, FrameWidth 64 and XScale 2 cache 128.
                if (texWidth == 0)
                {
				    texWidth = (int)(FrameWidth * XScale);
                }
                return texWidth;
			}
			public override int GetHeight()
			{
	
                if (texHeight == 0)
                {
				    texHeight = (int)(FrameHeight * YScale);
                }
                return texHeight;
			}

			private void FinalLoad(bool loadForEditor)
			{
				//Load properties.
                if (loadForEditor)
                {
                    // For the editor, asset is a file path and its .tga extension is swapped for
                    // .txt. Otherwise the path is built as Content\ plus the asset name plus .txt.
                    this.LoadAssetData(asset.Replace(".tga", ".txt"));
                }
                else
                {
                    this.LoadAssetData("Content\\" + asset + ".txt");
                }
                // With FPS 24 the interval is about 0.0417 s. An FPS of 0 gives float infinity,
                // and Update then never advances a frame.
                timeBetweenFrames = 1.0f / FPS;
				
				CurrentFrame = 0;
				// If the data file gave no FrameWidth, the whole texture is treated as a single
				// frame, and FrameHeight is also taken from the texture.
				if (FrameWidth == 0)
				{
					FrameWidth = texture.Width;
					FrameHeight = texture.Height;
				}
				sourceRectangle = new Rectangle(0, 0, FrameWidth, FrameHeight);
				// GetWidth and GetHeight run here for the first time, which fills the texWidth and
				// texHeight caches from the frame size and scale.
				destRectangle = new Rectangle(0, 0, GetWidth(), GetHeight());
                Origin = new Vector2((FrameWidth / 2), (FrameHeight / 2));
			}

			public void LoadFromWindows(string fileLocation, GraphicsDevice device)
			{

			}
			
			//Load from regular content pipeline
			public override void LoadContent()
			{
				// The texture check makes loading happen only once. FinalLoad(false) chooses the
				// Content folder path.
				if (texture == null)
				{
                    texture = Reactor.Content.ReactorContent.LoadTexture(asset);
					FinalLoad(false);
                    BuildCollision();
				}
			}

			public void ResetAnim()
			{
				CurrentRow = 0;
				CurrentFrame = 0;
			}

			/// <summary>
			/// The parameter hides the FPS field, so only the interval changes and the FPS field
			/// keeps its old value.
			/// </summary>
			public void UpdateSpeed(float FPS)
			{
				timeBetweenFrames = (1.0f / FPS);
			}

            public override void Update(float dt)
            {

                timeSinceFrameChange += dt;
                // Time keeps adding up while IsPlaying is false, so a resumed animation advances
                // on its very next Update.
                if (timeSinceFrameChange > timeBetweenFrames && IsPlaying == true)
                {
                    SetCurrentFrame(CurrentFrame + 1);
                    // SetCurrentFrame wraps a finished loop back to the first frame.
                    bool hasLooped = (CurrentFrame == 0 && CurrentRow == 0);
                    if (CurrentFrame >= FramesPerRow)
                    {
                        CurrentRow++;
                        CurrentFrame = 0;

                        if (CurrentRow > RowCount)
                        {
                            hasLooped = true;
                            CurrentRow = 0;
                        }
                    }
                    if (randomizeLoop && hasLooped != false)
                    {
                        // A random value from RMath.GetRandom(0, 5) is subtracted, so the timer
                        // must climb back past the interval before the next frame shows. This adds
                        // a random pause after each completed loop.
                        timeSinceFrameChange = (-RMath.GetRandom(0, 5));
                    }
                    else
                    {
                        timeSinceFrameChange = 0;
                    }
                }

                // The source rectangle moves to the current cell. For example, with 64x32 frames,
                // frame 3 of row 1 starts at (192, 32).
                sourceRectangle.X = FrameWidth * CurrentFrame;
                sourceRectangle.Y = FrameHeight * CurrentRow;
                base.Update(dt);
            }

            /// <summary>
            /// Sets the current frame to the desierd value, this will flip book to the next rows/more if it doesn't fit
            /// </summary>
            /// <param name="newFrame"></param>
            public void SetCurrentFrame(int newFrame)
            {
                int oldRow = CurrentRow;
                int oldCurrentFrame = CurrentFrame;

                CurrentFrame = newFrame;
                if (CurrentFrame >= FramesPerRow)
                {
                    CurrentRow++;
                    CurrentFrame = 0;

                    // CurrentRow can reach RowCount before it is reset. The FrameCount check below
                    // usually catches the end of the sheet first.
                    if (CurrentRow > RowCount)
                    {
                        CurrentRow = 0;
                    }
                }

                // The frame's linear index decides the end of the animation. For example, with
                // FramesPerRow 4 and FrameCount 10, row 2 frame 2 gives 10, which is not below 10.
                // A looping sprite then goes back to (0,0); a non-looping one restores the
                // previous frame, so it holds on the last one.
                int totalFrame = (CurrentFrame + (CurrentRow * FramesPerRow));
                if (totalFrame >= FrameCount)
                {
                    if (isLooping)
                    {
                        CurrentFrame = 0;
                        CurrentRow = 0;
                    }
                    else
                    {
                        CurrentFrame = oldCurrentFrame;
                        CurrentRow = oldRow;
                    }
                }

                sourceRectangle.X = FrameWidth * CurrentFrame;
                sourceRectangle.Y = FrameHeight * CurrentRow;
            }

		}
	}
}
