/*
 * Builds the solid as the base structure minus each cut-out in insertion order, then merges its
 * polygons.
 */
using System.Collections.Generic;

namespace JalleTia.Manifold.Model
{
    public class Manifold
    {
        public Structure _original = new Structure();

        public List<Structure> _cutOutStructures = new List<Structure>();

        public Structure GetStructure()
        {
            // Works on copies so that _original and the cut-out list stay reusable for later
            // calls.
            Structure structure = _original.Copy();
            foreach (var b in _cutOutStructures)
            {
                structure = structure.Sub(b.Copy());
            }

            structure.MergePolygons();
            return structure;
        }

    }
}
