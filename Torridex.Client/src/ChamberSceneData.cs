/*
 * Holds the list of gallery scene assets for a chamber scene, exposed through a single read/write
 * property marked as a data member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torridex.Service.Data;

namespace Torridex.Client
{
	public class ChamberSceneData
	{
		private List<GallerySceneAsset> _gallerySceneAssets;

		[DataMember]
		public List<GallerySceneAsset> GallerySceneAssets
		{
			get { return _gallerySceneAssets; }
			set { _gallerySceneAssets = value; }
		}
	}
}
