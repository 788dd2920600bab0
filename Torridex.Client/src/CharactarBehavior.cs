namespace Torridex.Client
{
    /// <summary>
    /// 交谈方式。
    /// </summary>
    public enum CharactarBehavior
    {
        /// <summary>
        /// 0 无交谈。
        /// </summary>
        None,
        /// <summary>
        /// 1 站立。
        /// </summary>
        stand,
        /// <summary>
        /// 2 跑。
        /// </summary>
        run,
        /// <summary>
        /// 3 走。
        /// </summary>
        walk,
        /// <summary>
        /// 4 交谈。
        /// </summary>
        talk,
        /// <summary>
        /// 6 打招呼。
        /// </summary>
        hello = 6,
        /// <summary>
        /// 7 告别。
        /// </summary>
        bye,
        /// <summary>
        /// 8 点头。
        /// </summary>
        nod,
        /// <summary>
        /// 9 赞同。
        /// </summary>
        thumb,
        /// <summary>
        /// 10 OK。
        /// </summary>
        ok,
        /// <summary>
        /// 11 鼓掌。
        /// </summary>
        applaud,
        /// <summary>
        /// 12 大笑。
        /// </summary>
        laughter,
        /// <summary>
        /// 13 摇头。
        /// </summary>
        shake_head,
        /// <summary>
        /// 14 耸肩。
        /// </summary>
        shrug_shoulders,
        /// <summary>
        /// 32 站着思考。
        /// </summary>
        idle_0 = 32,
        /// <summary>
        /// 33 站着无聊。
        /// </summary>
        idle_1,
        /// <summary>
        /// 34 站着等待。
        /// </summary>
        idle_2,
        /// <summary>
        /// 35 站着其它。
        /// </summary>
        idle_3,
        /// <summary>
        /// 36 站着抬手肘。
        /// </summary>
        idle_4,
        /// <summary>
        /// 48 座椅就坐过程动画 炉石圆桌。
        /// </summary>
        sit_0 = 48,
        /// <summary>
        /// 49 坐椅片刻后自动播放动作 炉石圆桌。
        /// </summary>
        sit_0_idle,
        /// <summary>
        /// 50 座椅就坐过程动画 火炬之光中会。
        /// </summary>
        sit_1,
        /// <summary>
        /// 51 坐椅片刻后自动播放动作 火炬之光中会。
        /// </summary>
        sit_1_idle,
        /// <summary>
        /// 52 座椅就坐过程动画 龙爪光之厅。
        /// </summary>
        sit_2,
        /// <summary>
        /// 53 坐椅片刻后自动播放动作 龙爪光之厅。
        /// </summary>
        sit_2_idle,
        /// <summary>
        /// 64 跪地过程。
        /// </summary>
        sit_ground_proc = 64,
        /// <summary>
        /// 65 待其自动播放片刻后进入的跪地状态。
        /// </summary>
        sit_ground,
        /// <summary>
        /// 66 侧躺过程。
        /// </summary>
        lay_side_ground_proc,
        /// <summary>
        /// 67 侧躺姿态。
        /// </summary>
        lay_side_ground,
        /// <summary>
        /// 68 躺地。
        /// </summary>
        lay_ground,
        /// <summary>
        /// 69 趴地。
        /// </summary>
        prostrate_ground,
        /// <summary>
        /// 80 常态（行为选择器中不做表态）。
        /// </summary>
        Normal = 80,
        /// <summary>
        /// 81 暂停，不在此处但没有离开。
        /// </summary>
        Pause,
        /// <summary>
        /// 82 公共状态。
        /// </summary>
        Public,
        BusyWorking,
        DisapprovingLook,
        Drinking,
        Drowsiness,
        Dumbfounded,
        HandShake,
        HiThere,
        NoIdea,
        Redface,
        Sadbye,
        Sweat,
        Victory,
        Thinking,
        Celebration
    }
}
