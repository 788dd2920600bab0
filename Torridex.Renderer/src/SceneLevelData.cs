using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// The models of one scene.
    /// key:emid
    /// value:the owner's models by space cell
    /// </summary>
    public class SceneLevelData
    {
        private Dictionary<ulong, SceneOwnerLevelData> _content = new Dictionary<ulong, SceneOwnerLevelData>();
        public Dictionary<ulong, SceneOwnerLevelData> Content { get { return _content; } }

        public void Add(SceneModelData model)
        {
            SceneOwnerLevelData owner;
            if (!_content.TryGetValue(model.OwnerId, out owner))
            {
                owner = new SceneOwnerLevelData();
                _content.Add(model.OwnerId, owner);
            }
            owner.Add(model);
        }

        #region .db

        // Int32 count, then per model: ModelName (BinaryWriter string), Position, Rotation, Scale
        // (3 Single each), Int32 Units, UInt64 OwnerId. Cells are not stored: Add files each model
        // again from its position.

        public void Load(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Add(new SceneModelData
                {
                    ModelName = reader.ReadString(),
                    Position = ReadVector3(reader),
                    Rotation = ReadVector3(reader),
                    Scale = ReadVector3(reader),
                    Units = reader.ReadInt32(),
                    OwnerId = reader.ReadUInt64()
                });
            }
        }

        public void Save(string file)
        {
            var models = new List<SceneModelData>();
            foreach (var owner in _content.Values)
            {
                foreach (var cell in owner.Content.Values)
                {
                    models.AddRange(cell);
                }
            }
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(models.Count);
                foreach (var model in models)
                {
                    writer.Write(model.ModelName);
                    WriteVector3(writer, model.Position);
                    WriteVector3(writer, model.Rotation);
                    WriteVector3(writer, model.Scale);
                    writer.Write(model.Units);
                    writer.Write(model.OwnerId);
                }
            }
        }

        private static Vector3 ReadVector3(BinaryReader reader)
        {
            return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        private static void WriteVector3(BinaryWriter writer, Vector3 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.Z);
        }

        #endregion .db
    }

    /// <summary>
    /// One owner's models in a scene.
    /// key:space cell
    /// value:SceneModelData hashset
    /// </summary>
    public class SceneOwnerLevelData
    {
        private Dictionary<SpaceCell, HashSet<SceneModelData>> _content = new Dictionary<SpaceCell, HashSet<SceneModelData>>();
        public Dictionary<SpaceCell, HashSet<SceneModelData>> Content { get { return _content; } }

        /// <summary>
        /// The cell is the one holding Position in a three-dimension space of the model's Units.
        /// </summary>
        public void Add(SceneModelData model)
        {
            var cell = SpaceCell.FromPosition(model.Position, new SpaceDescription(model.Units, model.Units, SpaceType.ThreeDimension));
            HashSet<SceneModelData> models;
            if (!_content.TryGetValue(cell, out models))
            {
                models = new HashSet<SceneModelData>();
                _content.Add(cell, models);
            }
            models.Add(model);
        }
    }
}
