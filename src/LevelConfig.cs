/*
 * A plain per-level settings record with public fields and no logic; any field not set stays at
 * zero.
 */
using Boomlagoon.JSON;

namespace PriroMex
{
    public class LevelConfig
    {
        public int level;
        public int sub_level;
        public int max_turn;
        public float speed;
        public float min_base;
        public int center_num;
    }
}
