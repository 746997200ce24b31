using Reactor.Objects;

namespace Reactor.AI.Pathing
{
    public class NavGridUnit
    {

        #region Variables
        /// <summary>
        /// most general variable, tells us if a unit is here
        /// </summary>
        public BaseObject objectReference = null;

        /// <summary>
        /// Counted as occupancy by IsOccupied, but not by NavGrid.IsGridSpaceOccupied.
        /// </summary>
        public bool bInUse = false;

        // set to true if you arent allowed to be here, and not a unit here (ie. a wall)
        public bool bIsBlocked = false;

        // debugging sprites
        public Sprite DebugSprite;
        #endregion


        public void SetDebugSprite(Sprite sprite)
        {
            DebugSprite = sprite;
        }

        public bool IsOccupied()
        {
            if (this.objectReference != null || this.bInUse || this.bIsBlocked)
                return true;

            return false;

        }
    }
}
