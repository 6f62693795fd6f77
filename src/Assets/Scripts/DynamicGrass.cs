/*
 * Local grass component with three floats that are serialized through a Buffer. Read and Write
 * must use the same order (Offset, OverwriteAngle, OverwriteStrength), or values land in the wrong
 * fields. Reset zeroes all three, and the renderer references are never serialized.
 */
using UnityEngine;

[LocalComponent]
public class DynamicGrass : IComponent
{
    public Renderer Renderer;
    public MaterialPropertyBlock Properties;

    public float Offset;
    public float OverwriteAngle;
    public float OverwriteStrength;

    public void Release()
    {
    }

    public void Read(ref Buffer buffer)
    {
        Offset = buffer.ReadSingle();
        OverwriteAngle = buffer.ReadSingle();
        OverwriteStrength = buffer.ReadSingle();
    }

    public void Write(ref Buffer buffer)
    {
        buffer.WriteSingle(Offset);
        buffer.WriteSingle(OverwriteAngle);
        buffer.WriteSingle(OverwriteStrength);
    }

    public void Reset()
    {
        Offset = 0;
        OverwriteAngle = 0;
        OverwriteStrength = 0;
    }
}
