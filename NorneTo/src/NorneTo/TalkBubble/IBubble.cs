/*
 * Declares what a drawable bubble exposes: a background texture and its size, a tint, a scale for
 * each axis, a position, a draw depth and a visibility flag. The bubble is drawn through Render
 * with a caller-supplied SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NorneTo.TalkBubble
{
    internal interface IBubble
	{
		Texture2D BackGround { get; set; }
		float Width { get; }
		float Height { get; }

		Color Color { get; set; }

		float WidthScale { get; set; }
		float HeightScale { get; set; }
		float Coord_x { get; set; }
		float Coord_y { get; set; }
		float Depth { get; set; }

		//true : Render 
		bool Visable { get; set; }

		void Render(SpriteBatch sprite_batch);
	}
}
