using System;
using System.Runtime.Serialization;

namespace Torridex.Service.Data {

    /// <summary>
    /// 三个浮点分量（位置、朝向、画框焦点）。A struct, so an unassigned Float3 is (0, 0, 0)
    /// and Float3? can stand for "no value".
    /// </summary>
    [Serializable()]
    [DataContract()]
    public struct Float3 {

        private float _x;

        private float _y;

        private float _z;

        [DataMember()]
        public float X {
            get { return _x; }
            set { _x = value; }
        }

        [DataMember()]
        public float Y {
            get { return _y; }
            set { _y = value; }
        }

        [DataMember()]
        public float Z {
            get { return _z; }
            set { _z = value; }
        }

        /// <summary>
        /// 由三个分量构造
        /// </summary>
        public static Float3 Value(float x, float y, float z) {
            Float3 value = new Float3();
            value._x = x;
            value._y = y;
            value._z = z;
            return value;
        }
    }
}
