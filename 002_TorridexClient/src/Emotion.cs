using System;
using System.Xml.Serialization;

namespace Torridex.Client
{
	public class Emotion
	{
		private String _path;
		public String Path
		{
			get { return _path; }
			set { _path = value; }
		}
	}
}
