// Stand-in for Vectrosity (namespace Vectrosity), the line-drawing package. Not the package's
// code: written from what the game calls. Nothing is drawn: a line keeps the point list it was
// given (the same list, so points added later show), its width, type, colours and active flag.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Discrete
    }

    public class VectorLine
    {
        public string name;
        public float lineWidth;
        public LineType lineType;
        public bool active = true;
        private readonly List<Vector3> points;
        private List<Color32> colors = new List<Color32>();

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType)
        {
            this.name = name;
            this.points = points;
            lineWidth = width;
            this.lineType = lineType;
        }

        /// <summary>One colour per segment: a continuous line has a segment between each pair of neighbouring points, a discrete line one per pair of points.</summary>
        public void SetColors(List<Color32> lineColors)
        {
            colors = new List<Color32>(lineColors);
        }

        public void Draw3D()
        {
        }
    }
}
