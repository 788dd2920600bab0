/*
 * Describes the playback state of animation actions and the event data about skins. SkinEventArgs
 * carries a Skin and the kind of event, both set once in its constructor. ActionControl holds one
 * running animation instance: its priority level, run mode, fade times, time scale and a duration
 * scaled from the animation's length, plus internal counters for elapsed time, the last key index
 * and a link to a following action. ActionCollection wraps a list of these controls; outside the
 * assembly it can only be counted, indexed and enumerated, and assembly code changes it through
 * Items.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;


namespace Torridex.SkeletalAnimation
{
    /// <summary>
    /// Arguments of SkinEevent
    /// </summary>
    public class SkinEventArgs : EventArgs
    {
        Skin _skin;
        SkinEventType _event_type;

        public Skin Skin
        {
            get { return _skin; }
            private set { _skin = value; }
        }

        public SkinEventType EventType
        {
            get { return _event_type; }
            private set { _event_type = value; }
        }

        public SkinEventArgs(Skin skin, SkinEventType event_type)
        {
            this.Skin = skin;
            this.EventType = event_type;
        }
    }

    /// <summary>
    /// Action controler
    /// </summary>
    public class ActionControl
    {
        #region PROPERTY
        public string AnimationName
        {
            // Reads through to the animation, which the constructor always sets from its argument.
            get { return Animation.Name; }
        }

        uint _level;
        /// <summary>
        /// Action priority level
        /// </summary>
        public uint Level
        {
            get { return _level; }
            private set { _level = value; }
        }
        ActionRunMode _run_mode;
        public ActionRunMode ActionRunMode
        {
            get { return _run_mode; }
            internal set { _run_mode = value; }
        }
        bool _disable_fade;
        public bool DisableFade
        {
            get { return _disable_fade; }
            set { _disable_fade = value; }
        }
        float _time_scale;
        public float TimeScale
        {
            get { return _time_scale; }
            private set { _time_scale = value; }
        }
        float _fade_in_time;
        public float FadeInTime
        {
            get { return _fade_in_time; }
            internal set { _fade_in_time = value; }
        }
        float _fade_out_time;
        public float FadeOutTime
        {
            get { return _fade_out_time; }
            internal set { _fade_out_time = value; }
        }
        float _duration_time;
        public float DurationTime
        {
            get { return _duration_time; }
            internal set { _duration_time = value; }
        }

        Animation _animation;
        internal Animation Animation
        {
            get { return _animation; }
            private set { _animation = value; }
        }
        float _time_counter;
        internal float TimeCouter
        {
            get { return _time_counter; }
            set { _time_counter = value; }
        }
        /// <summary>
        /// Double while the elapsed counter is float; the constructor seeds it with the begin time,
        /// and the key index starts at 0.
        /// </summary>
        double _pre_time;
        internal double PreTime
        {
            get { return _pre_time; }
            set { _pre_time = value; }
        }
        int _pre_key_index;
        internal int PreKeyIndex
        {
            get { return _pre_key_index; }
            set { _pre_key_index = value; }
        }
        ActionState _action_state;
        internal ActionState ActionState
        {
            get { return _action_state; }
            set { _action_state = value; }
        }
        ActionControl _next_action;
        internal ActionControl NextAction
        {
            get { return _next_action; }
            set { _next_action = value; }
        }
        /// <summary>
        /// Nullable, so it can hold no value at all, which is distinct from a delay of zero.
        /// </summary>
        float? _delay_time_counter;
        internal float? DelayTimeCounter
        {
            get { return _delay_time_counter; }
            set { _delay_time_counter = value; }
        }
        #endregion

        /// <summary>
        /// ActionState starts at FadeIn.
        /// </summary>
        internal ActionControl(Animation Animation, double BeginTime, ActionRunMode RunMode, uint level, float time_scale, float fade_in_time, float fade_out_time, bool disableFade)
        {
            this.Animation = Animation;
            this.TimeCouter = 0;
            this.PreTime = BeginTime;
            this.ActionRunMode = RunMode;
            this.PreKeyIndex = 0;
            this.ActionState = ActionState.FadeIn;
            this.Level = level;
            TimeScale = time_scale;
            FadeInTime = fade_in_time;
            FadeOutTime = fade_out_time;
            DurationTime = Animation.DurationTime * time_scale;
            DisableFade = disableFade;
        }

        /// <summary>
        /// Change the time control of this action.
        /// </summary>
        public void ChangeTimeControl(float time_scale, float fade_in_time, float fade_out_time)
        {
            // The counter is rescaled by the ratio of the new scale to the old one, and the
            // duration is the animation length times the new scale, as in the constructor. From a
            // scale of 0 the counter is kept.
            if (0 != this.TimeScale) TimeCouter *= time_scale / this.TimeScale;
            this.TimeScale = time_scale;
            this.DurationTime = Animation.DurationTime * time_scale;
            // Negative fade times are clamped to 0, so -0.5 becomes 0; zero and positive values
            // are kept as they are.
            if (fade_out_time < 0)
            {
                FadeOutTime = 0;
            }
            else
            {
                FadeOutTime = fade_out_time;
            }
            if (fade_in_time < 0)
            {
                FadeInTime = 0;
            }
            else
            {
                FadeInTime = fade_in_time;
            }
        }

        /// <summary>
        /// Change the time scale of this action
        /// </summary>
        public void ChangeTimeScale(float time_scale)
        {
            // Going from scale 1 to 2 turns a counter of 0.5 into 1.0, and a 3 second animation
            // then lasts 6. A new scale of 0 sets both the counter and the duration to 0, and a
            // later change away from 0 leaves that counter at 0.
            if (0 != TimeScale) TimeCouter *= time_scale / TimeScale;
            TimeScale = time_scale;
            this.DurationTime = Animation.DurationTime * time_scale;
        }
    }

    /// <summary>
    /// List of ActionControl.
    /// </summary>
    public class ActionCollection:System.Collections.IEnumerable
    {
        #region PROPERTY & FIELD

        /// <summary>
        /// Created once by the constructor and never replaced, so Items always returns the same
        /// list.
        /// </summary>
        List<ActionControl> _items;

        /// <summary>
        /// Internal and mutable; the public members only read from it.
        /// </summary>
        internal List<ActionControl> Items
        {
            get { return _items; }
        }

        #endregion

        internal ActionCollection()
        {
            this._items = new List<ActionControl>();
        }

        public int Count
        {
            get { return _items.Count; }
        }
        /// <summary>
        /// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public ActionControl this[int index]
        {
            get { return _items[index]; }
        }

        #region IENUM INTERFACE
        /// <summary>
        /// Implemented explicitly and non-generically, so foreach over the collection yields items
        /// typed as object unless the loop variable is declared as ActionControl.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
        #endregion
    }
}
