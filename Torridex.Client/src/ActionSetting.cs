/*
 * Holds the behaviour choices offered to a selector and the one chosen, in a form that
 * XmlSerializer can round-trip. The list is serialized only through the array property.
 */
using System.Collections.Generic;

namespace Torridex.Client
{
    /// <summary>
    /// 行为选择器的设置：列出的动作（TheList）与选定的动作（Value，Normal 为不做表态）。
    /// </summary>
    public class ActionSetting
    {
        /// <summary>
        /// These are the default choices in display order. Normal comes first and is also the
        /// starting Value.
        /// </summary>
        private List<CharactarBehavior> _theList = new List<CharactarBehavior>
        {
            CharactarBehavior.Normal, CharactarBehavior.BusyWorking, CharactarBehavior.DisapprovingLook,
            CharactarBehavior.Drinking, CharactarBehavior.Drowsiness, CharactarBehavior.Dumbfounded,
            CharactarBehavior.HandShake, CharactarBehavior.hello, CharactarBehavior.HiThere, CharactarBehavior.NoIdea,
            CharactarBehavior.Public, CharactarBehavior.Redface, CharactarBehavior.Sadbye, CharactarBehavior.Sweat,
            CharactarBehavior.Victory, CharactarBehavior.Pause, CharactarBehavior.Thinking, CharactarBehavior.Celebration
        };
        private CharactarBehavior _value = CharactarBehavior.Normal;

        [System.Xml.Serialization.XmlIgnore]
        public List<CharactarBehavior> TheList
        {
            get { return _theList; }
            set { _theList = value; }
        }

        /// <summary>
        /// TheList in the settings file: an array is set as a whole when read, where a list would be appended to the defaults.
        /// </summary>
        [System.Xml.Serialization.XmlArray("TheList")]
        public CharactarBehavior[] TheListItems
        {
            // The getter returns a copy, so edits to the returned array don't reach the list. The
            // setter copies too, so a read file replaces the whole list.
            get { return _theList.ToArray(); }
            set { _theList = new List<CharactarBehavior>(value); }
        }

        public CharactarBehavior Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
