/*
 * Declares a nested interface for settings that expose a prefab of type T.
 */
namespace Quantum
{
    public static partial class EnemyReferences
    {
        public interface ISettingsPrefab<T>
        {
            T Prefab { get; }
        }
    }
}
