using System;
using System.ComponentModel;
using System.Drawing;

namespace CYREDEX
{
    /// <summary>
    /// Stands in for the dialogs' missing .resx resources: every image the designer asks for is a
    /// blank (transparent) placeholder.
    /// </summary>
    internal class BlankImageResources : ComponentResourceManager
    {
        public BlankImageResources(Type t) : base(t) { }

        public override object GetObject(string name)
        {
            return new Bitmap(1, 1);
        }
    }
}
