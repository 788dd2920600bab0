/*
 * Checks WordsBuilder's line layout using only glyph sizes, and checks that ChatBubble ignores
 * empty or null text. The private static BuildLocal is called through reflection. The offset of
 * each glyph comes back in its size field, and the line index and block size come back through out
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using NorneTo.TalkBubble;
using Torridex.Zdh;
using Xunit;

namespace Torridex.Tests
{
    // Glyph textures need GDI+ and a GraphicsDevice: the layout is run on glyph widths alone.
    public class TalkBubbleTests
    {
        private static (List<CharInfo> pos, int lines, float width, float height) Layout(params float[] widths)
        {
            // The last three null slots are out arguments that Invoke fills with the line index,
            // block width and block height.
            var args = new object[] { widths.Select(w => new CharInfo(new Vector2(w, 16), null)).ToList(), 13, 1.7777778f, null, null, null };
            // BuildLocal is private and static, which is why the NonPublic and Static binding
            // flags are needed.
            var pos = (List<CharInfo>)typeof(WordsBuilder).GetMethod("BuildLocal", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return (pos, (int)args[3], (float)args[4], (float)args[5]);
        }

        [Fact]
        public void WordsBuilder_lays_glyphs_into_lines_and_measures_the_block()
        {
            var one = Layout(5, 7);
            // The second glyph starts at the first one's width of 5. The block is 5+7=12 wide and
            // one line of 13 high.
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(5, 0) }, one.pos.Select(c => c.size));
            Assert.Equal((0, 12f, 13f), (one.lines, one.width, one.height));

            // line width (int)(sqrt(99 * 13 * 16/9) + 12) = 59: the fifth glyph wraps; the last line (51) is the widest
            var two = Layout(12, 12, 12, 12, 12, 3, 12, 12, 12);
            Assert.Equal(new[] { 0f, 12, 24, 36, 0, 12, 15, 27, 39 }, two.pos.Select(c => c.size.X));
            Assert.Equal(new[] { 0f, 0, 0, 0, 13, 13, 13, 13, 13 }, two.pos.Select(c => c.size.Y));
            Assert.Equal((1, 51f, 26f), (two.lines, two.width, two.height));
        }

        [Fact]
        public void ChatBubble_ignores_empty_text()
        {
            var bubble = new ChatBubble(new ChatBubbleManager(null));
            bubble.Add("", 0);
            // Neither call queues any text.
            bubble.Add(null, 0);
            Assert.Null(bubble.CurrentText);
            bubble.Update(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16)), 100, 200, 0.5f);
            // The test passes as long as updating and rendering with nothing queued, and a null
            // argument, does not throw.
            bubble.Render(null);
        }
    }
}
