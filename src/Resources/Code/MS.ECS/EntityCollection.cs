/*
 * Stores entities and keeps, for each fixed set of component types, a list of the entities that
 * have all of them. AddEntity attaches the given components to an entity from Game.Pool.
 * Internal_AddEntity then turns their types into a ulong bitmask through ComponentTypeToID, tests
 * it against each entry of TupleMasks, and adds the entity to every matching list in Tuples before
 * storing it in Entities. RemoveEntity repeats the mask test on the stored mask to take the entity
 * out of the same lists, then hands its components and the entity back to the pool. TupleMasks[i]
 * must stay aligned with Tuples[i], which the constructor fills in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quantum.Retimed.Util;

namespace MS.ECS
{
  public class EntityCollection
  {
    /// <summary>
    /// Each fixed-arity overload adds its components in argument order; unlike the params overload,
    /// these create no argument array.
    /// </summary>
    public Entity AddEntity(int id, IComponent comp0)
    {
      var e = Game.Pool.GetEntity();
      e.Components.Add(comp0);
      Internal_AddEntity(e, id);
      return e;
    }

    public Entity AddEntity(int id, IComponent comp0, IComponent comp1)
    {
      var e = Game.Pool.GetEntity();
      e.Components.Add(comp0);
      e.Components.Add(comp1);
      Internal_AddEntity(e, id);
      return e;
    }

    public Entity AddEntity(int id, IComponent comp0, IComponent comp1, IComponent comp2)
    {
      var e = Game.Pool.GetEntity();
      e.Components.Add(comp0);
      e.Components.Add(comp1);
      e.Components.Add(comp2);
      Internal_AddEntity(e, id);
      return e;
    }

    public Entity AddEntity(int id, IComponent comp0, IComponent comp1, IComponent comp2, IComponent comp3)
    {
      var e = Game.Pool.GetEntity();
      e.Components.Add(comp0);
      e.Components.Add(comp1);
      e.Components.Add(comp2);
      e.Components.Add(comp3);
      Internal_AddEntity(e, id);
      return e;
    }

    public Entity AddEntity(int id, IComponent comp0, IComponent comp1, IComponent comp2, IComponent comp3, IComponent comp4)
    {
      var e = Game.Pool.GetEntity();
      e.Components.Add(comp0);
      e.Components.Add(comp1);
      e.Components.Add(comp2);
      e.Components.Add(comp3);
      e.Components.Add(comp4);
      Internal_AddEntity(e, id);
      return e;
    }

    /// <summary>
    /// An empty array gives an entity with mask 0, which joins no tuple because every TupleMasks
    /// entry has at least one bit set.
    /// </summary>
    public Entity AddEntity(int id, params IComponent[] components)
    {
      var e = Game.Pool.GetEntity();

      for (int i = 0; i < components.Length; i++)
      {
        e.Components.Add(components[i]);
      }

      Internal_AddEntity(e, id);
      return e;
    }

    /// <summary>
    /// Every component type must be a key of ComponentTypeToID, or the Dictionary indexer throws
    /// KeyNotFoundException before the entity reaches any tuple or Entities.
    /// </summary>
    void Internal_AddEntity(Entity entity, int id)
    {
      entity.ID = id;

      // Bit n is set when a component whose type maps to ID n is present, and two components of
      // one type set the same bit once. Example: DynamicGrass (2) and LocalTimeScale (4) give 4 |
      // 16 = 20.
      var comps = (ulong)0;

      for (int i = 0; i < entity.Components.Count; i++)
      {
        var compID = ComponentTypeToID[entity.Components[i].GetType()];
        var comp = (ulong)1 << compID;
        comps |= comp;
      }

      // Both masks start equal; RemoveEntity reads AddedComponents to find the tuples to leave.
      entity.AddedComponents = comps;
      entity.ActiveComponents = comps;

      for (int i = 0; i < TupleMasks.Length; i++)
      {
        var tupleMask = TupleMasks[i];

        // True only when every bit of tupleMask is also set in comps. With comps 20, mask 20 gives
        // 0 and mask 16 gives (20^16)&16 = 0, so the entity joins Tuples[1] and Tuples[4]; mask 24
        // gives 12&24 = 8, so it skips Tuples[0].
        if (((comps ^ tupleMask) & tupleMask) == 0)
        {
          Tuples[i].Add(entity);
        }
      }

      Entities.Add(entity, id);
    }

    /// <summary>
    /// The id must be in Entities. Components go back to the pool first, then the entity leaves
    /// each tuple its creation mask matched, then Entities, and finally the entity itself is
    /// returned.
    /// </summary>
    public void RemoveEntity(int id)
    {
      var e = Entities.GetByID(id);

      for (int i = 0; i < e.Components.Count; i++)
      {
        Game.Pool.ReturnComponent(e.Components[i]);
      }

      var comps = e.AddedComponents;

      for (int i = 0; i < TupleMasks.Length; i++)
      {
        var tupleMask = TupleMasks[i];

        if (((comps ^ tupleMask) & tupleMask) == 0)
        {
          Tuples[i].Remove(id);
        }
      }

      Entities.RemoveAtID(id);
      Game.Pool.ReturnEntity(e);
    }

    public void Destroy()
    {
      for (int i = 0; i < Entities.Count; i++)
      {
        var comps = Entities[i].Components;

        for (int j = 0; j < comps.Count; j++)
        {
          Game.Pool.ReturnComponent(comps[j]);
        }
      }

      Entities.Clear();

      for (int i = 0; i < Tuples.Length; i++)
      {
        Tuples[i].Clear();
      }

      for(int i = 0; i < Singletons.Length; i++)
      {
        Game.Pool.ReturnComponent(Singletons[i]);
      }
    }

    /// <summary>
    /// Maps each component type to its bit position in entity masks; ComponentIDToType is the
    /// inverse and must list the same types in the same order. IDs must stay below 64 to fit the
    /// ulong shift.
    /// </summary>
    public static readonly Dictionary<Type, int> ComponentTypeToID = new Dictionary<Type, int>
    {
      {typeof(SlomotionMaterial), 0},
      {typeof(SimpleGrass), 1},
      {typeof(DynamicGrass), 2},
      {typeof(SlomotionAnimation), 3},
      {typeof(LocalTimeScale), 4},
    };
    public static readonly Type[] ComponentIDToType = new []
    {
      typeof(SlomotionMaterial),
      typeof(SimpleGrass),
      typeof(DynamicGrass),
      typeof(SlomotionAnimation),
      typeof(LocalTimeScale),
    };

    /// <summary>
    /// Entry i is the set of bits an entity needs to be listed in Tuples[i]: 24 is bits 3 and 4
    /// (SlomotionAnimation, LocalTimeScale), 20 is bits 2 and 4, 18 is bits 1 and 4, 17 is bits 0
    /// and 4, and 16 is bit 4 alone.
    /// </summary>
    public static readonly ulong[] TupleMasks = new []
    {
      (ulong)24,
      (ulong)20,
      (ulong)18,
      (ulong)17,
      (ulong)16,
    };

    public IDList<Entity> Entities = new IDList<Entity>(600);
    public readonly TupleList[] Tuples = new TupleList[5];
    public TimeScaleAnimationList TimeScaleAnimations = new TimeScaleAnimationList();
    public DynamicGrassList DynamicGrasses = new DynamicGrassList();
    public SimpleGrassList SimpleGrasses = new SimpleGrassList();
    public SlomotionMaterialList SlomotionMaterials = new SlomotionMaterialList();
    public LocalTimeScaleList LocalTimeScales = new LocalTimeScaleList();
    /// <summary>
    /// Empty by default, so the singleton loop in Destroy does nothing unless this array is
    /// replaced.
    /// </summary>
    public IComponent[] Singletons = new IComponent[0];

    /// <summary>
    /// Must follow the order of TupleMasks; reordering one without the other files entities into
    /// the wrong list.
    /// </summary>
    public EntityCollection()
    {
      Tuples[0] = TimeScaleAnimations;
      Tuples[1] = DynamicGrasses;
      Tuples[2] = SimpleGrasses;
      Tuples[3] = SlomotionMaterials;
      Tuples[4] = LocalTimeScales;
    }

    public Enumerator GetEnumerator()
    {
      return new Enumerator(this);
    }
  }

  /// <summary>
  /// Walks list.Entities by position from 0, re-reading Count on each MoveNext.
  /// </summary>
  public struct Enumerator : IEnumerator<Entity>
  {
    #region IEnumerator
    private EntityCollection list;
    private int index;
    /// <summary>
    /// Null before the first successful MoveNext and after Reset; keeps the last entity once
    /// MoveNext returns false.
    /// </summary>
    private Entity current;

    internal Enumerator(EntityCollection list)
    {
      this.list = list;
      index = 0;
      current = null;
    }

    public void Dispose()
    {
    }

    public bool MoveNext()
    {
      if (index >= list.Entities.Count)
      {
        return false;
      }

      current = list.Entities[index];
      ++index;
      return true;
    }

    public Entity Current
    {
      get
      {
        return current;
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return Current;
      }
    }

    void IEnumerator.Reset()
    {
      index = 0;
      current = null;
    }
    #endregion IEnumerator
  }
}
