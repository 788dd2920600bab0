/*
 * Plays layered skeletal animations on one skeleton and renders the skins attached to it.
 * ActivateAction and RemoveAction manage actions in a list kept sorted by level. Each Update
 * resets the local pose to the bind pose, lets every action in ascending level write or blend its
 * bones over the result of the ones before it, then builds world and skin matrices that Render
 * hands to every skin. Fade lengths are estimated from how far a keyframe pose moves bones away
 * from the bind pose. The caller must advance CurrentTime before each Update, because every action
 * measures its elapsed time against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Torridex.SkeletalAnimation.Content;

namespace Torridex.SkeletalAnimation
{
    internal class AnimationPlayer : IDisposable
    {
        /// <summary>
        /// Clock the caller advances. Each action keeps the value it last saw in PreTime and
        /// advances by the difference, so the units used here become the units of durations, scaled
        /// keyframe times and blend times.
        /// </summary>
        public double CurrentTime;
        /// <summary>
        /// Exposes the world-space bone matrices from the last Update.
        /// </summary>
        public Matrix[] TestTransforms
        {
            get { return _worldTransforms; }
        }
        public bool IsDispose { get; private set; }
        public event EventHandler DisposeEvent;
        public event EventHandler SkinRemoveEvent;
        public event EventHandler SkinAddEvent;

        /// <summary>
        /// Takes a skeleton from the animator's manager, which Dispose hands back, and starts every
        /// bone at the bind pose so the player can render before its first Update.
        /// </summary>
        internal AnimationPlayer(string ske_path, string ani_folder_path, bool visible, Animator animator)
        {
            _animator = animator;
            _visible = visible;

            _skeleton = _animator.SkeletonManager.GetSource(ske_path);
            _skeleton.ani_folder_path = ani_folder_path;

            _parentIndices = _skeleton.ParentIndices;
            _inverseBindPose = _skeleton.InversetBindPose;

            _boneTransforms = new BoneTransform[_skeleton.BoneCount];
            _resetBoneTransforms = new BoneTransform[_skeleton.BoneCount];
            _worldTransforms = new Matrix[_skeleton.BoneCount];
            _skinTransforms = new Matrix[_skeleton.BoneCount];
            _testTransforms = new Matrix[_skeleton.BoneCount];

            // _testTransforms receives the inverse of each inverse bind matrix, which is the bind
            // pose in model space.
            _skeleton.BindPose.CopyTo(_boneTransforms, 0);
            _inverseBindPose.CopyTo(_testTransforms, 0);
            for (int i = 0; i < _testTransforms.Length; ++i)
                _testTransforms[i] = Matrix.Invert(_testTransforms[i]);

            _skin_collection = new SkinCollection();
            _actions = new ActionCollection();
            _lights = new LightCollection(lightCount, this);
            _fog = new Fog();

            IsDispose = false;
        }

        public Fog Fog
        {
            // Returns a new Fog, so changing the result does not change the player; SetFog is the
            // way to change it.
            get { return new Fog(_fog.Color, _fog.FogStart, _fog.FogEnd); }
        }

        public LightCollection Lights
        {
            get { return _lights; }
        }

        public Matrix RootTransform { get { return _rootTransform; } set { _rootTransform = value; } }


        public Matrix[] SkinTransforms
        {
            get { return _skinTransforms; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        public SkinCollection Skins
        {
            get { return _skin_collection; }
        }
        public Skeleton Skeleton
        {
            get { return _skeleton; }
        }

        /// <summary>
        /// Linear scan that returns the first skin on that level, or null. AddSkin replaces an
        /// existing level instead of adding a second skin to it.
        /// </summary>
        public Skin GetSkin(UInt32 level)
        {
            foreach (Skin skin in _skin_collection)
            {
                if (skin.Level == level) return skin;
            }

            return null;
        }

        public void SetFog(Fog fog)
        {
            // Stores a copy and pushes the fog to every current skin; skins added later receive
            // the stored copy in AddSkin.
            _fog = new Fog(fog.Color, fog.FogStart, fog.FogEnd);

            foreach (Skin skin in _skin_collection)
            {
                skin.SetFog(fog);
            }
        }

        public float GetActionDurationTime(string ActionName)
        {
            Animation string_animation = _skeleton.GetAnimation(ActionName);

            // An unknown name gives a duration of 0.
            if (null == string_animation) return 0.0f;
            // Only the duration is read: the use taken by GetAnimation is given back at once.
            _skeleton.RecycleAnimation(string_animation);

            return string_animation.DurationTime;
        }

        // Activate a action with given action name, run mode and level.
        public bool ActivateAction(string ActionName, ActionRunMode RunMode, uint level, float TimeScale, float fade_in_time, float fade_out_time, bool inherit, bool disableFade)
        {
            // Search the anination with given name from skeleton
            Animation string_animation = _skeleton.GetAnimation(ActionName);

            // With no animation under that name, nothing is queued and false is returned.
            if (null == string_animation) return false;   
            Console.WriteLine(String.Format("{0}", ActionName));
            // The fade-in length comes from how far the first keyframe moves bones away from the
            // bind pose. disableFade makes it 0, so the action snaps straight in.
            float blend_time = disableFade ? 0f : GetBlendTime(string_animation);
            // Check if it's already in actions
            for (int j = 0; j < _actions.Count; j++)
            {
                ActionControl action_control = _actions[j];

                // The level are equals, it means this two animation are affecting 
                // the same group of bones
                if (action_control.Level == level)
                {
                    Animation ani = action_control.Animation;

                    // With inherit set and the same animation already on this level, a running or
                    // fading-in action is left alone and the extra use taken by GetAnimation is
                    // recycled. If that action is fading out, a new action is chained after it
                    // instead.
                    if (inherit && ani.Name == string_animation.Name)
                    {
                        if (ActionState.Run == action_control.ActionState
                            || ActionState.FadeIn == action_control.ActionState)
                        {
                            _skeleton.RecycleAnimation(string_animation);
                            return true;
                        }

                        if (ActionState.FadeOut == action_control.ActionState || action_control.ActionState == ActionState.ResetFadeIn)
                        {
                            ActionControl newAction = new ActionControl(string_animation, CurrentTime, RunMode, level, TimeScale, blend_time, 0, disableFade);
                            // Starting at the old action's key makes the fade-in aim at the pose
                            // the fading action last showed instead of the first key.
                            newAction.PreKeyIndex = action_control.PreKeyIndex;
                            action_control.NextAction = newAction;
                        }
                    }
                    else
                        //replace
                        action_control.NextAction = new ActionControl(string_animation, CurrentTime, RunMode, level, TimeScale, blend_time, 0, disableFade);

                    // The current action is pushed toward its end so that Update can swap in
                    // NextAction. A fade-in in progress switches to ResetFadeIn, which blends back
                    // out over the time already spent fading in. A running action starts fading
                    // out from its current key. An action already fading out keeps its timing and
                    // only gets the new NextAction.
                    if (action_control.ActionState == ActionState.FadeIn)
                    {
                        // Snapshots the pose from the last Update; UpdateResetFadeIn blends from
                        // this snapshot toward the pose the lower levels build each frame.
                        _boneTransforms.CopyTo(_resetBoneTransforms, 0);
                        action_control.ActionState = ActionState.ResetFadeIn;
                        // Example: if 120 of a 300 fade-in had passed, the reset blend also lasts
                        // 120.
                        action_control.FadeInTime = action_control.TimeCouter;
                        action_control.TimeCouter = 0f;
                    }
                    else if (action_control.ActionState == ActionState.Run)
                    {
                        action_control.ActionState = ActionState.FadeOut;
                        action_control.TimeCouter = 0f;
                        action_control.FadeOutTime = GetBlendTime(action_control);
                    }

                    return true;
                }
                else if (action_control.Level > level)
                //Insert  
                {
                    // Levels stay in ascending order, so a new lower level goes in before the
                    // first higher one. Update applies actions in list order, so higher levels
                    // blend over lower ones.
                    _actions.Items.Insert(j, new ActionControl(string_animation, CurrentTime, RunMode, level, TimeScale, blend_time, 0, disableFade));
                    return true;
                }
            }


            // No equal or higher level exists, so the action goes last; on an empty list it
            // becomes the only action.
            _actions.Items.Add(new ActionControl(string_animation, CurrentTime, RunMode, level, TimeScale, blend_time, 0, disableFade));
            return true;
        }
        /// <summary>
        /// Estimates a fade-in length. It builds the model-space pose of the first keyframe, where
        /// bones the animation does not drive keep the bind pose, and takes the largest distance
        /// any bone origin moves from the bind pose. That distance is scaled by BlendTimeBias and
        /// by the per-animation bias, which is 1 when absent. Example: a largest move of 0.25 with
        /// no bias entry gives 0.25 * 400 * 1 = 100.
        /// </summary>
        private float GetBlendTime(Animation action)
        {

            CreateOriginTransformPose();
            BoneTransform[] BoneTransforms = new BoneTransform[_skeleton.BoneCount];
            _skeleton.BindPose.CopyTo(BoneTransforms, 0);

            BoneTransform[] keyTransforms = action.Keyframes[0].Transforms;
            int[] boneIndexes = action.BoneIndics;
            for (int k = 0; k < boneIndexes.Length; k++)
            {
                int boneIndex = boneIndexes[k];
                BoneTransforms[boneIndex] = keyTransforms[k];
            }
            for (int j = 0; j < _originTransforms.Length; j++)
                _originTransforms[j] = Matrix.Identity;
            // Bone 0 is the root. Each later bone is its local matrix times its parent's result,
            // which needs every parent index to be lower than its child's so the parent is already
            // computed.
            _originTransforms[0] = BoneTransform.ToMatrix(BoneTransforms[0]) * Matrix.Identity;

            for (int j = 1; j < _originTransforms.Length; ++j)
            {
                int parentIndex = _parentIndices[j];
                _originTransforms[j] = BoneTransform.ToMatrix(BoneTransforms[j]) * _originTransforms[parentIndex];
            }
            float maxDistance = 0;
            for (int j = 0; j < _originTransforms.Length; ++j)
                maxDistance = Math.Max(maxDistance, Math.Abs(Vector3.Distance(_originTransforms[j].Translation, _originTransforms_pose[j].Translation)));
            float bias;
            if (!FadeInTimeBiasList.TryGetValue(action.Name, out bias))
                bias = 1;
            return maxDistance * BlendTimeBias * bias;
        }
        /// <summary>
        /// Same estimate for fading out, but measured at the key the action is currently on and
        /// using FadeOutTimeBiasList; an action with fading disabled gives 0.
        /// </summary>
        private float GetBlendTime(ActionControl control)
        {
            if (control.DisableFade) return 0;
            CreateOriginTransformPose();
            Animation action = control.Animation;
            BoneTransform[] BoneTransforms = new BoneTransform[_skeleton.BoneCount];
            _skeleton.BindPose.CopyTo(BoneTransforms, 0);

            // PreKeyIndex selects the pose the action is leaving, so an action stopped mid-clip is
            // measured at the key it last passed.
            BoneTransform[] keyTransforms = action.Keyframes[control.PreKeyIndex].Transforms;
            int[] boneIndexes = action.BoneIndics;
            for (int k = 0; k < boneIndexes.Length; k++)
            {
                int boneIndex = boneIndexes[k];
                BoneTransforms[boneIndex] = keyTransforms[k];
            }
            for (int j = 0; j < _originTransforms.Length; j++)
                _originTransforms[j] = Matrix.Identity;
            _originTransforms[0] = BoneTransform.ToMatrix(BoneTransforms[0]) * Matrix.Identity;

            for (int j = 1; j < _originTransforms.Length; ++j)
            {
                int parentIndex = _parentIndices[j];
                _originTransforms[j] = BoneTransform.ToMatrix(BoneTransforms[j]) * _originTransforms[parentIndex];
            }

            float maxDistance = 0;
            for (int j = 0; j < _worldTransforms.Length; ++j)
                maxDistance = Math.Max(maxDistance, Math.Abs(Vector3.Distance(_originTransforms[j].Translation, _originTransforms_pose[j].Translation)));

            float bias;
            if (!FadeOutTimeBiasList.TryGetValue(action.Name, out bias))
                bias = 1;
            return maxDistance * BlendTimeBias * bias;
        }

        /// <summary>
        /// Builds the bind pose in model space once and caches it. It also allocates the scratch
        /// array that each blend-time estimate overwrites.
        /// </summary>
        private void CreateOriginTransformPose()
        {
            if (null == _originTransforms_pose)
            {
                BoneTransform[] BoneTransforms = new BoneTransform[_skeleton.BoneCount];
                _originTransforms_pose = new Matrix[_skeleton.BoneCount];
                _skeleton.BindPose.CopyTo(BoneTransforms, 0);
                _originTransforms_pose[0] = BoneTransform.ToMatrix(BoneTransforms[0]) * Matrix.Identity;

                for (int j = 1; j < _originTransforms_pose.Length; ++j)
                {
                    int parentIndex = _parentIndices[j];
                    _originTransforms_pose[j] = BoneTransform.ToMatrix(BoneTransforms[j]) * _originTransforms_pose[parentIndex];
                }
                // The scratch array is allocated only here, so both GetBlendTime overloads must
                // call this method before they use _originTransforms.
                _originTransforms = new Matrix[_skeleton.BoneCount];
            }
        }

        // Remove action with given name.
        public void RemoveAction(string ActionName)
        {
            // Starts a fade-out on the first action with that name. Update then drops it, or swaps
            // in its NextAction, once the fade ends. Later actions with the same name are
            // untouched, and an unknown name does nothing.
            for (int i = 0; i < _actions.Count; ++i)
            {
                ActionControl action_control = _actions[i];
                if (action_control.Animation.Name == ActionName)
                {
                    action_control.TimeCouter = 0f;
                    action_control.ActionState = ActionState.FadeOut;
                    // Resetting PreTime makes the first fade step measure from now rather than
                    // from the action's last update.
                    action_control.PreTime = CurrentTime;
                    action_control.FadeOutTime = GetBlendTime(action_control);
                    return;
                }
            }
        }
        /// <summary>
        /// Same as the name overload, but it matches the first action on the given level.
        /// </summary>
        public void RemoveAction(UInt32 level)
        {
            for (int i = 0; i < _actions.Count; ++i)
            {
                ActionControl action_control = _actions[i];
                if (action_control.Level == level)
                {
                    action_control.TimeCouter = 0f;
                    action_control.ActionState = ActionState.FadeOut;
                    action_control.PreTime = CurrentTime;
                    action_control.FadeOutTime = GetBlendTime(action_control);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the live collection, so any change the caller makes affects playback.
        /// </summary>
        public ActionCollection GetActions()
        {
            return _actions;
        }

        /// <summary>
        /// Valid after Update; before the first Update the array holds all-zero matrices.
        /// </summary>
        public Matrix GetBoneWorldMatrix(int index)
        {
            return _worldTransforms[index];
        }
        public int GetBoneIndex(String bone_name)
        {
            return _skeleton.GetIndexOfBone(bone_name);
        }
        /// <summary>
        /// Returns null when the model manager has no source by that name. A skin already on the
        /// same level is disposed and replaced in place. Otherwise the new skin goes before the
        /// first higher level, which keeps SkinList sorted by level so that Render draws lower
        /// levels first.
        /// </summary>
        public Skin AddSkin(String skin_name, uint level, EffectType etype, bool default_map)
        {
            var source = _animator.SkinModelManager.GetSource(skin_name);
            if (null == source) return null;
            var skin = new Skin(source, level, etype, default_map, _animator);

            bool placed = false;
            for (int j = 0; j < _skin_collection.SkinList.Count; j++)
            {
                Skin skin_control = _skin_collection[j];

                if (skin_control.Level == level)
                {
                    skin_control.Dispose();

                    _skin_collection.SkinList[j] = skin;
                    placed = true;
                    break;
                }

                if (skin_control.Level > level)
                {
                    _skin_collection.SkinList.Insert(j, skin);
                    placed = true;
                    break;
                }
            }
            if (!placed)
                _skin_collection.SkinList.Add(skin);
            #region update light & fog

            // The new skin gets the player's current lights and fog, so it matches the skins added
            // before it.
            for (int j = 0; j < _lights.Count; ++j)
            {
                var light = _lights[j];
                skin.SetLight(light);
            }

            skin.SetFog(_fog);
            #endregion

            // Raised once the skin has its lights and fog; SelectedPlayer, for one, reads the part
            // lights at this point.
            if (null != SkinAddEvent)
                SkinAddEvent(this, (new SkinEventArgs(skin, SkinEventType.Add)));

            // Routes the skin's DisposeEvent to OnSkinRemove, which raises it again as
            // SkinRemoveEvent.
            skin.DisposeEvent += new EventHandler(OnSkinRemove);
            return skin;
        }
        /// <summary>
        /// Disposes and removes the first skin with that name; an unknown name does nothing.
        /// </summary>
        public void RemoveSkin(String skin_name)
        {
            for (int i = 0; i < _skin_collection.SkinList.Count; i++)
            {
                Skin skin_control = _skin_collection[i];

                if (skin_control.SkinName == skin_name)
                {
                    skin_control.Dispose();
                    _skin_collection.SkinList.RemoveAt(i);
                    return;
                }
            }
        }
        public void RemoveSkin(UInt32 level)
        {
            for (int i = 0; i < _skin_collection.SkinList.Count; i++)
            {
                Skin skin_control = _skin_collection[i];

                if (skin_control.Level == level)
                {
                    skin_control.Dispose();
                    _skin_collection.SkinList.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Disposes every skin, hands the skeleton back to the animator's manager and unregisters
        /// from the animator before it raises DisposeEvent, so handlers already see IsDispose as
        /// true. Update must not run afterwards, because the skeleton reference is cleared.
        /// </summary>
        public void Dispose()
        {
            if (_skin_collection != null)
            {
                _skin_collection.SkinList.ForEach(s => s.Dispose());
                _skin_collection = null;
            }
            _animator.SkeletonManager.Recycle(_skeleton);
            _skeleton = null;
            _animator.RemovePlayer(this);
            IsDispose = true;

            if (null != DisposeEvent)
            {
                DisposeEvent(this, null);
            }
        }
        
        /// <summary>
        /// The order matters. The pose is reset to the bind pose, each action in ascending level
        /// writes or blends its bones, and only then are world and skin matrices rebuilt. When an
        /// action reports it has finished, its NextAction takes its place, or it is removed if it
        /// has none, and its animation is recycled.
        /// </summary>
        public void Update()
        {
            _skeleton.BindPose.CopyTo(_boneTransforms, 0);
            for (int i = 0; i < _actions.Count; )
            {
                ActionControl action_control = _actions[i];
                bool remove = UpdateAction(action_control);
                ActionControl next_action = action_control.NextAction;
                if (null != next_action)
                {
                    if (remove)
                    {
                        // The successor starts timing from this frame, not from the moment it was
                        // queued.
                        next_action.PreTime = action_control.PreTime;
                        _actions.Items[i] = action_control.NextAction;
                        _skeleton.RecycleAnimation(action_control.Animation);
                    }
                }
                else
                {
                    if (remove)
                    {
                        _actions.Items.RemoveAt(i);
                        _skeleton.RecycleAnimation(action_control.Animation);
                        // The index is not advanced, because the following action has shifted into
                        // slot i.
                        continue;
                    }
                }
                i++;
            }
            UpdateWorldTransforms();
            UpdateSkinTransforms();
        }
        /// <summary>
        /// Draws each skin in SkinList order with the skin matrices from the last Update.
        /// </summary>
        public void Render()
        {
            foreach (var skin in _skin_collection.SkinList)
            {
                skin.Render(_skinTransforms);
            }
        }
        internal void SetLight(DirectLight light)
        {
            foreach (var skin in _skin_collection.SkinList)
            {
                skin.SetLight(light);
            }
        }
        #region event handler
        /// <summary>
        /// Ignores senders that are not a Skin; otherwise it raises SkinRemoveEvent with the player
        /// as sender.
        /// </summary>
        internal void OnSkinRemove(Object sender, EventArgs e)
        {
            Skin skin_sender = sender as Skin;

            if (skin_sender != null)
            {
                if (null != SkinRemoveEvent)
                {
                    SkinRemoveEvent(this, (new SkinEventArgs(skin_sender, SkinEventType.Remove)));
                }
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// Advances the action by the time since it last ran and dispatches on its state. Only the
        /// reset-fade-in and fade-out branches can report that the action is done. Any state other
        /// than the three named ones is treated as fading out.
        /// </summary>
        private bool UpdateAction(ActionControl control)
        {
            float diff = (float)(CurrentTime - control.PreTime);
            control.PreTime = CurrentTime;
            bool needremove = false;
            switch (control.ActionState)
            {
                case ActionState.Run:
                    UpdateRun(control, diff);
                    break;
                case ActionState.FadeIn:
                    UpdateFadeIn(control, diff);
                    break;
                case ActionState.ResetFadeIn:
                    needremove = UpdateResetFadeIn(control, diff);
                    break;
                default:
                    needremove = UpdateFadeOut(control, diff);
                    break;
            }

            return needremove;
        }

        /// <summary>
        /// Blends every bone from the snapshot taken in ActivateAction toward the pose built so far
        /// this frame. Example: a FadeInTime of 120 and a TimeCouter of 60 give progress 0.5.
        /// </summary>
        private bool UpdateResetFadeIn(ActionControl control, float escapeTime)
        {
            float time_count = control.TimeCouter + escapeTime;

            control.TimeCouter = time_count;

            Animation string_animation = control.Animation;

            // Once FadeInTime has passed, the action reports done without touching the pose. A
            // FadeInTime of 0 also returns here, as long as the elapsed time is not negative, so
            // the division below is never reached with it.
            if (time_count >= control.FadeInTime)
            {
                return true;
            }
            float progress = time_count / control.FadeInTime;
            for (int i = 0; i < _resetBoneTransforms.Length; i++)
            {
                _boneTransforms[i] = BoneTransform.Lerp(_resetBoneTransforms[i], _boneTransforms[i], progress);
            }
            control.TimeCouter = time_count;
            return false;
        }
        /// <summary>
        /// Blends the driven bones from the pose beneath toward the key at PreKeyIndex.
        /// </summary>
        private void UpdateFadeIn(ActionControl control, float escapeTime)
        {
            float time_count = control.TimeCouter + escapeTime;

            control.TimeCouter = time_count;

            Animation string_animation = control.Animation;

            // When the fade completes, playback time jumps to that key's scaled time and the
            // leftover goes to UpdateRun. Example: a FadeInTime of 200 and a count of 230 continue
            // running 30 past the key.
            if (time_count >= control.FadeInTime)
            {
                control.ActionState = ActionState.Run;
                control.TimeCouter = (string_animation.Keyframes[control.PreKeyIndex].Time) * control.TimeScale;
                UpdateRun(control, time_count - control.FadeInTime);
                return;
            }

            BoneTransform[] keyframe_trans
                = string_animation.Keyframes[control.PreKeyIndex].Transforms;

            int[] bone_indics = string_animation.BoneIndics;

            float progress = time_count / control.FadeInTime;



            for (int i = 0; i < bone_indics.Length; ++i)
            {
                int bone_index = bone_indics[i];
                _boneTransforms[bone_index]
                    = BoneTransform.Lerp(_boneTransforms[bone_index],
                    keyframe_trans[i], progress);
            }

            control.TimeCouter = time_count;
        }

        /// <summary>
        /// Blends the driven bones from the key at PreKeyIndex back toward the pose beneath:
        /// progress 0 shows the key and 1 the underlying pose. It returns true once FadeOutTime has
        /// passed, so Update removes or replaces the action; a FadeOutTime of 0 finishes on the
        /// first call.
        /// </summary>
        private bool UpdateFadeOut(ActionControl control, float escapeTime)
        {
            float time_count = control.TimeCouter + escapeTime;

            control.TimeCouter = time_count;

            Animation string_animation = control.Animation;

            if (time_count < control.FadeOutTime)
            {

                int[] bone_indics = string_animation.BoneIndics;

                Keyframe keyframe = string_animation.Keyframes[control.PreKeyIndex];

                BoneTransform[] keyframe_trans = keyframe.Transforms;

                float progress = time_count / control.FadeOutTime;

                for (int i = 0; i < bone_indics.Length; ++i)
                {
                    int bone_index = bone_indics[i];

                    _boneTransforms[bone_index]
                        = BoneTransform.Lerp(keyframe_trans[i], _boneTransforms[bone_index],
                        progress);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Advances playback time, handles running past the duration according to the run mode,
        /// then interpolates between the two keys around the current time. Keyframe times are
        /// multiplied by TimeScale, so a scale of 2 places each key twice as late.
        /// </summary>
        private void UpdateRun(ActionControl control, float escapeTime)
        {
            float time_count = control.TimeCouter + escapeTime;

            Animation string_animation = control.Animation;
            int[] bone_indics = string_animation.BoneIndics;
            #region doing

            if (time_count > control.DurationTime)
            {
                switch (control.ActionRunMode)
                {
                    // Circle wraps the time. With a duration of 1000, a count of 1050 continues at
                    // 50 from the first key. A zero duration restarts at 0, because a float modulo
                    // by zero would give NaN.
                    case ActionRunMode.Circle:
                        if (time_count > control.DurationTime)
                        {
                            if (0f == control.DurationTime)
                            {
                                time_count = 0f;
                            }
                            else
                            {
                                time_count %= control.DurationTime;
                            }
                        }

                        control.PreKeyIndex = 0;
                        break;
                    // DelayCircle holds the last key and adds up the time spent past the end. Once
                    // that total exceeds 1000, the clip wraps like Circle and the counter is
                    // cleared.
                    case ActionRunMode.DelayCircle:
                        if (control.DelayTimeCounter == null)
                        {
                            control.DelayTimeCounter = escapeTime;
                        }
                        else
                        {
                            control.DelayTimeCounter += escapeTime;
                        }
                        if (control.DelayTimeCounter > 1000f)
                        {
                            if (0f == control.DurationTime)
                            {
                                time_count = 0f;
                            }
                            else
                            {
                                time_count %= control.DurationTime;
                            }
                            control.DelayTimeCounter = null;
                            control.PreKeyIndex = 0;
                        }
                        else
                        {
                            // TimeCouter is not advanced while holding, so the later wrap uses the
                            // end-of-clip time plus one frame's step rather than the whole wait.
                            control.PreKeyIndex = string_animation.KeyframeCount - 1;
                            BoneTransform[] keyframe_transProc = string_animation.Keyframes[string_animation.KeyframeCount - 1].Transforms;

                            // Hold the last frame on all of the action bones.
                            for (int k = 0; k < keyframe_transProc.Length; ++k)
                                _boneTransforms[bone_indics[k]] = keyframe_transProc[k];

                            return;
                        }

                        break;
                    // OnceNoReset keeps showing the last key; the action never finishes on its own
                    // and needs RemoveAction or a replacement to end.
                    case ActionRunMode.OnceNoReset:
                        control.PreKeyIndex = string_animation.KeyframeCount - 1;
                        BoneTransform[] keyframe_transo = string_animation.Keyframes[string_animation.KeyframeCount - 1].Transforms;

                        // Hold the last frame on all of the action bones.
                        for (int k = 0; k < keyframe_transo.Length; ++k)
                            _boneTransforms[bone_indics[k]] = keyframe_transo[k];

                        control.TimeCouter = time_count;
                        return;
                    default:
                        // Any other mode plays once, then fades out from the last key and carries
                        // the time past the end into the first fade step.
                        if (time_count > control.DurationTime)
                        {
                            // Fade out from the last key toward the pose beneath, starting this frame.
                            control.TimeCouter = 0f;
                            control.ActionState = ActionState.FadeOut;
                            control.PreKeyIndex = string_animation.KeyframeCount - 1;
                            control.FadeOutTime = GetBlendTime(control);
                            UpdateFadeOut(control, time_count - control.DurationTime);
                            return;
                        }
                        break;
                }
            }

            #endregion

            // Search the correct time to perfrom the transformation for all of the action
            // bones.
            int start_index = control.PreKeyIndex;
            // The search starts at the last key used, on the assumption that time only moves
            // forward; a wrap resets PreKeyIndex to 0 first. It stops at the first key at or after
            // the current time, or at the last key. Example: keys at 0, 100 and 200, scale 1 and
            // time 150 give start_index 2, pre_index 1 and progress (150-100)/(200-100) = 0.5.
            int end_index = string_animation.KeyframeCount - 1;
            for (int i = start_index; i < end_index; ++i)
            {
                if (string_animation.Keyframes[i].Time * control.TimeScale
                    >= time_count)
                {
                    break;
                }
                ++start_index;
            }

            Keyframe next_keyframe = string_animation.Keyframes[start_index];
            var _nextTransform = next_keyframe.Transforms;

            bone_indics = string_animation.BoneIndics;

            if (0 == start_index)  // The first frame of the section of the frames.
            {
                for (int i = 0; i < _nextTransform.Length; i++)
                    _boneTransforms[bone_indics[i]] = _nextTransform[i];
                control.PreKeyIndex = start_index;
            }
            else // We should perform the interpolation transformation for all of the 
            // action bones.
            {

                int pre_index = start_index - 1;

                BoneTransform[] pre_keyframe_trans
                    = string_animation.Keyframes[pre_index].Transforms;

                float pre_keyframe_time
                    = string_animation.Keyframes[pre_index].Time * control.TimeScale;

                float time_alapsed = time_count - pre_keyframe_time;
                float time_between = string_animation.Keyframes[start_index].Time
                    * control.TimeScale - pre_keyframe_time;

                float progress = time_alapsed / time_between;

                // The clamp holds the last key between its time and the end of the duration.
                if (progress > 1) progress = 1;

                for (int i = 0; i < bone_indics.Length; ++i)
                {
                    int bone_index = bone_indics[i];

                    _boneTransforms[bone_index]
                        = BoneTransform.Lerp(pre_keyframe_trans[i],
                        _nextTransform[i], progress);
                }
                // PreKeyIndex stores the earlier key, so the next search resumes from it and a
                // fade-out starts at it.
                control.PreKeyIndex = pre_index;
            }
            control.TimeCouter = time_count;
        }

        /// <summary>
        /// Builds world matrices from the root down. Bone 0 takes RootTransform, and each later
        /// bone multiplies its local matrix by its parent's world matrix, which requires parents to
        /// come before their children.
        /// </summary>
        private void UpdateWorldTransforms()
        {
            _worldTransforms[0] = BoneTransform.ToMatrix(_boneTransforms[0]) * _rootTransform;

            for (int j = 1; j < _worldTransforms.Length; j++)
            {
                int parentIndex = _parentIndices[j];

                _worldTransforms[j] = BoneTransform.ToMatrix(_boneTransforms[j]) * _worldTransforms[parentIndex];
            }
        }

        /// <summary>
        /// The inverse bind matrix first takes a vertex out of bind space, then the animated world
        /// matrix places it; Render passes these products to each skin.
        /// </summary>
        private void UpdateSkinTransforms()
        {
            for (int j = 0; j < _skinTransforms.Length; j++)
            {
                _skinTransforms[j] = _inverseBindPose[j] * _worldTransforms[j];
            }
        }

        #endregion

        #region Data Members

        private Matrix _rootTransform = Matrix.Identity;
        /// <summary>
        /// Optional per-animation multipliers keyed by animation name and shared by all players; a
        /// missing name counts as 1.
        /// </summary>
        internal static Dictionary<string, float> FadeInTimeBiasList = new Dictionary<string, float>();
        internal static Dictionary<string, float> FadeOutTimeBiasList = new Dictionary<string, float>();
        /// <summary>
        /// Turns the largest bone displacement into a blend time, in the same units as CurrentTime.
        /// </summary>
        private static readonly int BlendTimeBias = 400;
        /// <summary>
        /// Number of lights created for the player's LightCollection.
        /// </summary>
        private static readonly int lightCount = 3;

        private SkinCollection _skin_collection;
        private Skeleton _skeleton;
        private LightCollection _lights;
        private Fog _fog;
        private int[] _parentIndices;
        private Matrix[] _inverseBindPose;
        private ActionCollection _actions;
        private bool _visible;

        private BoneTransform[] _boneTransforms;
        private Matrix[] _worldTransforms;
        private Matrix[] _skinTransforms;

        private Matrix[] _testTransforms;
        private Matrix[] _originTransforms_pose;
        private Matrix[] _originTransforms;
        /// <summary>
        /// Pose snapshot used by the ResetFadeIn blend.
        /// </summary>
        private BoneTransform[] _resetBoneTransforms;

        private Animator _animator;


        #endregion
    }
}
