/// <summary>
/// Component contract: reset, release, and read or write itself through a Buffer passed by
/// reference.
/// </summary>
public interface IComponent
{
  void Reset();
  void Release();
  void Read(ref Buffer buffer);
  void Write(ref Buffer buffer);
}
