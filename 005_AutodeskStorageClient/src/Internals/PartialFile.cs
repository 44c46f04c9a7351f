using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Extensions;

namespace Autodesk.Storage.Client.Internals
{
    /// <summary>A piece of an object's content: where it starts in the object and whether it is the last piece.</summary>
    public sealed class PartialFile
    {
        private PartialFile(long position, Stream content, bool isFinal)
        {
            Position = position;
            Content = content;
            IsFinal = isFinal;
        }

        public long Position { get; }
        public Stream Content { get; }
        public bool IsFinal { get; }

        public static PartialFile CreateAt(long position, Stream content, bool isFinal)
        {
            Check.IsPositiveOrZero(position, nameof(position));
            Check.IsNotNull(content, nameof(content));
            return new PartialFile(position, content, isFinal);
        }

        /// <summary>
        /// Splits totalBytes into ranges numbered from 1: one range when the object is below
        /// minimumSingleSize, else ranges of partSize with the last taking what is left.
        /// </summary>
        public static void ComputePartRanges(int minimumSingleSize, int partSize, long totalBytes, SortedList<int, PartRange> ranges)
        {
            Check.IsPositive(partSize, nameof(partSize));
            Check.IsPositive(totalBytes, nameof(totalBytes));
            Check.IsNotNull(ranges, nameof(ranges));
            var size = totalBytes < minimumSingleSize ? totalBytes : partSize;
            var number = 1;
            for (long start = 0; start < totalBytes; start += size)
            {
                ranges.Add(number++, new PartRange(start, Math.Min(size, totalBytes - start)));
            }
        }
    }

    /// <summary>A byte range of an object: Start and Length, End inclusive.</summary>
    public readonly struct PartRange
    {
        public PartRange(long start, long length)
        {
            Start = start;
            Length = length;
        }

        public long Start { get; }
        public long Length { get; }
        public long End => Start + Length - 1;
    }

    /// <summary>A position within an object of a known size, for progress.</summary>
    public readonly struct PositionAndSize
    {
        public PositionAndSize(long position, long size)
        {
            Position = position;
            Size = size;
        }

        public long Position { get; }
        public long Size { get; }
    }
}
