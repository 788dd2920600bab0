/*
 * Holds a picture frame's geometry as an array of XNA position-normal-texture vertices; the
 * constructor chains to the default constructor, which zeroes every field first.
 */
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Client
{
	/// <summary>
	/// 资源相框定义
	/// </summary>
	public partial struct PictureFrameData
	{
		public VertexPositionNormalTexture[] Vertices;

		public PictureFrameData(float width, float height, float depth, int pixelWidth, int pixelHeight)
			: this()
		{
		}
	}
}
