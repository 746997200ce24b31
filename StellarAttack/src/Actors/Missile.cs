/*
 * Player missile that flies from a start point to a fixed goal and explodes when within one
 * texture width of it, accelerating toward the goal each frame. Fire sets the goal, a small
 * starting velocity and colours from the firing player. Update fades and narrows the target icon
 * at the goal over one time unit. On arrival it spawns the explosion once and hides the missile.
 */
using Reactor.Objects;
using Reactor.Rendering;
using Microsoft.Xna.Framework;

using StellarAttack.Managers; 

namespace StellarAttack.Actors
{   
  
    public class Missile : Sprite
    {
        public bool isVisible = false;

        int speed = 1600;
        float travelDistance = 0;
        Microsoft.Xna.Framework.Vector3 goalPosition = Microsoft.Xna.Framework.Vector3.Zero;
        Sprite TargetIcon;
        Microsoft.Xna.Framework.Vector3 StartPos;
        public bool bCauseChain = false;

        public Player owner;

        float timeAlive = 0;

        public Missile()
        {
            TargetIcon = new Sprite("Player/MissileTargetIcon");
            TargetIcon.LoadContent();

            asset = "Player/Missile";
            LoadContent();
        }

        public void Fire(float StartX, float StartY, float GoalX, float GoalY, Player firedBy)
        {
            TargetIcon.SetPosition(GoalX, GoalY, 0);

            owner = firedBy;

            goalPosition = new Microsoft.Xna.Framework.Vector3(GoalX, GoalY, 0);

            Velocity = Microsoft.Xna.Framework.Vector3.Zero;

            SetPosition(StartX, StartY , 0);
            StartPos = Position;

            Microsoft.Xna.Framework.Vector3 dir = goalPosition - Position;

            TargetIcon.drawColor = owner.PlayerDrawColor * 0.5f;

            travelDistance = dir.Length();
            dir.Normalize();

            // Starts slow, at 100 along the line to the goal; Update adds the rest.
            Velocity = dir * 100;

            XScale = 1f;
            YScale = 1f;

            isVisible = true;

            LookAt(GoalX, GoalY);

            drawColor = firedBy.PlayerDrawColor;
            timeAlive = 0;
        }

        public override void Update(float dt)
        {
            if (isVisible && IsAtGoal())
            {
                // The explosion fires only once, because hiding the missile stops this branch from
                // running again.
                ParticleManager.SpawnExplosion(Position, owner, bCauseChain); 

                isVisible = false;
            }
            else if(isVisible)
            {

                timeAlive += dt;

                // The icon fades over one time unit. At timeAlive 0.25, percentAlive becomes 0.75,
                // giving alpha 0.375 and XScale 0.75; after 1 it stays at 0.
                float percentAlive = (timeAlive / 1);

                if (percentAlive > 1) percentAlive = 1;
                
                 percentAlive = 1 - percentAlive;

                TargetIcon.Rotation += dt;

                TargetIcon.drawColor = owner.PlayerDrawColor * percentAlive * 0.5f;
                TargetIcon.XScale = percentAlive;
                
                Microsoft.Xna.Framework.Vector3 dir;

                dir = TargetIcon.Position - Position;
                dir.Normalize();

                // TargetIcon sits on the goal, so this steers toward it, adding 1600 times dt to
                // the velocity each frame while Z stays at zero.
                Velocity += dir * speed * dt;
                Velocity.Z = 0;
            }

             // base.Update still runs after the missile hides.
             base.Update(dt);
        }

        public bool IsAtGoal()
        {
            float dist = (goalPosition - Position).Length();
            // The arrival radius is the texture width times XScale, which Fire sets to 1.
            if (dist < texWidth * XScale) return true;
            return false;
        }

        public override void Draw()
        {
            if (isVisible == false) return;

            TargetIcon.Draw();

            base.Draw();
        }

        public override void DrawAdditive()
        {
            base.DrawAdditive();
        }
    }
}
