/*
 * Keeps one player's state for a classic-style game: lives, hit points, score, kill streak, time
 * alive and controller rumble. TakeDamage and Update both run CheckDeathConditions. When hit
 * points drop to zero or below, it marks the player dead and unassigned, clears TimeAlive and
 * stops the vibration. AddPoints resets a timer that Update advances while the player is alive,
 * and the current kill streak is cleared once more than 0.3 s pass without points.
 */
using System;

using Microsoft.Xna.Framework.Input;
using Reactor.Objects;
using Microsoft.Xna.Framework;
using Reactor.Managers;
using Reactor.Maths;

namespace Reactor
{
    namespace Framework
    {
        namespace ClassicGame
        {
            public class ClassicPlayer : BaseObject
            {
                public int RemainingLives;
                private int StartingLives = 3;
                public int HitPoints;
                public int StartingHitPoints = 100;
                public bool bIsAlive;

                public int CurrentKillStreak;
                public int MaxKillStreak;

                /// <summary>
                /// Private; it is read through GetScore and changed only by AddPoints and Reset.
                /// </summary>
                int Score;
                public bool PlayerAssigned;
                public PlayerIndex playerIndex;
                public PlayerIndex ControllerIndex;
                public Color PlayerDrawColor = Color.White;

                public Color CurrentPlayerDrawColor = Color.White;

                public float TimeAlive;
                public string PlayerName = "Player";
                public float rumbleTime;

                public PlayerAIMode AIMode = PlayerAIMode.None;
                public ClassicPlayer()
                {
                    Reset();
                }

                public ClassicPlayer(PlayerIndex _playerIndex)
                {
                    Reset();
                }

                public void SetRumble(float rumbleAmount)
                {
                    // A PlayerIndex whose integer value is below zero is treated as having no
                    // controller, and no vibration is sent.
                    if ((int)(this.ControllerIndex) < 0) { return; }
                    GamePad.SetVibration(this.ControllerIndex, rumbleAmount, rumbleAmount);
                }

                /// <summary>
                /// Only score, lives and hit points are restored. bIsAlive, PlayerAssigned and the
                /// kill streaks keep their values until the next death check recomputes bIsAlive.
                /// </summary>
                public virtual void Reset()
                {
                    this.Score = 0;
                    this.RemainingLives = StartingLives;
                    this.HitPoints = StartingHitPoints;
                }

                public virtual void TakeDamage(int amount)
                {
                    this.HitPoints -= amount;
                    CheckDeathConditions(0.0f);
                }

                public int GetScore()
                {
                    return this.Score;
                }

                public void Rumble(float time)
                {
                    // Keeps the longer of the current and the requested duration. For example,
                    // asking for 0.5 and then 0.2 leaves 0.5.
                    if (rumbleTime < time) { rumbleTime = time; }
                }

                public virtual void AddPoints(int points)
                {
                    // Resetting this timer keeps the streak alive. MaxKillStreak records the
                    // highest streak reached so far.
                    timeSinceScore = 0.0f;
                    Score += points;
                    CurrentKillStreak++;
                    if (CurrentKillStreak > this.MaxKillStreak)
                    {
                        this.MaxKillStreak = CurrentKillStreak;
                    }
                }

                public virtual void CheckDeathConditions(float dt)
                {
                    if (HitPoints <= 0)
                    {
                        bIsAlive = false;
                        // A dead player is also unassigned, and SetRumble(0) turns off any
                        // vibration still running.
                        PlayerAssigned = false;
                        TimeAlive = 0.0f;
                        SetRumble(0.0f);
                    }
                    else
                    {
                        bIsAlive = (true);
                    }
                }

                float timeSinceScore;
                public static Random rand = new Random();
                    public override void Update(float dt)
                    {
                        CheckDeathConditions(dt);

                        // Only a living player's timer advances, so a dead player's streak is
                        // held. For example, points scored at t=0 followed by an update at t=0.35
                        // reset the streak to 0.
                        if (this.HitPoints > 0)
                        {
                            timeSinceScore += dt;
                            if (timeSinceScore > 0.3f)
                            {
                                CurrentKillStreak = 0;
                            }
                        }
                        base.Update(dt);
                    }

  
            }
        }
        
    }
}
