/*
 * Holds one spawn step: an enemy wave entry, its count, and a delay.
 */
using MTD.Business;

namespace MTD.Views
{
    public struct WaveNode
    {
        public EnemyWave EnemyWave;
        public int EnemyCount;
        public float Delay;
    }
}
