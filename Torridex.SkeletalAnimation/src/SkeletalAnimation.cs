/*
 * Wraps one AnimationPlayer built by a SkeletalAnimationManager's Animator, forwarding playback,
 * skin, highlight and lighting calls to it. The constructor loads the player through
 * UpdateSkeletal, which hands any existing player back to the Animator before building a new one,
 * so reloading replaces the player rather than adding another. Each frame, Update pushes absolute
 * game time and a root transform into the player, and Render draws it only while it is visible.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace Torridex.SkeletalAnimation
{
    public class SkeletalAnimation
    {
        public SkeletalAnimation(SkeletalAnimationManager sam, string filename)
        {
            _sam = sam;
            UpdateSkeletal(filename);
        }
        public void Highlight(float intensity)
        {
            // Does nothing when no player is held, unlike the other forwarding methods, which use
            // the player directly.
            if (_animationPlayer != null)
            {
                _sam.SetAnimationHighlight(_animationPlayer, intensity);
            }
        }
        public void UpdateSkeletal(String filename)
        {
            String skeletal_name = Path.GetFileNameWithoutExtension(filename);
            if (_animationPlayer != null)
            {
                // Passed by ref so the Animator can take back the old player before the field is
                // overwritten.
                _sam.Animator.Recycle(ref _animationPlayer);
            }
            // The second path is the file's directory combined with its name without extension;
            // e.g. models/hero.x gives models and hero combined.
            _animationPlayer = _sam.Animator.BuildAniPlayer(filename, Path.Combine(Path.GetDirectoryName(filename), skeletal_name), true);
        }
        public void Play(String actionName, ActionRunMode arm, int layer, float playSpeed)
        {
            Play(actionName, arm, layer, playSpeed, false);
        }
        public void Play(String actionName, ActionRunMode arm, int layer, float playSpeed, bool disableInterpolation)
        {
            // The player receives the reciprocal of playSpeed: a speed of 2 passes 0.5, and a
            // float speed of 0 passes positive infinity.
            _animationPlayer.ActivateAction(actionName, arm, (UInt32)layer, 1 / playSpeed, 0, 0, true, disableInterpolation);
        }
        public float GetActionDurationTime(string actionName)
        {
            return _animationPlayer.GetActionDurationTime(actionName);
        }
        public void RemoveAction(int layer)
        {
            _animationPlayer.RemoveAction((UInt32)layer);
        }
        public void AddSkin(String skinName, int layer, EffectType et, bool loadDefaultTexture)
        {
            _animationPlayer.AddSkin(skinName, (UInt32)layer, et, loadDefaultTexture);
        }
        public void RemoveSkin(int layer)
        {
            _animationPlayer.RemoveSkin((UInt32)layer);
        }
        public void SetDefaultLighting()
        {
            // Three fixed directional lights, normalized so only their direction matters; they
            // share one diffuse and one specular colour and fill slots 0 to 2.
            Vector3 dirLight0 = Vector3.Normalize(new Vector3(0, -1, -5));
            Vector3 dirLight1 = Vector3.Normalize(new Vector3(0, -1, 5));
            Vector3 dirLight2 = Vector3.Normalize(new Vector3(5, -1, -5));

            Vector3 diffuseColor = new Vector3(0.4f);
            Vector3 specularColor = new Vector3(0.1f);

            DirectLight l0 = new DirectLight { Color = diffuseColor, Direction = dirLight0, SpecularColor = specularColor, Index = 0 };
            DirectLight l1 = new DirectLight { Color = diffuseColor, Direction = dirLight1, SpecularColor = specularColor, Index = 1 };
            DirectLight l2 = new DirectLight { Color = diffuseColor, Direction = dirLight2, SpecularColor = specularColor, Index = 2 };

            _animationPlayer.Lights[0] = l0;
            _animationPlayer.Lights[1] = l1;
            _animationPlayer.Lights[2] = l2;

            // Only skins attached at this moment get the ambient and specular settings; skins
            // added afterwards keep their own light parameters.
            SkinCollection skins = _animationPlayer.Skins;
            for (int i = 0; i < skins.Count; ++i)
            {
                Skin skin = skins[i];
                MeshParamCollection paramses = skin.MeshParms;

                foreach (MeshParam muti_params in paramses)
                {
                    foreach (PartParam partsmaterial in muti_params.PartParms)
                    {
                        LightParam lp = partsmaterial.Light;
                        lp.SetAmbientLightColor(new Vector3(0.6f));
                        lp.SetAmbientIntensity(1);
                        lp.SetSpecularIntensity(64);
                        lp.SetDiffuseWeak(Vector3.One);
                        lp.SetSpecularWeak(Vector3.One);
                    }
                }
            }
        }
        public void Update(GameTime gameTime, Matrix transform)
        {
            // Uses total elapsed game time in milliseconds rather than the frame delta.
            _animationPlayer.CurrentTime = gameTime.TotalGameTime.TotalMilliseconds;
            _animationPlayer.RootTransform = transform;
            _animationPlayer.Update();
        }

        public void Render()
        {
            // Hidden players are still advanced by Update but skip drawing.
            if (_animationPlayer.Visible)
            {
                _animationPlayer.Render();
            }
        }
        private AnimationPlayer _animationPlayer;
        private SkeletalAnimationManager _sam;
    }
}
