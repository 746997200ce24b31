/*
 * Implements a player's base turret. It loads its sprites up front, moves an aiming icon with a
 * gamepad (or with a simple AI in attract mode), and fires missiles through
 * StellarGame.FireMissile. Each frame, Update runs the pooled text callouts first. For a live
 * player it then applies powerup timing, runs either RunAI or RunTouch (both call
 * RunFireConditions once to advance the shot timer, heat and overheat), and syncs the glow,
 * overlay and destroyed sprites to the live gun and base. Draw and DrawAdditive layer those
 * sprites, the powerup icons, the hit-point readout and the callouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Reactor;
using Reactor.Audio;
using Reactor.Framework;
using Reactor.Input;
using Reactor.Objects;
using Reactor.Rendering;
using Reactor.Framework.ClassicGame;

namespace StellarAttack.Actors
{
	public class Player : ClassicPlayer
	{
		/// <summary>
		/// Heat limit in seconds: when continuousFireTime exceeds it, the gun overheats. It also
		/// scales the overheat overlay's alpha.
		/// </summary>
		private static float MaxFireTime = 5.0f;

		/// <summary>
		/// Gun glow brightness, clamped to 0..1. Fire sets it to 1, it then settles near 0.85, and
		/// it drains while overheated or dead.
		/// </summary>
		public float playerGunAdditiveIntensity = 1.0f;

		/// <summary>
		/// Per-wave counters cleared in Reset; AddPoints bumps the kill count.
		/// </summary>
		public int KillsThisWave = 0;
		public int ShotsFired = 0;
	
		public Sprite TargetIcon;
		public AnimatedSprite playerGun;
		private AnimatedSprite playerSteam;
		private AnimatedSprite playerSteam2;
		private Sprite playerBaseShadow;
		private Sprite playerBasePipes;
		private Sprite playerBase;
		private Sprite playerBaseOverheat;
		private Sprite playerGunAdditive;
		private Sprite playerBaseDestroyed;
		private Sprite playerGunDestroyed;
		private Sprite playerGunOverheatLight;
		private Sprite ScreenIconChain;
		private Sprite ScreenIconRapidFire;

		/// <summary>
		/// Minimum seconds between shots that RunFireConditions allows.
		/// </summary>
		public float FireRate = 0.45f;
		public float AIFireRate = 0.45f;

		/// <summary>
		/// Seconds of overheat lockout left; while positive, RunFireConditions returns false and
		/// Fire returns early.
		/// </summary>
		public float OverheatRecoveryTime = 0.0f;
		/// <summary>
		/// Remaining powerup shots; Fire spends one of each per shot while they are above zero.
		/// </summary>
		public int ChainAttackBullets = 0;
		public int RapidFireBullets = 0;
		/// <summary>
		/// Extra shot-timer seconds per real second during rapid fire. With 2.0 the timer runs at
		/// 3x, so the 0.45 s FireRate is met after 0.15 s.
		/// </summary>
		public float RapidFireMultiple = 2.0f;

		private bool bShowTextAnnouncement = false;
		private float timeTextShown = 0.0f;

		/// <summary>
		/// Active callouts, in queue order; finished ones go back to the pool for reuse.
		/// </summary>
		List<TextAnnouncement> TextCallouts = new List<TextAnnouncement>();
		FreeList<TextAnnouncement> TextAnnouncementPool = new FreeList<TextAnnouncement>();

		/// <summary>
		/// Point the aiming icon is eased toward, both for unassigned players and for the AI.
		/// </summary>
		Vector3 goalTargetPosition = new Vector3(800, 400, 0);

	    /// <summary>
	    /// Brightness of the gun's overheat light; Update lowers it 0.25 per second.
	    /// </summary>
	    private float flashRedTime = 0;
		private float timeSinceRedFlash = 0;

		/// <summary>
		/// Seconds since the last shot; the constructor starts it at a random negative value.
		/// </summary>
		private float timeSinceFire = 0;

		/// <summary>
		/// Heat accumulator compared against MaxFireTime.
		/// </summary>
		private float continuousFireTime = 0;

		/// <summary>
		/// Kept between frames, so RunAI can clear the flag on the previous target when it picks a
		/// new one.
		/// </summary>
		private BaseFloater closestTarget = null;

		/// <summary>
		/// One-based player number, used for the name, colour and readout.
		/// </summary>
		private int playerNumber = -1;
		

		/// <summary>
		/// Loads every sprite, sets 10 starting hit points, and derives the name and colour from
		/// the player number.
		/// </summary>
		public Player( PlayerIndex _playerIndex)
		{
			StartingHitPoints = 10;

			TargetIcon = new Sprite("Player/TargetIcon");
			TargetIcon.LoadContent();
			TargetIcon.SetPosition(Render.VirtualWidth / 2, Render.VirtualWidth / 2, 0);

			// rand.Next(0,300) yields 0..299, so the first shot is delayed by up to 2.99 s,
			// staggering players.
			this.timeSinceFire = -rand.Next(0,300) * 0.01f;
			
			
			// PlayerIndex is zero-based; adding one makes PlayerIndex.One player 1, named "Player
			// 1".
			playerNumber = (int)_playerIndex;
			playerNumber++;

			playerBaseShadow = new Sprite("Player/BaseShipShadow");
			playerBaseShadow.LoadContent();

			playerBasePipes = new Sprite("Player/BaseShipPipes");
			playerBasePipes.LoadContent();

			playerBase = new Sprite("Player/BaseShip");
			playerBase.LoadContent();

			playerBaseDestroyed = new Sprite("Player/BaseShipDestroyed");
			playerBaseDestroyed.LoadContent();

			playerGunDestroyed = new Sprite("Player/BaseShipGunDestroyed");
			playerGunDestroyed.LoadContent();

			// Six-point outline passed to OverrideCollision: 400 wide at y=80, narrowing to 80
			// wide at y=-80.
			List<Vector2> collisionVertices = new List<Vector2>();
			collisionVertices.Add(new Vector2(200, 80));
			collisionVertices.Add(new Vector2(-200, 80));
			collisionVertices.Add(new Vector2(-80, -15));
			collisionVertices.Add(new Vector2(-40, -80));
			collisionVertices.Add(new Vector2(40, -80));
			collisionVertices.Add(new Vector2(80, -15));
			playerBase.OverrideCollision(collisionVertices);

			playerBaseOverheat = new Sprite("Player/BaseShipOverheat");
			playerBaseOverheat.LoadContent();

			// Gun and steam animations play once; the overheat branch in RunFireConditions
			// restarts them with ResetAnim.
			playerGun = new AnimatedSprite("Player/BaseShipGunAnim", 21);
			playerGun.isLooping = false;
			playerGun.LoadContent();

			playerSteam = new AnimatedSprite("Player/BaseShipSteam", 30);
			playerSteam.isLooping = false;
			playerSteam.LoadContent();
			playerSteam.XScale = 4;
			playerSteam.YScale = 4;

			playerSteam2 = new AnimatedSprite("Player/BaseShipSteam2", 21);
			playerSteam2.isLooping = false;
			playerSteam2.LoadContent();
			playerSteam2.XScale = 2.5f;
			playerSteam2.YScale = 2.5f;


			playerGunAdditive = new Sprite("Player/BaseShipGunAdditive");
			playerGunAdditive.LoadContent();

			PlayerName = "Player " + playerNumber;

			playerGunOverheatLight = new Sprite("Player/BaseShipGunOverheatLight");
			playerGunOverheatLight.LoadContent();


			ScreenIconChain = new Sprite("Player/ScreenIconChain");
			ScreenIconChain.LoadContent();

			ScreenIconRapidFire = new Sprite("Player/ScreenIconRapidFire");
			ScreenIconRapidFire.LoadContent();

			// Only players 1-4 get a colour here; any other number keeps the base class value.
			if (playerNumber == 1)
			{
				PlayerDrawColor = new Color(128, 0, 128);
			}
			else if (playerNumber == 2)
			{
				PlayerDrawColor = new Color(0, 64, 128);
			}
			else if (playerNumber == 3)
			{
				PlayerDrawColor = new Color(128, 0, 0);
			}
			else if (playerNumber == 4)
			{
				PlayerDrawColor = new Color(128, 96, 0);
			}

			// The current colour tints the gun glow in Update, and the aiming icon gets the same
			// colour.
			CurrentPlayerDrawColor = PlayerDrawColor;
			TargetIcon.drawColor = PlayerDrawColor;
		}

		/// <summary>
		/// Clears powerup, overheat, glow and per-wave counters before the base reset.
		/// </summary>
		public override void Reset()
		{
			ChainAttackBullets = 0;
			RapidFireBullets = 0;
			OverheatRecoveryTime = 0;
			playerGunAdditiveIntensity = 1.0f;
			KillsThisWave = 0;
			ShotsFired = 0;
			base.Reset();
		}

		/// <summary>
		/// Callout i only updates once callout i-1 has lived 0.2 s, so three callouts queued
		/// together start 0.2 s apart. The second loop runs backwards so that RemoveAt does not
		/// shift entries not yet checked.
		/// </summary>
		public void RunAnnouncer(float dt)
		{
			int len = TextCallouts.Count();
					
			for (int i = 0; i < len; i++)
			{
				if (i - 1 >= 0 && TextCallouts[i - 1].timeAlive < 0.2f)
				{
					break;
				}
				
				TextCallouts[i].Update(dt);
			}
			
			for (int i = len - 1; i >= 0; i--)
			{
				if (TextCallouts[i].bIsVisible == false)
				{
					TextAnnouncementPool.Insert(TextCallouts[i]);
					TextCallouts.RemoveAt(i);
				}
			}
		}


        /// <summary>
        /// Reuses a pooled callout, placed at the player's position in the player's colour, and
        /// appends it so it waits behind earlier ones.
        /// </summary>
        public void AnnounceText(string text)
        {
			TextAnnouncement t = TextAnnouncementPool.Get();
			t.Load(text, GetPosition(), this.PlayerDrawColor);
            TextCallouts.Add(t);
        }



		/// <summary>
		/// Sets the overheat light's brightness; at the 0.25 per second decay, a value of 0.5 fades
		/// out in 2 s.
		/// </summary>
		public void FlashRed(float time)
		{
			flashRedTime = time;
		}


		
		public override void TakeDamage(int amount)
		{
			FlashRed(0.5f);
			base.TakeDamage(amount);
		}

		/// <summary>
		/// Only the base sprite, with its overridden outline, is tested for hits.
		/// </summary>
		public Vector2 CheckCollision(Sprite ob)
		{
			return (playerBase.CheckCollision(ob));
		}


		public override void LoadContent()
		{
			base.LoadContent();

		}

		/// <summary>
		/// Moves the sprites that share the player's origin; the overlay, destroyed parts and icons
		/// get positions copied in Update or DrawAdditive instead.
		/// </summary>
		public override void SetPosition(Vector2 position)
		{
			playerBaseShadow.SetPosition(position);
			playerBasePipes.SetPosition(position);
			playerBase.SetPosition(position);
			playerGun.SetPosition(position);
			playerSteam.SetPosition(position);
			playerSteam2.SetPosition(position);
			playerGunAdditive.SetPosition(position);
			playerGunOverheatLight.SetPosition(position);

			base.SetPosition(position);
		}

		/// <summary>
		/// Called before RunAI/RunTouch in Update, so the bonus time is already in the timer when
		/// the fire check runs.
		/// </summary>
		public void RunPowerups(float dt)
		{
			if (RapidFireBullets > 0)
			{
				timeSinceFire += RapidFireMultiple * dt;
			}
		}

		/// <summary>
		/// Advances the shot timer, heat and overheat once per frame, and returns whether a shot
		/// may be fired now. Heat cools at 10 per second only once no shot has been fired for 1.2 ×
		/// FireRate (0.54 s); otherwise it grows with time. Firing at every 0.45 s chance keeps the
		/// timer under 0.54 s, so about 5 s of steady fire overheats the gun.
		/// </summary>
		public bool RunFireConditions(float dt)
		{
			timeSinceFire += dt;

			if (timeSinceFire > FireRate * 1.2f && OverheatRecoveryTime <= 0)
			{
				if (continuousFireTime > 0)
				{
					continuousFireTime -= 10.0f * dt;
				}
				else if (continuousFireTime < 0)
				{
					continuousFireTime = 0;
				}
			}
			else if (OverheatRecoveryTime <= 0)
			{
				continuousFireTime += dt;
			}

			// During lockout, heat falls 2 per second from 4.9, reaching about -1.1 after 3 s; the
			// cooling branch then resets it to 0.
			if (OverheatRecoveryTime > 0)
			{
				OverheatRecoveryTime -= dt;
				continuousFireTime -= dt*2;

				RunOverheatCycle(dt);
			}
			else if (continuousFireTime > MaxFireTime)
			{
				// Overheat starts: a 3 s lockout, heat set just under the limit so the overlay
				// stays bright, a flash, a rumble, and the steam animations restarted and turned
				// to match the gun.
				OverheatRecoveryTime = 3.0f;
				continuousFireTime = 4.9f;

				FlashRed(0.5f);

				Rumble(3.0f);

				playerGun.ResetAnim();
				playerSteam.ResetAnim();
				playerSteam2.ResetAnim();

				playerSteam.Rotation = playerGun.Rotation;
				playerSteam2.Rotation = playerGun.Rotation;	
				
			}

			if (timeSinceFire < FireRate)
			{
				return false;
			}

			if (OverheatRecoveryTime > 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Re-flashes the overheat light every second of lockout. The counter keeps its leftover
		/// value between overheats.
		/// </summary>
		public void RunOverheatCycle(float dt)
		{
			timeSinceRedFlash += dt;

			if (timeSinceRedFlash > 1.0f)
			{
				FlashRed(0.5f);
				timeSinceRedFlash = 0;
			}
		}

		public override void Update(float dt)
		{
			RunAnnouncer(dt);

			// A dead player's glow keeps fading here, since the clamp below only runs while alive.
			if (bIsAlive == false && playerGunAdditiveIntensity > 0)
			{
				playerGunAdditiveIntensity -= dt;
			}

			if (bIsAlive)
			{
				TargetIcon.Rotation += dt;
				// Wraps the icon's spin once it passes 2π.
				if (TargetIcon.Rotation > Math.PI * 2)
				{
					TargetIcon.Rotation = 0;
				}

				RunPowerups(dt);

				if (classicGame.bAttractMode)
				{
					RunAI(dt);
				}
				else
				{
					// With no controller assigned, the icon drifts to 500 units above the base;
					// Lerp by dt*3 covers about 5% of the gap per frame at 60 fps.
					if (PlayerAssigned == false)
					{
						goalTargetPosition = new Vector3(Position.X, Position.Y - 500, 0);
						TargetIcon.SetPosition(MathHelper.Lerp(TargetIcon.Position.X, goalTargetPosition.X, dt * 3), MathHelper.Lerp(TargetIcon.Position.Y, goalTargetPosition.Y, dt * 3), 0);
						playerGun.LookAt(TargetIcon.Position.X, TargetIcon.Position.Y);
					}

					// TimeAlive only advances outside attract mode.
					TimeAlive += dt;

					RunTouch(dt);
				}


				// The glow falls toward 0.85 from above and rises toward it from below, at 1 per
				// second. After a shot sets it to 1, it settles near 0.85 within about 0.15 s.
				// Overheat drains it at 4 per second.
				if (playerGunAdditiveIntensity >= 0.85f && OverheatRecoveryTime <= 0)
				{
					playerGunAdditiveIntensity -= dt;
				}

				if (playerGunAdditiveIntensity <= 0.85f && OverheatRecoveryTime <= 0 && bIsAlive)
				{
					playerGunAdditiveIntensity += dt;
				}

				if (OverheatRecoveryTime > 0)
				{
					playerGunAdditiveIntensity -= dt * 4;
				}

				if (playerGunAdditiveIntensity < 0)
				{
					playerGunAdditiveIntensity = 0;
				}
				else if (playerGunAdditiveIntensity > 1)
				{
					playerGunAdditiveIntensity = 1;
				}


				// Overlay alpha is heat over the limit; for example, heat 4.9 gives 0.98.
				float ohFade = continuousFireTime / MaxFireTime;
				playerBaseOverheat.drawColor = new Color(ohFade, ohFade, ohFade, ohFade);

				playerSteam.Update(dt);
				playerSteam2.Update(dt);

				playerBase.Update(dt);
				playerBaseOverheat.Position = playerBase.Position;

				playerGun.Update(dt);

				playerGunAdditive.Rotation = playerGun.Rotation;

				playerGunOverheatLight.Position = playerGun.Position;
				playerGunOverheatLight.Rotation = playerGun.Rotation;

				if (flashRedTime > 0)
				{
					flashRedTime -= dt * 0.25f;
				}
				playerGunOverheatLight.drawColor = new Color(flashRedTime, flashRedTime, flashRedTime, flashRedTime);

				// The destroyed sprites track the live ones, so they appear in place on death.
				playerGunDestroyed.Position = playerGun.Position;
				playerGunDestroyed.Rotation = playerGun.Rotation;
				playerGunDestroyed.Update(dt);

				playerBaseDestroyed.Position = playerBase.Position;
				playerBaseDestroyed.Update(dt);


				TargetIcon.ConstrainToScreen();
				TargetIcon.Update(dt);

				// The icon is kept on screen and never goes below Y 820.
				if (TargetIcon.Position.Y > 820)
				{
					TargetIcon.Position.Y = 820;
				}

				// Velocity decays by 15% per frame, so the icon stops soon after stick input ends.
				TargetIcon.Velocity *= 0.85f;
			}

			// Runs even when dead, so the glow fade stays visible.
			playerGunAdditive.drawColor = this.CurrentPlayerDrawColor * playerGunAdditiveIntensity;
			playerGunAdditive.Update(dt);

			base.Update(dt);
		}


		/// <summary>
		/// Runs only outside attract mode. The fire conditions are evaluated before the controller
		/// check, so timers and heat advance even for an unassigned player.
		/// </summary>
		public void RunTouch(float dt)
		{
			bool bCanFire = RunFireConditions(dt);

			Touch.GetTouchResponse();

			if (PlayerAssigned)
			{
			
				GamePadState gamePadState = GamePad.GetState(ControllerIndex);

				// Vibration strength is capped at 1 while the remaining rumble time counts down,
				// and goes back to zero once the time runs out.
				if (rumbleTime > 0)
				{
					float rumble = rumbleTime;
					if (rumble > 1.0f)
					{
						rumble = 1.0f;
					}
					GamePad.SetVibration(ControllerIndex, rumble, rumble);
					rumbleTime -= dt;
					if (rumbleTime <= 0)
					{
						SetRumble(0.0f);
					}
				}

				// Full stick adds 112.5 units of velocity per frame, or 225 with a shoulder button
				// held. Each axis uses whichever stick is deflected further.
				float dpadSpeed = 150.0f;

				if (gamePadState.Buttons.LeftShoulder == ButtonState.Pressed || gamePadState.Buttons.RightShoulder == ButtonState.Pressed)
				{
					dpadSpeed *= 2;
				}

				float joyY = gamePadState.ThumbSticks.Left.Y;
				if (Math.Abs(gamePadState.ThumbSticks.Right.Y) > Math.Abs(joyY))
				{
					joyY = gamePadState.ThumbSticks.Right.Y;
				}

				float joyX = gamePadState.ThumbSticks.Left.X;
				if (Math.Abs(gamePadState.ThumbSticks.Right.X) > Math.Abs(joyX))
				{
					joyX = gamePadState.ThumbSticks.Right.X;
				}

				// Y is subtracted because pushing the stick up gives a positive value, while
				// screen Y grows downward.
				TargetIcon.Velocity.Y -= joyY * dpadSpeed * 0.75f;
				TargetIcon.Velocity.X += joyX * dpadSpeed * 0.75f;

				playerGun.LookAt(TargetIcon.Position.X, TargetIcon.Position.Y);

				// Each velocity axis is clamped to ±2500.
				float maxVelocity = 2500.0f;

				if (TargetIcon.Velocity.Y > maxVelocity)
				{
					TargetIcon.Velocity.Y = maxVelocity;
				}
				else if (TargetIcon.Velocity.Y < -maxVelocity)
				{
					TargetIcon.Velocity.Y = -maxVelocity;
				}

				if (TargetIcon.Velocity.X > maxVelocity)
				{
					TargetIcon.Velocity.X = maxVelocity;
				}
				else if (TargetIcon.Velocity.X < -maxVelocity)
				{
					TargetIcon.Velocity.X = -maxVelocity;
				}

				// Any face button or either trigger fires, but only when RunFireConditions allowed
				// it this frame.
				if (gamePadState.Buttons.A == ButtonState.Pressed || gamePadState.Buttons.B == ButtonState.Pressed ||
					gamePadState.Buttons.X == ButtonState.Pressed || gamePadState.Buttons.Y == ButtonState.Pressed ||
					gamePadState.Triggers.Right > 0 || gamePadState.Triggers.Left > 0)
				{
					if (bCanFire)
					{
						Fire(TargetIcon.Position.X, TargetIcon.Position.Y);
					}
				}
			}
		}



		/// <summary>
		/// Each awarded score counts as one kill this wave and gives a short rumble.
		/// </summary>
		public override void AddPoints(int points)
		{
			KillsThisWave++;
			Rumble(0.4f);
			base.AddPoints(points);
		}

		/// <summary>
		/// Ignored during lockout. The muzzle point is the gun direction scaled to length 100 and
		/// added to the base position; for example, direction (0.6, 0.8) puts it 60 units right and
		/// 80 units down (positive Y) from the base.
		/// </summary>
		public void Fire(float TargetX, float TargetY)
		{
			if (OverheatRecoveryTime > 0)
			{
				return;
			}

			playerGunAdditiveIntensity = 1.0f;
			ShotsFired++;
			if (RapidFireBullets > 0)
			{
				RapidFireBullets--;
			}

			if (ChainAttackBullets > 0)
			{
				ChainAttackBullets--;
			}

			Vector2 fireVector = playerGun.Get2DRotation();

			fireVector.Normalize();
			fireVector *= 100;

			fireVector.X += playerBase.Position.X;
			fireVector.Y += playerBase.Position.Y;

			((StellarGame)classicGame.mainGame).FireMissile(fireVector.X, fireVector.Y, TargetX, TargetY, this);

			Rumble(0.2f);

			// Resetting the timer makes RunFireConditions refuse the next shot until FireRate has
			// passed.
			timeSinceFire = 0;
		}

		/// <summary>
		/// Picks the nearest floater by squared distance; the first one checked always replaces
		/// last frame's target. The boss is considered only when no target has ever been set.
		/// Targets are used only within a squared distance of 800000 (about 894 units). The icon
		/// aims 1.5 s ahead of the target's velocity, offset 30 units per player index. The AI
		/// fires when the icon is within 100 units of that aim point and heat is below 4, short of
		/// the overheat limit.
		/// </summary>
		public void RunAI(float dt)
		{
			bool bCanFire = RunFireConditions(dt);

			float closestDistance = float.MaxValue;
			foreach (BaseFloater floater in ((StellarGame)classicGame.mainGame).activeFloaters)
			{
				Vector3 relativeDistance = floater.Position - playerBase.Position;
				float distance = relativeDistance.LengthSquared();

				if (distance < closestDistance)
				{
					if (closestTarget != null)
					{
						closestTarget.bIsAITargeted = false;
					}

					closestTarget = floater;
					closestDistance = distance;
				}
			}

			StellarGame game = (StellarGame)classicGame.mainGame;
			if (closestTarget == null && game.bBossLevel && game.levelStarted) 
			{
				BaseFloater boss = game.CurrentBoss;
				if (boss.bIsVisible)
				{
					Vector3 relativeBossDistance = boss.Position - playerBase.Position;
					float bossDistance = relativeBossDistance.LengthSquared();
					if (bossDistance < closestDistance)
					{
						this.closestTarget = boss;
						closestDistance = bossDistance;
					}
				}
			}
			
			if (closestTarget != null && closestDistance < 800000)
			{
				goalTargetPosition.X = closestTarget.Position.X + closestTarget.Velocity.X * 1.5f + ((int)playerIndex * 30);
				goalTargetPosition.Y = closestTarget.Position.Y + closestTarget.Velocity.Y * 1.5f + ((int)playerIndex * 30);
				TargetIcon.SetPosition(MathHelper.Lerp(TargetIcon.Position.X, goalTargetPosition.X, dt * 3), MathHelper.Lerp(TargetIcon.Position.Y, goalTargetPosition.Y, dt * 3), 0);

				playerGun.LookAt(TargetIcon.Position.X, TargetIcon.Position.Y);

				Vector3 temp = goalTargetPosition - TargetIcon.Position;
				float len = temp.Length();
				if (bCanFire && len < 100 && continuousFireTime < 4)
				{
					closestTarget.bIsAITargeted = true;
					Fire(TargetIcon.Position.X, TargetIcon.Position.Y);
				}
				else
				{
					closestTarget.bIsAITargeted = false;
				}
			}
		}

		/// <summary>
		/// Draw order puts the shadow under the base, then the overheat overlay, the steam, and the
		/// gun on top.
		/// </summary>
		public override void Draw()
		{
			playerBaseShadow.Draw();

			if (bIsAlive)
			{
				playerBase.Draw();
			}
			else
			{
				playerBaseDestroyed.Draw();
			}
			playerBaseOverheat.Draw();
			playerSteam2.Draw();

			if (bIsAlive)
			{
				playerGun.Draw();
				playerGunOverheatLight.Draw();
			}
			else
			{
				playerGunDestroyed.Draw();
			}

			base.Draw();
		}


		/// <summary>
		/// Compares alive state before and after the base check, so the four explosions fire only
		/// on the frame of death.
		/// </summary>
		public override void CheckDeathConditions(float dt)
		{
			bool bWasAlive = bIsAlive;

			base.CheckDeathConditions(dt);

			if (bIsAlive == false)
			{
				if (bWasAlive)
				{
					for (int i = 0; i < 4; i++)
					{
						Explode();
					}
				}
			}
		}


		
		/// <summary>
		/// Spawns one explosion offset 0-99 units in X and Y from the player position.
		/// </summary>
		public void Explode()
		{
			int x = rand.Next(0, 100);
			int y = rand.Next(0, 100);

			Vector3 originalPosition = Position;
			originalPosition.X += x;
			originalPosition.Y += y;

			Managers.ParticleManager.SpawnEnemyExplosion(originalPosition, null, false, false);
		}


		public override void DrawAdditive()
		{
			base.DrawAdditive();

			// The aiming icon shows only for a controller-driven player; the glow also shows in
			// attract mode.
			if (PlayerAssigned || classicGame.bAttractMode)
			{
				playerGunAdditive.Draw();					
			}

			if (PlayerAssigned && classicGame.bAttractMode == false)
			{
				TargetIcon.Draw();
			}

			if (bIsAlive)
			{
				Vector2 offsetVector = Vector2.Zero;
				Vector2 drawPosition = Vector2.Zero;

				// Powerup icons are placed by subtracting fixed offsets from the gun position, for
				// example 105 left and 28 up for the chain icon.
				if (this.ChainAttackBullets > 0)
				{
					drawPosition.X = playerGun.Position.X;
					drawPosition.Y = playerGun.Position.Y;

					offsetVector.X = 105;
					offsetVector.Y = 28;

					drawPosition -= offsetVector;
					ScreenIconChain.SetPosition(drawPosition);
					ScreenIconChain.Draw();
				}

				if (this.RapidFireBullets > 0)
				{
					drawPosition.X = playerGun.Position.X;
					drawPosition.Y = playerGun.Position.Y;

					offsetVector.X = 125;
					offsetVector.Y = -19;

					drawPosition -= offsetVector;
					ScreenIconRapidFire.SetPosition(drawPosition);
					ScreenIconRapidFire.Draw();
				}

				// The hit-point text is red at 3 or below, gold at 4-6 and green otherwise. It is
				// centred 130 units right of and 7 units below the base, using half its measured
				// size as the origin.
				string drawString = HitPoints.ToString();
				Color drawStringColor = Color.DarkGreen;
				if (HitPoints <= 3)
				{
					drawStringColor = Color.DarkRed;
				}
				else if (HitPoints <= 6)
				{
					drawStringColor = Color.DarkGoldenrod;
				}

				if (playerNumber == 1)
				{
					offsetVector.X = 130;
				}
				else if (playerNumber == 2)
				{
					offsetVector.X = 130;
				}
				else if (playerNumber == 3)
				{
					offsetVector.X = 130;
				}
				else if (playerNumber == 4)
				{
					offsetVector.X = 130;
				}

				drawPosition = new Vector2(playerBase.Position.X + offsetVector.X, playerBase.Position.Y + 7);
				Vector2 origin = StellarGame.LCDFont.MeasureString(drawString);
				origin *= 0.5f;
				float baseScale = 1.0f;
				Render.g_Render.DrawString(drawString, StellarGame.LCDFont, drawPosition, drawStringColor, 0f, origin, baseScale);
				Render.g_Render.DrawString(drawString, StellarGame.LCDFont, drawPosition, drawStringColor, 0f, origin, baseScale);
				Render.g_Render.DrawString(drawString, StellarGame.LCDFont, drawPosition, drawStringColor, 0f, origin, baseScale);
			}

			// Uses the same 0.2 s stagger as RunAnnouncer, so callouts that have not started yet
			// stay hidden.
			int len = TextCallouts.Count();
			for (int i = 0; i < len; i++)
			{
				if (i - 1 >= 0 && TextCallouts[i - 1].timeAlive < 0.2f)
				{
					break;
				}

				TextCallouts[i].Draw();
			}
		}
	}
}
