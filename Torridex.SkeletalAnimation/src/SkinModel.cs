/*
 * Reads a binary skin-model file, found relative to the application base directory, and builds one
 * SkinModelMesh per mesh entry with the given animator. It wraps those meshes in a collection
 * together with the model name and the source path. SrcID and Counter let SourceManager share one
 * instance per path. Dispose releases each mesh once the last user recycles the model.
 */
using System;
using System.Collections.Generic;

using Torridex.SkeletalAnimation.Content;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Torridex.SkeletalAnimation
{
    /// <summary>
    /// Shared model resource; disposed by SourceManager when its last Skin recycles it.
    /// </summary>
    internal class SkinModel : ISrcManager, IDisposable
    {
        /// <summary>
        /// The path given to LoadSkinModel, relative to the application base directory, and
        /// returned as SrcID.
        /// </summary>
        string _srcID;

        string _skinModelName;

        SkinModelMeshCollection _meshes;

        /// <summary>
        /// Unlike Skeleton.LoadSkeleton, read errors are not caught here and propagate to the
        /// caller.
        /// </summary>
        public static SkinModel LoadSkinModel(string src_name, Animator animator)
        {
            List<SkinModelMesh> mesh_list = new List<SkinModelMesh>();
            SkinModelContent skinModel_content = null;
            using (FileStream stream = File.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, src_name), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    skinModel_content = reader.ReadSkinModelContent();
                }
            }
            // Meshes keep the order of the content's Meshs list.
            foreach (SkinMeshContent meshContent in skinModel_content.Meshs)
            {
                mesh_list.Add(new SkinModelMesh(meshContent, animator));
            }
            return new SkinModel(mesh_list, skinModel_content.Name, src_name);
        }

        #region ISrcManager

        public string SrcID
        {
            get { return _srcID; }
        }
        /// <summary>
        /// Use count kept by SourceManager: 1 on first load, raised for each later request, lowered
        /// on each recycle.
        /// </summary>
        private int _counter;
        public int Counter
        {
            get { return _counter; }
            set { _counter = value; }
        }

        #endregion
        /// <summary>
        /// Identity rotation with translation 10 on Y.
        /// </summary>
        private Matrix _matrix_world = new Matrix(
            1, 0, 0, 0,
            0, 1, 0, 0,
            0, 0, 1, 0,
            0, 10, 0, 1);

        public string Name
        {
            get
            {
                return _skinModelName;
            }
        }

        /// <summary>
        /// Returns the stored collection itself, not a copy.
        /// </summary>
        public SkinModelMeshCollection Meshes
        {
            get
            {
                return _meshes;
            }
        }

        #region Ctor

        /// <summary>
        /// Private, so models are built only through LoadSkinModel.
        /// </summary>
        private SkinModel(List<SkinModelMesh> mesh_list, string model_name, string src_id)
        {
            _meshes = new SkinModelMeshCollection(mesh_list);
            _skinModelName = model_name;
            _srcID = src_id;
        }

        /// <summary>
        /// Disposes every mesh; the model must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (var mesh in _meshes)
            {
                // Null entries in the collection are skipped instead of throwing.
                if (null != mesh)
                {
                    mesh.Dispose();
                }
            }
        }
        #endregion
    }
}
