/*
 * Keeps model placement data by scene name, each scene a SceneLevelData indexed further by emid
 * and then space cell. Add fills a scene one dynamic record at a time, parsing its string fields
 * and sizing the model from its level. Load reads a whole scene from a binary file named after it.
 * Save writes every held scene back as a .db file.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Torridex.Common;
using Torridex.Common.Extensions;

namespace Torridex.Renderer
{
    public class SceneData
    {
        /// <summary>
        /// key:scene name;
        /// value:
        ///       key:emid
        ///       value:
        ///             key:space cell
        ///             value:
        ///                   SceneModelData hashset
        /// </summary>
        private Dictionary<string, SceneLevelData> _contentDictionary =
            new Dictionary<string, SceneLevelData>();
        public Dictionary<string, SceneLevelData> Content
        {
            get { return _contentDictionary; }
        }

        #region get

        /// <summary>
        /// Walks scene, emid and cell in turn; a key missing at any level, or a null scene name, is
        /// caught and returned as null instead of thrown.
        /// </summary>
        public HashSet<SceneModelData> Get(string sceneName, ulong emid, SpaceCell cell)
        {
            try
            {
                return _contentDictionary[sceneName].Content[emid].Content[cell];
            }
            catch
            {
                return null;
            }
        }

        #endregion get

        #region add

        public void Add(string sceneName, dynamic model)
        {
            int units, fov;
            // Units and fov always come out equal, for example "level3" gives 256 for both, and
            // both feed the owner lookup below.
            GetModelLevel((string)model.ModelLevel, out units, out fov);

            // Position and rotation are converted to the XNA coordinate system, rotation only
            // after its values are turned into radians; scale is used as parsed.
            var sceneModelData = new SceneModelData
                {
            ModelName = model.ModelName,
            Position = ((string)model.Position).ToVector3().ToXnaCoordinateSystem(),
            Rotation = ((string)model.Rotation).ToVector3().ToRadians3().ToXnaCoordinateSystem(),
            Scale = ((string)model.Scale).ToVector3(),
            Units = units,
            OwnerId = EntityManager.Get(units, fov)
                };

            // The first model added under a scene name creates that scene's entry.
            SceneLevelData levelData;
            if (_contentDictionary.ContainsKey(sceneName))
            {
                levelData = _contentDictionary[sceneName];
            }
            else
            {
                levelData = new SceneLevelData();
                _contentDictionary.Add(sceneName, levelData);
            }
            levelData.Add(sceneModelData);
        }

        #endregion add

        #region clear

        public void Clear()
        {
            _contentDictionary.Clear();
        }

        #endregion clear

        private void GetModelLevel(string level, out int units, out int fov)
        {
            fov = units = 0;
            switch (level)
            {
                case "level1":
                    fov = units = 64;
                    return;
                case "level2":
                    fov = units = 128;
                    return;
                case "level3":
                    fov = units = 256;
                    return;
                case "level4":
                    fov = units = 512;
                    return;
                case "level5":
                    fov = units = 1024;
                    return;
            }
            // Names outside level1 to level5 are read as a plain integer, so "96" gives 96; text
            // that is not a number makes int.Parse throw.
            fov = units = int.Parse(level);
        }

        #region loading

        public void Load(string path)
        {
            var sceneName = Path.GetFileNameWithoutExtension(path);
            // A scene already held is skipped, so reloading a file, or another file with the same
            // base name, keeps the first copy.
            if (_contentDictionary.ContainsKey(sceneName)) return;
            using (var file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var levelData = new SceneLevelData();
                // The entry is added after reading, so a failed read leaves no partly filled scene
                // in the dictionary.
                levelData.Load(new BinaryReader(file));
                _contentDictionary.Add(sceneName, levelData);
            }
        }

        #endregion loading

        public void Save(string path)
        {
            foreach (var sceneName in _contentDictionary.Keys)
            {
                // The path is treated as a folder; each scene is written there as its name plus
                // .db.
                var fullName = Path.Combine(path, sceneName + ".db");
                _contentDictionary[sceneName].Save(fullName);
            }
        }
    }
}
