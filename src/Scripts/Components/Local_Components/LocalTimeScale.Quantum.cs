/*
 * Per-entity local time scale. Read and Write serialize five values in the same order: the two
 * scales, Position, Scale and Time. Transform is not serialized. Reset sets the same values as the
 * ResetValue attributes, so the two must stay in agreement.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;




public class LocalTimeScale : IComponent
{
    [ResetValue("1")]
    public float DefaultTimeScale;
    [ResetValue("TimeSystem.SLOMOTION_TIME_SCALE")]
    public float SlomotionTimeScale;
    public Transform Transform;
    public Vector2 Position;
    [ResetValue("1")]
    public float Scale;
    [ResetValue("0")]
    public float Time;

    /// <summary>
    /// Unity's frame delta times Scale; for example, 0.016 s at Scale 0.5 gives 0.008 s.
    /// </summary>
    public float DeltaTime { get { return UnityEngine.Time.deltaTime * Scale; } }

    public void Release()
    {
        
    }

    public void Read(ref Buffer buffer)
    {
        DefaultTimeScale = buffer.ReadSingle();
        SlomotionTimeScale = buffer.ReadSingle();
        Position = buffer.ReadVector2();
        Scale = buffer.ReadSingle();
        Time = buffer.ReadSingle();
    }

    public void Write(ref Buffer buffer)
    {
        buffer.WriteSingle(DefaultTimeScale);
        buffer.WriteSingle(SlomotionTimeScale);
        buffer.WriteVector2(Position);
        buffer.WriteSingle(Scale);
        buffer.WriteSingle(Time);
    }

    public void Reset()
    {
        DefaultTimeScale = 1;
        SlomotionTimeScale = TimeSystem.SLOMOTION_TIME_SCALE;
        Position = default(Vector2);
        Scale = 1;
        Time = 0;
    }
}
