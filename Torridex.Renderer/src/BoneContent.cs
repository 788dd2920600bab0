/*
 * Models one node of a bone hierarchy with a local transform, a name, an id, a parent link and a
 * child list, and derives the bone's model-space transform by walking up the parent chain. Parent
 * and Children are set separately, so adding a child to the list does not set its Parent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Torridex.Renderer
{
    public class BoneContent
    {
        private BoneContent _parent;
        /// <summary>
        /// Identity by default, so a new bone adds no offset of its own to its descendants.
        /// </summary>
        private Matrix _transform = Matrix.Identity;
        private List<BoneContent> _children = new List<BoneContent>();
        private string _name;
        private string _id;

        public Matrix Transform { get { return _transform; } set { _transform = value; } }
        public string Id { get { return _id; } set { _id = value; } }
        public List<BoneContent> Children { get { return _children; } }
        public string Name { get { return _name; } set { _name = value; } }
        public BoneContent Parent { get { return _parent; } set { _parent = value; } }
        /// <summary>
        /// Multiplies local by the parent's absolute transform in XNA's row-vector order, so the
        /// local transform applies first; for a root R and child C this gives C.Transform *
        /// R.Transform. It is recomputed recursively on every read.
        /// </summary>
        public Matrix AbsoluteTransform
        {
            get
            {
                if (_parent == null)
                {
                    return _transform;
                }
                else
                    return _transform * _parent.AbsoluteTransform;
            }
        }
    }
}
