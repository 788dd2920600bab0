/*
 * Holds a Float3 position and a float radius, both plain read/write properties; Radius starts at
 * 0.
 */
namespace Torridex.Service.Data {

	public class ScenePositionData {

        private Float3 _position;

        private float _radius;

        /// <summary>
        /// 位置
        /// </summary>
        public Float3 Position {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// 半径
        /// </summary>
        public float Radius {
            get { return _radius; }
            set { _radius = value; }
        }

    }
}
