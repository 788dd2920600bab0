using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.SkeletalAnimation
{
    /// <summary>
    /// Public entry point that holds a single Animator. The animator carries the device, the
    /// content manager and the camera state that the other classes read.
    /// </summary>
    public class SkeletalAnimationManager
    {
        #region PROPERTY
        private Animator _animator;
        internal Animator Animator { get { return _animator; } }
        #endregion

        #region CONSTRUCTOR
        public SkeletalAnimationManager(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            _animator = new Animator()
            {
                Device = graphicsDevice,
                Content = contentManager
            };
        }
        #endregion

        #region MEMBER FUNCTION
        /// <summary>
        /// Add a new <code> fadeout </code> time bias of specified action. 
        /// </summary>
        public void AddActionFob(string actionName, float bias)
        {
            // Removing first makes this an add-or-replace. A plain Add would throw if the action
            // name already had a bias. The list is static, so the bias applies to every player.
            AnimationPlayer.FadeOutTimeBiasList.Remove(actionName);
            AnimationPlayer.FadeOutTimeBiasList.Add(actionName, bias);
        }
        /// <summary>
        /// Add a new <code> fadein </code> time bias of specified action. 
        /// </summary>
        public void AddActionFib(string actionName, float bias)
        {
            // Same add-or-replace pattern as the fade-out list, and it is also shared by every
            // player.
            AnimationPlayer.FadeInTimeBiasList.Remove(actionName);
            AnimationPlayer.FadeInTimeBiasList.Add(actionName, bias);
        }

        
        internal void SetAnimationHighlight(AnimationPlayer ap, float intensity)
        {
            // An intensity of exactly zero clears the highlight instead of selecting with zero
            // strength.
            if (intensity == 0)
            {
                _animator.SelectPlayer.Deselect();
            }
            else
            {
                _animator.SelectPlayer.Select(ap, intensity);
            }
        }

        #region SYSTEM FUNCTION
        /// <summary>
        /// Update the transform looking and world information.
        /// </summary>
        /// <param name="position">Position.</param>
        /// <param name="view">View matrix.</param>
        /// <param name="projection">Projection matrix.</param>
        public void Update(Vector3 position, Matrix view, Matrix projection)
        {
            // This only stores the values. The animator reads them on later draws, so call this
            // each frame before drawing.
            _animator.Position = position;
            _animator.View = view;
            _animator.Projection = projection;
        }
        #endregion
        #endregion
    }
}
