/*
 * A read-only view over a list of skinned meshes; changes to the wrapped list still show through.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Torridex.SkeletalAnimation
{
    internal sealed class SkinModelMeshCollection : ReadOnlyCollection<SkinModelMesh>
    {
        public SkinModelMeshCollection(IList<SkinModelMesh> meshes)
            : base(meshes) { }
    }
}
