/*
 * Records a chunk type together with an integer start and height.
 */
using System;

public class TileChunk
{
    public int Start;
    public int Height;

    public ChunkType Type;

    public TileChunk(ChunkType type, int start, int height)
    {
        Type = type;
        Start = start;
        Height = height;
    }
}
