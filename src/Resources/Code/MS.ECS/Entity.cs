/*
 * A class-based entity that keeps its components in a list and offers a generic lookup.
 */
using System.Collections.Generic;

namespace MS.ECS
{
  public class Entity
  {
    public int ID;
    public int Flag;
    public ulong AddedComponents;
    public ulong ActiveComponents;
    public List<IComponent> Components = new List<IComponent>();

    /// <summary>
    /// A linear scan that returns the first component assignable to T, or null when none is.
    /// </summary>
    public T GetComponent<T>() where T : class, IComponent
    {
      for (int i = 0; i < Components.Count; i++)
      {
        if (Components[i] is T component)
          return component;
      }

      return null;
    }
  }
}
