/*
 * Four named bubble states, with no values or behaviour attached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace NorneTo.TalkBubble {
	internal enum BubbleState {
        Start,
		Run,
		Stop,
		HandUp,
	};
}
