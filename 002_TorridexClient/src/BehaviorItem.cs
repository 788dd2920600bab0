namespace Torridex.Client
{
    /// <summary>
    /// List entry pairing a CharactarBehavior with the caption and description shown for it.
    /// </summary>
    public class BehaviorItem
    {
        private Torridex.Client.CharactarBehavior behavior;
        private string text;
        private string description;
        public Torridex.Client.CharactarBehavior Behavior
        {
            get { return null; }
            set { }
        }
        public string Text
        {
            get { return null; }
            set { }
        }
        public string Description
        {
            get { return null; }
            set { }
        }

    }
}
