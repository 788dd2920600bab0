/*
 * Holds one emotion's path; Normal is a single shared default whose Path starts null.
 */
using System;
using System.Xml.Serialization;

namespace Torridex.Client
{
	public class Emotion
	{
		/// <summary>
		/// 未选表情时的默认值。
		/// </summary>
		public static readonly Emotion Normal = new Emotion();

		private String _path;
		public String Path
		{
			get { return _path; }
			set { _path = value; }
		}
	}
}
