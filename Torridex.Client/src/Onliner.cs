/*
 * A character that also carries a name label and a chat bubble. Update moves the bubble to the
 * character's map point each frame, RenderName draws the label centered above that point, and
 * RenderChatBubble draws the bubble in its own sprite batch pass.
 */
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

                // Clamps the map point so the label fits the room: with room width 800 and label
                // width 100, X 750 becomes 700, and any X of 60 or less becomes 800 - 100 - 30 =
                // 670.
                MapPoint.X = MapPoint.X > (_roomSize.Width - _mtName.ArtSize.Width) ? (_roomSize.Width - _mtName.ArtSize.Width) : MapPoint.X;
                MapPoint.X = MapPoint.X > 60 ? MapPoint.X : (_roomSize.Width - _mtName.ArtSize.Width - 30);
                // With font size 20, minY is 102, and a Y below it becomes 173.
                int minY = (int)(0.1f * _mtName.Fonts[0].Size + 100);
                MapPoint.Y = MapPoint.Y < minY ? (int)(1.7f * minY) : MapPoint.Y;
            }
        }
        public int Id
        {
            get;
            set;
        }
        

        public override void Update(GameTime gameTime, Camera camera)
        {
            base.Update(gameTime, camera);
            if (ChatBubble != null)
            {
                ChatBubble.Update(gameTime, (int)MapPoint.X, (int)MapPoint.Y, 0f);
            }
        }

        public void RenderName(SpriteBatch sb)
        {
            
            if (MtName != null && this.Room != null)
            {
                MtName.RenderPoint =Vectory2IntPoint.V2IPoint(MapPoint);//图片渲染点
                // Centers the label horizontally and places it 130 pixels above the map point.
                MtName.XOffset = -MtName.ArtSize.Width / 2;
                MtName.YOffset = -130;
                MtName.Render(sb);
            }
        }
        public void RenderChatBubble(SpriteBatch sb)
        {
            if (ChatBubble != null)
            {
                // Begin and End are called here, so the batch must not already be inside a Begin
                // when this method is called.
                sb.Begin();
                // The bubble draws its background, lines and pictures itself, at the map point
                // Update gave it.
                ChatBubble.Render(sb);

                sb.End();
            }
        }
    }
}
