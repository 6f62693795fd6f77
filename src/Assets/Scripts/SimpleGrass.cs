/*
 * Local grass component whose offset, frequency and intensity are read and written through a
 * Buffer in that order. Reset zeroes all three floats, while Renderer and Properties are left
 * untouched.
 */
using UnityEngine;

[LocalComponent]
public class SimpleGrass : IComponent
{
    public Renderer Renderer;
    public MaterialPropertyBlock Properties;

    public float Offset;
    public float Frequency;
    public float Intensity;

    public void Release()
    {
    }

    public void Read(ref Buffer buffer)
    {
        Offset = buffer.ReadSingle();
        Frequency = buffer.ReadSingle();
        Intensity = buffer.ReadSingle();
    }

    public void Write(ref Buffer buffer)
    {
        buffer.WriteSingle(Offset);
        buffer.WriteSingle(Frequency);
        buffer.WriteSingle(Intensity);
    }

    public void Reset()
    {
        Offset = 0;
        Frequency = 0;
        Intensity = 0;
    }
}
