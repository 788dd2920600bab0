using System.Collections.Generic;
using Torridex.Renderer;
using Microsoft.Xna.Framework.Graphics;
using Torridex.SkeletalAnimation;
using Microsoft.Xna.Framework;
using Torridex.Zdh;
using System.Windows.Media;
using System.Windows;
using Torridex.Zdh.Common;
using System.Drawing.Imaging;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Avatar in a room with a floating name label and an optional chat bubble drawn at its map
    /// point.
    /// </summary>
    public class Onliner : Charactar
    {
        private MappedText _mtName;
        private ChatBubble _chatBubble;

        public ChatBubble ChatBubble
        {
            get
            {
                return _chatBubble;
            }
            set
            {
                _chatBubble = value;
            }
        }

        public MappedText MtName
        {
            get
            {
                return _mtName;
            }
            set
            {
                _mtName = value;

                // Clamps X so the name label fits in the room; below 60 the avatar is moved to 30
                // pixels from the right edge instead. Example: room width 800, label 120 gives a
                // cap of 680 and a fallback of 650.
                MapPoint.X = MapPoint.X > (_roomSize.Width - _mtName.ArtSize.Width) ? (_roomSize.Width - _mtName.ArtSize.Width) : MapPoint.X;
                MapPoint.X = MapPoint.X > 60 ? MapPoint.X : (_roomSize.Width - _mtName.ArtSize.Width - 30);
                // Minimum Y grows with font size: a 20-point font gives 102, and any Y below that
                // jumps to 173 (1.7 times).
                int ans = (int)(0.1f * _mtName.Fonts[0].Size + 100);
                MapPoint.Y = MapPoint.Y < ans ? (int)(1.7f * ans) : MapPoint.Y;
            }
        }
        public int Id
        {
            get;
            set;
        }
        

        /// <summary>
        /// The bubble animates on elapsed seconds, so its timing does not depend on frame rate.
        /// </summary>
        public override void Update(GameTime gameTime, Camera camera)
        {
            base.Update(gameTime, camera);
            if (ChatBubble != null)
            {
                ChatBubble.Animate((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public void RenderName(SpriteBatch sb)
        {
            
            if (MtName != null && this.Room != null)
            {
                // The label is centred horizontally on the avatar and drawn 130 pixels above its
                // map point.
                MtName.RenderPoint =Vectory2IntPoint.V2IPoint(MapPoint);//图片渲染点
                MtName.XOffset = -MtName.ArtSize.Width / 2;
                MtName.YOffset = -130;
                MtName.Render(sb);
            }
        }
        /// <summary>
        /// Opens and closes its own sprite batch, so it must be called outside any other Begin/End
        /// pair on the same batch.
        /// </summary>
        public void RenderChatBubble(SpriteBatch sb)
        {
            if (ChatBubble != null)
            {
                sb.Begin();
                sb.Draw(ChatBubble.ArtBackground, new Microsoft.Xna.Framework.Rectangle(MapPoint.X + ChatBubble.Point.X, MapPoint.Y + ChatBubble.Point.Y, ChatBubble.ArtBackground.Width, ChatBubble.ArtBackground.Height), Microsoft.Xna.Framework.Color.White * ChatBubble.BgOpacity);

                // 202 is the width the text is centred in; a narrower text width gives a larger
                // left offset.
                int offset = (202 - ChatBubble.TextWidth) / 2;
                if (ChatBubble.Player == null || ChatBubble.Player != PlayState.BlockPlayer)
                {
                    for (int i = 0; i < ChatBubble.CurrentLinesToShow; i++)
                    {
                        // With no measured text width, each line's width is estimated at 22 pixels
                        // per character after the first.
                        if (ChatBubble.TextWidth == 0)
                            offset = (202 - (ChatBubble.TextLines[i].Length - 1) * 22) / 2;
                        else
                            offset = (202 - ChatBubble.TextWidth) / 2;
                        if (ChatBubble.AutoTextShow)
                            PlayState.TextRendererByShadow.DrawString2(sb, ChatBubble.TextLines[i], new Vector2((float)(MapPoint.X + ChatBubble.Point.X + 22 + offset), (float)(MapPoint.Y + ChatBubble.Point.Y + 37 + i * 25 - PlayState.TextRendererByShadow.LineHeight / 2)), Settings.Instance.BubbleEncoding);

                    }
                    // Image Y is measured upward from the bubble point, so the image's bottom edge
                    // sits Y pixels above it.
                    if (ChatBubble.Images != null && ChatBubble.Images.Count > 0)
                        foreach (KeyValuePair<Texture2D, Microsoft.Xna.Framework.Rectangle> k in ChatBubble.Images)
                        {
                            sb.Draw(k.Key, new Microsoft.Xna.Framework.Rectangle(MapPoint.X + ChatBubble.Point.X + k.Value.X, MapPoint.Y + ChatBubble.Point.Y - k.Value.Y - k.Value.Height, k.Value.Width, k.Value.Height), Microsoft.Xna.Framework.Color.White);

                        }
                }
                else
                {
                    // For the block player the whole text is drawn as one line, using the offset
                    // computed before the loop.
                    PlayState.TextRendererByShadow.DrawString2(sb, ChatBubble.Text, new Vector2((float)(MapPoint.X + ChatBubble.Point.X + 22 + offset), (float)(MapPoint.Y + ChatBubble.Point.Y + 37 + PlayState.TextRendererByShadow.LineHeight / 2)), Settings.Instance.BubbleEncoding);

                }

                sb.End();
            }
        }
    }
}
