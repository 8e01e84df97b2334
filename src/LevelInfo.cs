/*
 * Runtime state for one level, copied from its DataBase row, with speeds that grow by
 * baseInfo.speedRate at each sub-level step.
 */
using UnityEngine;

namespace PriroMex
{
    public sealed class LevelInfo//레벨 정보 구조체 클래스
    {
        /// <summary>
        /// Fixed at construction and exposed only through the implicit int conversion.
        /// </summary>
        readonly int level;        
        
        public bool success;

        public int sub_level;
        public float ori_speed;
        public float speed;
        public int max_turn;
        public int center_num;
        public float min_base;
        public int cur_sub_level;
        public LevelInfo (int level)
        {
            this.level = level;
            this.success = false;
            var config = Singleton<DataBase>.instance.GetLevelData(level);
            center_num = config.center_num;
            max_turn = config.max_turn;
            sub_level = config.sub_level;
            min_base = config.min_base;
            ori_speed = config.speed;
            // The derived speed grows linearly with center_num, while ori_speed keeps the row's
            // raw factor; ToNextSubLevel later multiplies both.
            speed = (config.center_num * GameConfig.CENTER_CELL_HEIGHT * 2 + 1570.7964f) * config.speed;
            cur_sub_level = 1;
        }

        /// <summary>
        /// Lets a LevelInfo be passed where an int level is expected; a null instance throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(LevelInfo levelInfo)
        {
            return levelInfo.level;
        }
        /// <summary>
        /// The multiplier compounds on each call: with speedRate 1.1, two calls scale speed and
        /// ori_speed by 1.21. cur_sub_level is not compared with sub_level here.
        /// </summary>
        public void ToNextSubLevel()
        {
            cur_sub_level++;
            speed *= Singleton<DataBase>.instance.baseInfo.speedRate;
            ori_speed *= Singleton<DataBase>.instance.baseInfo.speedRate;
        }

    }//class LevelInfo
}//namespace PriroMex
