/*
 * Unity helpers: a singleton setter that destroys duplicates, and a Vector2 extension that floors
 * both components.
 */
using UnityEngine;

namespace UnityUtilities
{
    public static class Extensions
    {
        /// <summary>
        /// Stores self and returns true when the reference is null. Otherwise it destroys only the
        /// component, not its GameObject, and returns false.
        /// </summary>
        public static bool SetAsSingleton<T>(T self, ref T staticReference) where T : MonoBehaviour
        {
            if (staticReference == null)
            {
                staticReference = self;
                return true;
            }

            MonoBehaviour.Destroy(self);
            return false;
        }

        // Rounds vectors elements down.
        public static Vector2 RoundElementsDown(this Vector2 self)
        {
            Vector2 roundedVector = self;

            // Floor rounds toward negative infinity, so (1.7, -1.2) becomes (1, -2).
            roundedVector.x = Mathf.Floor(roundedVector.x);
            roundedVector.y = Mathf.Floor(roundedVector.y);

            return roundedVector;
        }
    }
}
