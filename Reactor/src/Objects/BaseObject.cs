/*
 * Holds an object's position, velocity and a parent-child hierarchy in which positioning,
 * translation, update, loading and drawing all recurse into Children. SetPosition places each
 * child at the parent's position plus the child's own ParentOffset, while Translate shifts the
 * children by the same delta. The grid fields record the lowest corner cell and the footprint that
 * the grid uses when placing the object.
 */
using Microsoft.Xna.Framework;

namespace Reactor.Objects
{
    public class BaseObject
    {
        public Vector3 Position = Vector3.Zero;
        public Vector3 Velocity;

        /// <summary>
        /// Counts constructions across all instances; nothing here decrements it.
        /// </summary>
        public static int ObjectCount = 0;

        #region Hierarchy
        public BaseObject[] Children;

        public BaseObject Parent;

        public Vector3 ParentOffset;
        #endregion

        #region Grid Stuff       

        // this objects position, in grid coordinates
        public Point Grid_Position;

        // how many grid squares this object takes up
        public int Grid_FootPrintX = 1;
        public int Grid_FootPrintY = 1;

        public int Grid_ID;
        #endregion

        public BaseObject()
        {
            ObjectCount++;
        }

        #region Hierarchy/Transformation Methods
        public void AddChild(BaseObject ob)
        {
            AddChild(ob, Vector3.Zero);
        }
        /// <summary>
        /// Adds the specified child to this object
        /// </summary>
        /// <param name="ob">object to be kid</param>
        /// <param name="offset">local offset</param>

        public void AddChild(BaseObject ob, Vector3 offset)
        {
            // The array grows by exactly one per call and the old entries are copied over, so
            // adding n children copies about n squared over two references in total.
            if (Children == null)
            {
                Children = new BaseObject[1];
            }
            else
            {
                BaseObject[] tmp = new BaseObject[Children.Length + 1];
                for (int i = 0; i < Children.Length; ++i)
                {
                    tmp[i] = Children[i];
                    Children[i] = null;
                }
                Children = tmp;

            }
            // The offset takes effect the next time the parent calls SetPosition; the child is not
            // moved here.
            Children[Children.Length - 1] = ob;
            ob.Parent = this;
            ob.ParentOffset = offset;

        }

        public Vector2 GetPosition()
        {
            return new Vector2(Position.X, Position.Y);
        }

        public virtual void SetPosition(Vector3 position)
        {
            SetPosition(position.X, position.Y, position.Z);
        }

        public virtual void SetPosition(Vector2 position)
        {
            SetPosition(position.X, position.Y, 0f);
        }

        public void SetPosition(Point position)
        {
            SetPosition(position.X, position.Y, 0f);
        }

        /// <summary>
        /// Children receive this object's position, and each adds the ParentOffset that AddChild
        /// stored.
        /// </summary>
        public void SetPosition(float x, float y, float z)
        {
            // ParentOffset is zero for an object with no parent, so it lands exactly at (x, y, z).
            // A child whose parent is placed at (10, 0, 0) and whose offset is (2, 0, 0) ends at
            // (12, 0, 0).
            Position.X = x + ParentOffset.X;
            Position.Y = y + ParentOffset.Y;
            Position.Z = z + ParentOffset.Z;

            // rigid child movement for now
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    // Passing Position instead of (x, y, z) makes each level stack its own offset
                    // on top of the already offset parent position.
                    ob.SetPosition(Position.X, Position.Y, Position.Z);
                }
            }
        }
        /// <summary>
        /// Does not re-apply ParentOffset; children move by the same delta, so their distance to
        /// the parent stays fixed.
        /// </summary>
        public virtual void Translate(float x, float y, float z)
        {
            Position.X += x;
            Position.Y += y;
            Position.Z += z;

            // rigid child movement for now
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    ob.Translate(x, y, z);
                }
            }

        }

        public virtual void Translate(Vector2 translateAmount)
        {
            Translate(translateAmount.X, translateAmount.Y, 0);
        }
        public virtual void Translate(Vector3 translateAmount)
        {
            Translate(translateAmount.X, translateAmount.Y, translateAmount.Z);
        }

        #endregion

        public virtual void Update(float dt)
        {

            // Velocity * dt is this frame's displacement. Translate already carries the children
            // along, and each child's Update then adds its own velocity on top.
            Translate(Velocity * dt);

            // update children
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    ob.Update(dt);
                }
            }
        }

        public virtual void LoadContent()
        {
            // load children
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    ob.LoadContent();
                }
            }
        }

        public virtual void Draw()
        {
 

            // draw children
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    ob.Draw();
                }
            }
        }

        public virtual void DrawAdditive()
        {
            // draw children
            if (Children != null)
            {
                foreach (BaseObject ob in this.Children)
                {
                    ob.DrawAdditive();
                }
            }
        }

        public void Grid_OnPlaced()
        {
            

        }


    }
}
