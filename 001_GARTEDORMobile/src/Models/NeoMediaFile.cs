using System;
using System.Collections.Generic;
using System.Linq;
using GARTEDOR.Mobile.Core;

namespace GARTEDOR.Mobile.Models
{
    /// <summary>
    /// A picture or PDF picked for the expense page, with its bytes and their base64 text.
    /// </summary>
    public class NeoMediaFile
    {
        /// <summary>
        /// Largest file the page accepts, in megabytes.
        /// </summary>
        public const double MaxFileSize = 10;

        private byte[] data;

        public string FileName { get; set; }
        public string ContentType { get; set; }
        public bool IsFromCamera { get; set; }

        public byte[] Data
        {
            get => data;
            set
            {
                data = value;
                EncodedData = value == null ? null : Convert.ToBase64String(value);
            }
        }

        public string EncodedData { get; private set; }

        /// <summary>
        /// Size in megabytes; null without data.
        /// </summary>
        public double? FileSize => Data?.Length / (1024d * 1024d);

        public bool IsSupported => ContentType != null && (ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase) || ContentType == Constants.PDF_Droid_Key);

        public bool CanUpload => FileSize <= MaxFileSize;

        /// <summary>
        /// The whole file in one piece when it fits one chunk, else chunks numbered from 1.
        /// </summary>
        public IEnumerable<ChunkedNeoMediaFile> GetChunks()
        {
            var count = ChunkedNeoMediaFile.ComputeChunkCount(this);
            return count <= 1
                ? new[] { new ChunkedNeoMediaFile(this) }
                : Enumerable.Range(1, count).Select(chunkId => new ChunkedNeoMediaFile(this, chunkId));
        }
    }
}
