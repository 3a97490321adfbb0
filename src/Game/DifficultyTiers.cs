/*
 * Serializable settings for one difficulty tier: speedometer zone sizes and how many jumps it
 * lasts.
 */
using System;

namespace Game
{
    [Serializable]
    public class DifficultyTiers
    {
        public int perfectSize, superSweetSpot, sweetSpot, jumpLives;
    }
}
