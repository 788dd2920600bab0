/*
 * Highlights one AnimationPlayer by multiplying the ambient light intensity of every part of its
 * skins by a power factor, and puts the old values back on deselection. Select subscribes to the
 * player's add, remove and dispose events, so skins added later are scaled as well, while removed
 * skins and a disposed player are dropped. One mutex guards every selection change and event
 * handler, so their updates to the player and skin list do not interleave.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Torridex.SkeletalAnimation.Content;

namespace Torridex.SkeletalAnimation
{  
    /// <summary>
    /// 選擇要被控制的角色、技能、物件模型的骨骼動畫所使用的玩家實作
    /// </summary>
    class SelectedPlayer
    {
        private class SkinParam
        {
            public Skin skin;
            public List<float> old_ais;

            public SkinParam(Skin skin,List<float> ais)
            {
                this.skin = skin;
                old_ais = ais;
            }
            /// <summary>
            /// Restores intensities in the same mesh-then-part order that SetSkin recorded them,
            /// which requires the skin's mesh and part lists to be unchanged in between.
            /// </summary>
            public void RollBack()
            {
                int c = 0;
                foreach (MeshParam mp in skin.MeshParms)
                {
                    foreach (PartParam pp in mp.PartParms)
                    {
                        pp.Light.SetAmbientIntensity(old_ais[c++]);
                    }
                }
            }
        }

        private EventHandler _player_dispose;
        private EventHandler _skin_add;
        private EventHandler _skin_remove;
        private Mutex _mutex_lock;
        private AnimationPlayer _player;
        private float _power;
        private List<SkinParam> _skin_list;

        /// <summary>
        /// the constructor
        /// </summary>
        public SelectedPlayer()
        {
            _mutex_lock = new Mutex();
            _skin_list = new List<SkinParam>();

            _player_dispose = new EventHandler(PlayerDispose);
            _skin_add = new EventHandler(SkinAdd);
            _skin_remove = new EventHandler(SkinRemove);
        }

        public AnimationPlayer SelectPlayer
        {
            get { return _player; }
        }

        /// <summary>
        /// select a animaton player to control
        /// </summary>
        public void Select(AnimationPlayer player, float power)
        {
            // A disposed player is ignored, and the current selection stays as it is.
            if (player.IsDispose)
                return;

            // Puts back the previous player's intensities before the new player is recorded.
            Deselect();

            _mutex_lock.WaitOne();
            _power = power;
            _player = player;

            //event handle
            _player.DisposeEvent += _player_dispose;
            _player.SkinAddEvent += _skin_add;
            _player.SkinRemoveEvent += _skin_remove;
            SkinCollection sc = _player.Skins;
            foreach (Skin sk in sc)
            {
                SetSkin(sk);
            }
            
            _mutex_lock.ReleaseMutex();
        }



        /// <summary>
        /// desselect the aniamtion
        /// </summary>
        public void Deselect()
        {            
            _mutex_lock.WaitOne();

            if (null != _player)
            {
                _player.SkinAddEvent -= _skin_add;
                _player.SkinRemoveEvent -= _skin_remove;
                _player.DisposeEvent -= _player_dispose;
                // Each remaining skin gets its pre-selection intensity back; skins already taken
                // out by SkinRemove are not restored.
                _skin_list.ForEach(new Action<SkinParam>(sp => { sp.RollBack(); }));
                _skin_list.Clear();
            }
            _player = null;

            _mutex_lock.ReleaseMutex();
        }


        #region help func

        /// <summary>
        /// The skin list is cleared without RollBack, because AnimationPlayer.Dispose has already
        /// disposed those skins before it raises this event.
        /// </summary>
        private void PlayerDispose(object sender, EventArgs ea)
        {
            _mutex_lock.WaitOne();

            _player = null;
            _skin_list.Clear();

            _mutex_lock.ReleaseMutex();
        }

        private void SkinRemove(object sender, EventArgs e)
        {
            _mutex_lock.WaitOne();

            SkinEventArgs sea = e as SkinEventArgs;
            if (null != sea)
            {
                if (SkinEventType.Remove == sea.EventType)
                {
                    for (int i = 0; i < _skin_list.Count; i++)
                    {
                        // Matches by SkinName and removes only the first entry with that name,
                        // without restoring its intensities.
                        if (_skin_list[i].skin.SkinName == sea.Skin.SkinName)
                        {
                            _skin_list.RemoveAt(i);
                            break;
                        }
                    }
                }
            }

            _mutex_lock.ReleaseMutex();
        }

        private void SkinAdd(object sender, EventArgs e)
        {
            _mutex_lock.WaitOne();

            //把新增的Skin设置
            SkinEventArgs sea = e as SkinEventArgs;
            if (null != sea)
            {
                if (SkinEventType.Add == sea.EventType)
                {
                    SetSkin(sea.Skin);
                }
            }

            _mutex_lock.ReleaseMutex();
        }

        /// <summary>
        /// Records each part's ambient intensity before scaling it. Example: with power 1.5, an
        /// intensity of 0.4 becomes 0.6 and 0.4 is kept for RollBack.
        /// </summary>
        private void SetSkin(Skin skin)
        {
            List<float> temp_ais = new List<float>();
            float v;
            foreach (MeshParam mp in skin.MeshParms)
            {
                foreach (PartParam pp in mp.PartParms)
                {
                    v = pp.Light.AmbientIntensity;
                    temp_ais.Add(v);

                    pp.Light.SetAmbientIntensity(v * _power);
                }
            }
            _skin_list.Add(new SkinParam(skin, temp_ais));
        }

        #endregion
    }
}
