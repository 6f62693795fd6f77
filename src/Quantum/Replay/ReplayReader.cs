/*
 * Reads a recorded round back from a file. OpenReplayStream reads the header and round settings
 * once, then indexes each chunk of KEY_FRAME_INTERVAL frames by its start time, size and file
 * position without loading the chunk itself. Frames are served by loading one chunk at a time into
 * CompressedBuffer and splitting it into per-frame timing, size and offset tables. FrameIndex is
 * the shared cursor: ReadFrame and CurrentTime read at it, and IncrementTowardsTime,
 * TrySetReplayTime, TrySetReplayPosition and TrySetReplayIndex move it. OpenReplayStream must
 * succeed first, because it opens Handle and fills the chunk index that the other methods rely on.
 */
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using System.IO;
using MSLib.Linq;

namespace DepricatedRetimed {
    public class ReplayReader : Replay {
        /// <summary>
        /// These per-frame tables cover only the loaded chunk and are indexed by position inside
        /// it. Entries past CurrentChunkFrameCount still hold data from an earlier chunk.
        /// </summary>
        public int[] FramePositions = new int[KEY_FRAME_INTERVAL];
        public int[] FrameSizes = new int[KEY_FRAME_INTERVAL];
        public float[] FrameTimings = new float[KEY_FRAME_INTERVAL];

		public ReplayHeader Header;
		public long[]		ChunkPositions;
		public int[]		ChunkSizes;
		public float[]		ChunkTimings;
        public int          ChunkCount;
		public int          CurrentChunkFrameCount;
        public int          CurrentKeyFrameIndex;

        /// <summary>
        /// -1 means no chunk has been loaded yet. LoadChunk sets this only after every frame of the
        /// chunk has parsed without error.
        /// </summary>
        public int CurrentChunkIndex = -1;

        /// <summary>
        /// Each chunk and each frame is prefixed by a float start time and an int32 byte size, 8
        /// bytes in all.
        /// </summary>
        const int TIMING_HEADER_SIZE = sizeof(float) + sizeof(int);
        Buffer _timingHeaderBuffer = new Buffer(TIMING_HEADER_SIZE);

        public static bool OpenReplayStream(string path, ref RoundSettings settings) {
            var replayReader = new ReplayReader {
                Path = path
            };

            try {
                replayReader.Handle = FileHandle.OpenReadFile(path);
                // CompressedBuffer holds the file header and round settings here, before it is
                // reused for chunk data.
                replayReader.CompressedBuffer.WriteBytes(replayReader.Handle, ReplayHeader.HEADER_SIZE + RoundSettings.SAVE_SIZE + 1);
                replayReader.CompressedBuffer.Clear();
                replayReader.Header = ReplayHeader.Read(replayReader.CompressedBuffer);
                // Settings read here stay in the caller's object even if a later step throws and
                // the method returns false.
                RoundSettings.Read(replayReader.CompressedBuffer, ref settings);
                replayReader.CompressedBuffer.Clear();

                if (replayReader.Header.FrameCount < 0)
                    throw new InvalidDataException("Invalid replay frame count: " + replayReader.Header.FrameCount);

                // This rounds up so that a partial last chunk still counts: with an interval of
                // 60, 130 frames give 3 chunks.
                var chunkCount = Mathf.CeilToInt(replayReader.Header.FrameCount / (float)KEY_FRAME_INTERVAL);
                replayReader.ChunkCount = chunkCount;
                replayReader.ChunkTimings = new float[chunkCount];
                replayReader.ChunkSizes = new int[chunkCount];
                replayReader.ChunkPositions = new long[chunkCount];
                var buffer = replayReader._timingHeaderBuffer;
                for (int i = 0; i < chunkCount; i++) {
                    buffer.Clear();
                    //read chunk header to gain start time 
	                buffer.WriteBytes(replayReader.Handle, TIMING_HEADER_SIZE);
                    buffer.Index = 0;
                    replayReader.ChunkTimings[i] = buffer.ReadSingle();
                    var chunkSize = buffer.ReadInt32();
                    if (chunkSize < 0)
                        throw new InvalidDataException("Invalid replay chunk size: " + chunkSize);
                    replayReader.ChunkSizes[i] = chunkSize;
                    // This is the position just past the timing header, where LoadChunk later
                    // starts reading the chunk body.
                    replayReader.ChunkPositions[i] = replayReader.Handle.Position;

                    //skip rest of chunk
                    replayReader.Handle.Position += chunkSize;
                }

                settings.LevelMode = LevelMode.Replay;
                settings.ReplayReader = replayReader;
            } catch (System.Exception e) {
                Debug.LogError(e);
                replayReader.Handle?.Close();
                return false;
            }

            return true;
        }

        public void ReadFrame(Buffer buffer) {
            var chunkIndex = FrameIndexToChunkIndex(FrameIndex);
            LoadChunkIfNecessary(chunkIndex);

            var frameIndex = FrameIndexToRelativeFrameIndex(FrameIndex);
            buffer.WriteBytes(CompressedBuffer.Data, FramePositions[frameIndex], FrameSizes[frameIndex]);
        }

        void LoadChunkIfNecessary(int index) {
            if (CurrentChunkIndex == -1)
                LoadChunk(0);

            if (CurrentChunkIndex != index)
                LoadChunk(index);
        }

        void LoadChunk(int index) {
            Handle.Position = ChunkPositions[index];
            var dataLength = ChunkSizes[index];

            CompressedBuffer.Clear();
            CompressedBuffer.WriteBytes(Handle, dataLength);

            // Every chunk but the last is full. With an interval of 60 and 130 frames, chunk 2
            // holds 130 - 120 = 10 frames.
            CurrentChunkFrameCount = index < ChunkCount - 1 ? KEY_FRAME_INTERVAL : Header.FrameCount - index * KEY_FRAME_INTERVAL;

            CompressedBuffer.Index = 0;
            for (int i = 0; i < CurrentChunkFrameCount; i++) {
                // Each frame needs room for its 8-byte header, and its size must fit in what is
                // left of the chunk, so corrupt sizes fail here instead of reading past the data.
                if (CompressedBuffer.Index < 0 || CompressedBuffer.Index > dataLength - TIMING_HEADER_SIZE)
                    throw new InvalidDataException("Replay chunk " + index + " is truncated.");
                FrameTimings[i] = CompressedBuffer.ReadSingle();
                var frameSize = CompressedBuffer.ReadInt32();
                if (frameSize < 0 || frameSize > dataLength - CompressedBuffer.Index)
                    throw new InvalidDataException("Invalid replay frame size: " + frameSize);
                FrameSizes[i] = frameSize;
                FramePositions[i] = CompressedBuffer.Index;
                CompressedBuffer.Index += frameSize;
            }

            CurrentChunkIndex = index;
        }

        /// <summary>
        /// Checks the unplayed frame at FrameIndex and advances by at most one frame if its time is
        /// at or before targetTime. If that frame lies outside the loaded chunk, the chunk's start
        /// time is compared instead, so no load is needed.
        /// </summary>
        public bool IncrementTowardsTime(float targetTime) {
            var shouldIncrement = false;
            if (FrameIndex < Header.FrameCount) {
                int nextframeIndex = FrameIndex;

                var nextChunkIndex = FrameIndexToChunkIndex(nextframeIndex);
                if (nextChunkIndex != CurrentChunkIndex) {
                    shouldIncrement = ChunkTimings[nextChunkIndex] <= targetTime;
                } else {
                    var relativeFrameIndex = FrameIndexToRelativeFrameIndex(nextframeIndex);
                    shouldIncrement = FrameTimings[relativeFrameIndex] <= targetTime;
                }
            }
            if (shouldIncrement)
                FrameIndex += 1;
            return shouldIncrement;
        }

        public bool TrySetReplayPosition(float position) {
            var time = ChunkTimings.Last() * position;
            return TrySetReplayTime(time);
        }

        /// <summary>
        /// Picks the last chunk whose start time is not after time, or chunk 0 if time comes before
        /// all of them. It then picks the last frame in that chunk whose time is not after time,
        /// without checking frame 0, and falls back to the chunk's last frame. Returns false only
        /// when there are no chunks.
        /// </summary>
        public bool TrySetReplayTime(float time) {
            for (int i = 1; i <= ChunkTimings.Length; i++) {
                if (i == ChunkTimings.Length || ChunkTimings[i] > time) {
                    LoadChunkIfNecessary(i - 1);
                    for (int j = 1; j < CurrentChunkFrameCount; j++) {
                        if (FrameTimings[j] > time) {
                            FrameIndex = ((i - 1) * KEY_FRAME_INTERVAL + j - 1);
                            return true;
                        }
                    }
                    FrameIndex = ((i - 1) * KEY_FRAME_INTERVAL + CurrentChunkFrameCount - 1);
                    return true;
                }
            }

            return false;
        }

        public bool TrySetReplayIndex(int index) {
            if (index >= 0 && index < Header.FrameCount) {
                FrameIndex = index;
                return true;
            }

            return false;
        }

        public float CurrentTime() {
            var chunkIndex = FrameIndexToChunkIndex(FrameIndex);
            LoadChunkIfNecessary(chunkIndex);

            var frameIndex = FrameIndexToRelativeFrameIndex(FrameIndex);
            return FrameTimings[frameIndex];
        }

        /// <summary>
        /// With an interval of 60, frame 125 is in chunk 2 at relative index 5.
        /// </summary>
        public static int FrameIndexToChunkIndex(int frameIndex) {
            return Mathf.FloorToInt(frameIndex / (float)KEY_FRAME_INTERVAL);
        }

        public static int FrameIndexToRelativeFrameIndex(int frameIndex) {
            return frameIndex % KEY_FRAME_INTERVAL;
        }

		public bool EndReached() {
            return FrameIndex >= Header.FrameCount;
        }

        public void Close() {
            Handle.Close();
        }
    }
}
