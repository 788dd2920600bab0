using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// A channel's value at one time (the time is the key in AnimationChannel.KeyframeList).
    /// TransformType tells which part of Transform the key drives.
    /// </summary>
    public class AnimationKeyframe
    {
        private KeyframeTransformType _transformType = KeyframeTransformType.Matrix;
        private Matrix _transform = Matrix.Identity;

        public KeyframeTransformType TransformType { get { return _transformType; } set { _transformType = value; } }
        public Matrix Transform { get { return _transform; } set { _transform = value; } }
    }
}
