/*
 * Loads shared resources and holds the state that the animation and rendering code reads through a
 * back-reference to this class. Skeletons, skin models and textures each go through a
 * reference-counted SourceManager, which is built with a load delegate and passes this instance to
 * that delegate when something is loaded. BuildAniPlayer creates each AnimationPlayer with this
 * instance and registers it in the player collection. The device, content manager, view,
 * projection and frustum are plain settable properties that are never set here, so callers must
 * assign them before anything that reads them runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Torridex.SkeletalAnimation
{
    //控制整个动画系统
    internal class Animator
    {
        /// <summary>
        /// These static fields are not readonly, so assigning one changes the value for every
        /// Animator.
        /// </summary>
        public static string EffectPath = @"Characters\effects";
        public static string TexPath = @"Characters\textures";
        public static string ModelAlphaSimple = "SkinModel_AlphaSimple";
        public static string ModelSimple = "SkinModel_Simple";
        public static string ModelStandard = "SkinModelStandard";
        public static string ModelColor = "SkinModelColor";
        public static string ModelAlphaDissole = "SkinModelAlphaDissole";

        public static string AnimationExt = ".ani";

        /// <summary>
        /// Holds a single name, the effect texture parameter name, and is shared by every instance.
        /// </summary>
        internal static string[] FxTexMapName = { "gSkinMap" };

        internal SourceManager<Skeleton> SkeletonManager;

        internal SourceManager<SkinModel> SkinModelManager;

        internal SourceManager<Texture2DSource> Tex2DManager;

        #region Ctor

        public Animator()
        {
            // On a cache miss, each manager passes this instance to its loader, so loaded
            // resources can reach back to the other managers and device state.
            SkeletonManager = new SourceManager<Skeleton>(Skeleton.LoadSkeleton, this);
            SkinModelManager = new SourceManager<SkinModel>(SkinModel.LoadSkinModel, this);
            Tex2DManager = new SourceManager<Texture2DSource>(Texture2DSource.LoadTexture2D, this);
            _player_list = new AnimationPlayerCollection();
            SelectPlayer = new SelectedPlayer();
        }

        #endregion

        public Microsoft.Xna.Framework.Graphics.GraphicsDevice Device { get; set; }

        public ContentManager Content { get; set;}

        public Vector3 Position { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }
        
        public BoundingFrustum ViewProjFrustum { get; set; }

        #region AnimationPlayers

        AnimationPlayerCollection _player_list;
        
        /// <summary>
        /// The player is registered before it is returned, so it appears in GetPlayers at once.
        /// </summary>
        public AnimationPlayer BuildAniPlayer(string ske_path, string ani_folder, bool visible)
        {
            AnimationPlayer player = new AnimationPlayer(ske_path, ani_folder, visible, this);
            _player_list.Players.Add(player);
            return player;
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so changes made through it show up here.
        /// </summary>
        public AnimationPlayerCollection GetPlayers()
        {
            return _player_list;
        }

        #endregion

        /// <summary>
        /// Because the parameter is ref, the caller's variable is set to null after Dispose. This
        /// method does not remove the player from the collection; RemovePlayer does that.
        /// </summary>
        public void Recycle(ref AnimationPlayer player)
        {
            player.Dispose();
            player = null;
        }

        internal void RemovePlayer(AnimationPlayer player)
        {
            _player_list.Players.Remove(player);
        }

        public SelectedPlayer SelectPlayer { get; private set; }
    }
}
