/*
 * Serializable model data: a name and a list of meshes. AddSkinModelMesh appends a mesh and also
 * resets Name to an empty string.
 */
using System;
using System.Collections.Generic;

namespace Torridex.SkeletalAnimation.Content
{
    [Serializable]
    public class SkinModelContent
    {

        public string Name;   //模型名稱

        public List<SkinMeshContent> Meshs = new List<SkinMeshContent>();

        public void AddSkinModelMesh(SkinMeshContent smm)
        {
            Meshs.Add(smm);
            Name = "";
        }

    }
}
