/*
 * Tracks which items are unlocked in a static dictionary shared across the game. Querying an
 * unknown item records it as locked, and UnlockItem sets it to true. ResetLockStates empties the
 * map, which makes every item read as locked again.
 */
namespace StellarAttack.Managers
{
    using System.Collections.Generic;

    public static class ItemLockManager
    {
        static Dictionary<Unlockables, bool> UnlockedItems = new Dictionary<Unlockables, bool>();

        public static bool IsUnlocked(Unlockables item)
        {
            if (!UnlockedItems.ContainsKey(item))
            {
                UnlockedItems.Add(item, false);
            }

            return UnlockedItems[item];
        }

        public static bool IsLocked(Unlockables item)
        {
            if (!UnlockedItems.ContainsKey(item))
            {
                UnlockedItems.Add(item, false);
            }
            return !UnlockedItems[item];
        }

        public static void UnlockItem(Unlockables item)
        {
            if (!UnlockedItems.ContainsKey(item))
            {
                UnlockedItems.Add(item, true);
            }
            else
            {
                UnlockedItems[item] = true;
            }
        }

        public static void ResetLockStates()
        {
            UnlockedItems.Clear();
        }
    }
}
