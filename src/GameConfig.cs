/*
 * Holds the fixed tuning values the game reads from one place: road geometry and car size, the
 * speed multiplier between sublevels, the first value and interval for the deal, rating and ad
 * groups, a rainbow count, and the haptic strengths used on losing, winning and changing car.
 * Everything is constant or static readonly, so nothing here changes at runtime.
 */
using UnityEngine;

namespace PriroMex
{
    public class GameConfig
    {
        public const int CENTER_CELL_HEIGHT = 60;

        /// <summary>
        /// 半径
        /// </summary>
        public const int ROAD_RADIUS = 250;
        /// <summary>
        /// 宽度
        /// </summary>
        public const int ROAD_WIDTH = 84;

        /// <summary>
        /// 基础尺寸
        /// </summary>
		public const float BASE_CAR_SIZE = 0.66f;

        /// <summary>
        /// 超过后下一个速度变化率
        /// </summary>
        public const float SUBLEVEL_SPEED_RATE = 1.05f;

        /// <summary>
        /// 交易
        /// </summary>
        public const int DEAL_FIRST = 6;
        public const int DEAL_FREQUENCY = 10;

        /// <summary>
        /// 评分
        /// </summary>
        public const int RATE_FIRST = 3;
        public const int RATE_FREQUENCY = 10;

        /// <summary>
        /// 广告
        /// </summary>
        public const int AD_FIRST = 4;
        /// <summary>
        /// Seconds-based counterpart to AD_FIRST; the frequency pair below likewise gives the
        /// interval both as a level count and as seconds.
        /// </summary>
        public const int AD_FIRST_SECONDS = 90;
        public const int AD_FREQUENCY_LEVELS = 2;
        public const int AD_FREQUENCY_SECONDS = 30;

        public const int RAIN_BOW_COUNT = 2;

        /// <summary>
        /// These are static readonly rather than const, so they are set once when the type
        /// initializes and are read like the constants above.
        /// </summary>
        public static readonly HapticStrength VIBRATION_ON_LOSE = HapticStrength.Failure;
        public static readonly HapticStrength VIBRATION_ON_WIN = HapticStrength.Success;
        public static readonly HapticStrength VIBRATION_ON_CHANGE_CAR = HapticStrength.Light;
    }
}
