/*
 * Abstract Unity component base that holds a Speed object, which subclasses read and replace
 * through the MoveSpeed property.
 */
using UnityEngine;


namespace BaseClass
{
    /// <summary>
    /// 移动物体类
    /// </summary>
    public abstract class MoveableGameObject : MonoBehaviour
    {
        /// <summary>
        /// Starts null, since nothing here creates a Speed.
        /// </summary>
        private Speed moveSpeed;

        public Speed MoveSpeed
        {
            set
            {
                this.moveSpeed = value;
            }
            get
            {
                return this.moveSpeed;
            }
        }

    }
}
