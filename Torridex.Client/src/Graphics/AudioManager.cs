/*
 * Plays a named UI sound from the Sounds folder unless the account's settings mute it.
 */
using System;
using System.IO;
using System.Media;

namespace Torridex.Client.Graphics
{
    /// <summary>
    /// 界面音效：程序目录 Sounds/{名称}.wav；个人设置关闭声音时不播放。
    /// </summary>
    public class AudioManager
    {
        public static readonly AudioManager Singleton = new AudioManager();

        public void uiSoundSound(string name)
        {
            // The global mute is checked first; when no account is logged in, every sound plays.
            if (AppData.PersonalSettings != null && AppData.PersonalSettings.CloseSound)
            {
                return;
            }
            // Per-kind switches match by enum name; for example, the name Message is muted by
            // CloseContactMessageSound.
            if (AppData.PersonalSettings != null && (name == Sounds.Message.ToString() && AppData.PersonalSettings.CloseContactMessageSound
                || name == Sounds.ChamberMessage.ToString() && AppData.PersonalSettings.CloseChamberMessageSound))
            {
                return;
            }
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds", name + ".wav");
            // A missing file is skipped silently, and SoundPlayer.Play plays asynchronously, so
            // the call returns at once.
            if (File.Exists(path))
            {
                new SoundPlayer(path).Play();
            }
        }
    }
}
