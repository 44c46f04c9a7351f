/*
 * Holds pipe length limits and dummy-pipe groupings as plain data. MaxPipeLength and MinPipeLength
 * return the longer or shorter override only when its flag is set, and otherwise fall back to
 * MaxLength or MinLength. DummyPipeInfo pairs one component with a list of related components, and
 * both start null.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Iso.Solver
{
    public class PipeLengthInfo
    {
        public double MaxLength { set; get; }
        public double MinLength { set; get; }

        /// <summary>
        /// Example: with MaxLength 6 and LongerPipeLength 8, this returns 6 until HasLongerLength
        /// becomes true, then 8, so setting LongerPipeLength alone has no effect.
        /// </summary>
        public double MaxPipeLength
        {
            get
            {
                if (HasLongerLength)
                    return LongerPipeLength;
                else
                    return MaxLength;
            }
        }

        public double MinPipeLength
        {
            get
            {
                if (HasShorterLength)
                    return ShorterPipeLength;
                else
                    return MinLength;
            }
        }
        public double LongerPipeLength { set; get; }
        public double ShorterPipeLength { set; get; }
        public bool HasShorterLength { set; get; }
        public bool HasLongerLength { set; get; }

        public PipeLengthInfo()
        {
            MaxLength = 0;
            MinLength = 0;
            LongerPipeLength = 0;
            ShorterPipeLength = 0;
            // Both flags start false, so until a caller sets them MaxPipeLength and MinPipeLength
            // return MaxLength and MinLength.
            HasShorterLength = false;
            HasLongerLength = false;
        }
    }

    public class DummyPipeInfo
    {
        public Autodesk.ProcessPower.Iso.Data.IsoComponent MaxLengthDummyPipe { set; get; }
        /// <summary>
        /// Starts null, so a caller must assign a list before adding to it.
        /// </summary>
        public List<Autodesk.ProcessPower.Iso.Data.IsoComponent> RelatedDummyPipes { set; get; }

        public DummyPipeInfo()
        {
            MaxLengthDummyPipe = null;
            RelatedDummyPipes = null;
        }
    }

}
