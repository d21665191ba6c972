/*
 * Splits a NeoMediaFile's encoded data into slices of at most ChunkSize characters and copies the
 * name, content type, size and camera flag onto each slice. Without a chunkId the whole data is
 * copied and ChunksTotal stays null.
 */
namespace GARTEDOR.Mobile.Models
{
    public class ChunkedNeoMediaFile
    {
        public string FileName { get; }
        public string ContentType { get; }
        public string EncodedData { get; }
        public double? FileSize { get; }
        public bool IsFromCamera { get; }
        public int? ChunkId { get; }

        public int? ChunksTotal { get; }

        public const int ChunkSize = 1900000;

        public static int ComputeChunkCount(NeoMediaFile file)
        {
            // Ceiling division: 4,000,000 characters gives (4,000,000 + 1,899,999) / 1,900,000 = 3
            // chunks, and empty data gives 0.
            return (file.EncodedData.Length + ChunkSize - 1)/ ChunkSize;
        }

        public ChunkedNeoMediaFile(NeoMediaFile neoMediaFile, int? chunkId = null)
        {
            FileName = neoMediaFile.FileName;
            ContentType = neoMediaFile.ContentType;
            ChunkId = chunkId;

            if (chunkId.HasValue)
            {
                // chunkId is 1-based and must lie between 1 and ComputeChunkCount, or Substring
                // throws. For example, chunk 3 of 4,000,000 characters starts at 3,800,000 and is
                // clipped to 200,000.
                var chunkPosition = (chunkId.Value-1) * ChunkSize;
                var chunkLength = neoMediaFile.EncodedData.Length - chunkPosition;

                if (chunkLength > ChunkSize)
                    chunkLength = ChunkSize;

                EncodedData = neoMediaFile.EncodedData.Substring(chunkPosition, chunkLength);
                ChunksTotal = ComputeChunkCount(neoMediaFile);
            }
            else EncodedData = neoMediaFile.EncodedData;

            FileSize = neoMediaFile.FileSize;
            IsFromCamera = neoMediaFile.IsFromCamera;
        }
    }
}
