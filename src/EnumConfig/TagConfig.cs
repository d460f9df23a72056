/*
 * Gives each GameObject tag used in the game one shared spelling, for players, enemy cars, both
 * bullet kinds, walls, props, obstacles and the finish.
 */
namespace EnumConfig
{
    public class TagConfig
    {
        /// <summary>
        /// These are writable static fields rather than const, so any assignment changes the value
        /// that all later readers see.
        /// </summary>
        public static string Player = "Player";                 //玩家
        public static string Obstacle = "Obstacle";             //障碍物
        public static string PlayerBullet = "PlayerBullet";         //玩家子弹
        public static string EnemyCar = "EnemyCar";                     //敌方车辆
        public static string EnemyBullet = "EnemyBullet";                 //敌方子弹
        public static string Wall = "Wall";                             // 墙
        public static string Prop = "Prop";                     // 道具
        public static string Finish = "Finish";                 //终点
    }
}
