/*
 * Holds one CharactarBehavior value together with its display text and description, as three plain
 * get/set properties with no validation and null defaults for the strings.
 */
namespace Torridex.Client
{
    public class BehaviorItem
    {
        private Torridex.Client.CharactarBehavior behavior;
        private string text;
        private string description;
        public Torridex.Client.CharactarBehavior Behavior
        {
            get { return behavior; }
            set { behavior = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

    }
}
