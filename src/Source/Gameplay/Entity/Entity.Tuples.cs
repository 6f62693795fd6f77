/*
 * Keeps, for each tuple, the entities that have a given set of components in parallel arrays
 * indexed by position. Add writes the entity's ID, the entity and its components fetched with
 * GetComponent into slot Count, enlarging all the arrays together when IDs is full. Remove finds
 * the entity by a linear search over IDs and fills its slot with the last one, so order is not
 * kept. Clear drops references up to Count and resets Count, leaving values in IDs.
 */
using System;
using System.Linq;
using Quantum;
using Quantum.Retimed.Util;
using UnityEngine;
using UnityEngine.UI;

namespace MS.ECS
{
  // Tuples

  // TimeScaleAnimationTuples
  public class TimeScaleAnimationList : TupleList
  {
    /// <summary>
    /// For every i below Count, slot i of IDs, Entities and each component array describes the same
    /// entity; all four arrays start with 4 slots.
    /// </summary>
    public int[] IDs = new int[4];
    public Entity[] Entities = new Entity[4];

    public LocalTimeScale[] LocalTimeScales = new LocalTimeScale[4];
    public SlomotionAnimation[] SlomotionAnimations = new SlomotionAnimation[4];

    /// <summary>
    /// EntityCollection calls this only when the entity's mask holds both the SlomotionAnimation
    /// and LocalTimeScale bits (mask 24).
    /// </summary>
    public override void Add(Entity entity)
    {
      if(Count >= this.IDs.Length)
      {
        // Each array is enlarged in the same step so slot Count exists in all of them;
        // EnlargeArray takes the field by ref, so the field refers to the enlarged array
        // afterwards.
        ArrayUtil.EnlargeArray(ref this.IDs);
        ArrayUtil.EnlargeArray(ref this.Entities);
        ArrayUtil.EnlargeArray(ref LocalTimeScales);
        ArrayUtil.EnlargeArray(ref SlomotionAnimations);
      }

      // Each component is looked up once here and stored, so later reads by index need no
      // GetComponent call.
      this.IDs[Count] = entity.ID;
      this.Entities[Count] = entity;
      LocalTimeScales[Count] = entity.GetComponent<LocalTimeScale>();
      SlomotionAnimations[Count] = entity.GetComponent<SlomotionAnimation>();


      Count++;
    }

    /// <summary>
    /// The last slot moves into the removed one and the freed last slot is reset to 0 or null.
    /// Example: IDs [7, 9, 12] with Count 3, removing 7 gives [12, 9] with Count 2. The id must be
    /// present, as the index from IndexOf is used without a check.
    /// </summary>
    public override void Remove(int entityID)
    {
      int index = this.IndexOf(entityID);
      this.Count--;
      this.IDs[index] = this.IDs[this.Count];
      this.IDs[this.Count] = 0;
      this.Entities[index] = this.Entities[this.Count];
      this.Entities[this.Count] = null;
      LocalTimeScales[index] = LocalTimeScales[this.Count];
      LocalTimeScales[this.Count] = null;
      SlomotionAnimations[index] = SlomotionAnimations[this.Count];
      SlomotionAnimations[this.Count] = null;
    }

    /// <summary>
    /// Scans only the first Count IDs, so the cost grows with the list; returns the first match or
    /// -1.
    /// </summary>
    public override int IndexOf(int id)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if(this.IDs[i] == id)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Only references are cleared; IDs keeps old values, which IndexOf never reads because it
    /// stops at Count.
    /// </summary>
    public override void Clear()
    {
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(LocalTimeScales, 0, this.Count);
      Array.Clear(SlomotionAnimations, 0, this.Count);
      this.Count = 0;
    }
  }

  // DynamicGrassTuples
  public class DynamicGrassList : TupleList
  {
    /// <summary>
    /// Starts with 100 slots and holds entities with DynamicGrass and LocalTimeScale (mask 20), in
    /// the same layout as TimeScaleAnimationList.
    /// </summary>
    public int[] IDs = new int[100];
    public Entity[] Entities = new Entity[100];

    public DynamicGrass[] DynamicGrasses = new DynamicGrass[100];
    public LocalTimeScale[] LocalTimeScales = new LocalTimeScale[100];

    public override void Add(Entity entity)
    {
      if(Count >= this.IDs.Length)
      {
        // All four arrays grow together so their slots stay aligned.
        ArrayUtil.EnlargeArray(ref this.IDs);
        ArrayUtil.EnlargeArray(ref this.Entities);
        ArrayUtil.EnlargeArray(ref DynamicGrasses);
        ArrayUtil.EnlargeArray(ref LocalTimeScales);
      }

      this.IDs[Count] = entity.ID;
      this.Entities[Count] = entity;
      DynamicGrasses[Count] = entity.GetComponent<DynamicGrass>();
      LocalTimeScales[Count] = entity.GetComponent<LocalTimeScale>();


      Count++;
    }

    /// <summary>
    /// Same swap-with-last removal; the entity that was last changes position.
    /// </summary>
    public override void Remove(int entityID)
    {
      int index = this.IndexOf(entityID);
      this.Count--;
      this.IDs[index] = this.IDs[this.Count];
      this.IDs[this.Count] = 0;
      this.Entities[index] = this.Entities[this.Count];
      this.Entities[this.Count] = null;
      DynamicGrasses[index] = DynamicGrasses[this.Count];
      DynamicGrasses[this.Count] = null;
      LocalTimeScales[index] = LocalTimeScales[this.Count];
      LocalTimeScales[this.Count] = null;
    }

    public override int IndexOf(int id)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if(this.IDs[i] == id)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Clearing up to Count is enough, as slots past it already hold null after Remove or were
    /// never filled.
    /// </summary>
    public override void Clear()
    {
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(DynamicGrasses, 0, this.Count);
      Array.Clear(LocalTimeScales, 0, this.Count);
      this.Count = 0;
    }
  }

  // SimpleGrassTuples
  public class SimpleGrassList : TupleList
  {
    /// <summary>
    /// Starts with 200 slots and holds entities with SimpleGrass and LocalTimeScale (mask 18).
    /// </summary>
    public int[] IDs = new int[200];
    public Entity[] Entities = new Entity[200];

    public SimpleGrass[] SimpleGrasses = new SimpleGrass[200];
    public LocalTimeScale[] LocalTimeScales = new LocalTimeScale[200];

    public override void Add(Entity entity)
    {
      if(Count >= this.IDs.Length)
      {
        ArrayUtil.EnlargeArray(ref this.IDs);
        ArrayUtil.EnlargeArray(ref this.Entities);
        ArrayUtil.EnlargeArray(ref SimpleGrasses);
        ArrayUtil.EnlargeArray(ref LocalTimeScales);
      }

      this.IDs[Count] = entity.ID;
      this.Entities[Count] = entity;
      SimpleGrasses[Count] = entity.GetComponent<SimpleGrass>();
      LocalTimeScales[Count] = entity.GetComponent<LocalTimeScale>();


      Count++;
    }

    public override void Remove(int entityID)
    {
      // The id must be in the list; IndexOf returns -1 otherwise.
      int index = this.IndexOf(entityID);
      this.Count--;
      this.IDs[index] = this.IDs[this.Count];
      this.IDs[this.Count] = 0;
      this.Entities[index] = this.Entities[this.Count];
      this.Entities[this.Count] = null;
      SimpleGrasses[index] = SimpleGrasses[this.Count];
      SimpleGrasses[this.Count] = null;
      LocalTimeScales[index] = LocalTimeScales[this.Count];
      LocalTimeScales[this.Count] = null;
    }

    public override int IndexOf(int id)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if(this.IDs[i] == id)
        {
          return i;
        }
      }

      return -1;
    }

    public override void Clear()
    {
      // IDs is left untouched, as in the other lists.
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(SimpleGrasses, 0, this.Count);
      Array.Clear(LocalTimeScales, 0, this.Count);
      this.Count = 0;
    }
  }

  // SlomotionMaterialTuples
  public class SlomotionMaterialList : TupleList
  {
    /// <summary>
    /// Starts with 10 slots and holds entities with SlomotionMaterial and LocalTimeScale (mask 17).
    /// </summary>
    public int[] IDs = new int[10];
    public Entity[] Entities = new Entity[10];

    public LocalTimeScale[] LocalTimeScales = new LocalTimeScale[10];
    public SlomotionMaterial[] SlomotionMaterials = new SlomotionMaterial[10];

    public override void Add(Entity entity)
    {
      if(Count >= this.IDs.Length)
      {
        ArrayUtil.EnlargeArray(ref this.IDs);
        ArrayUtil.EnlargeArray(ref this.Entities);
        ArrayUtil.EnlargeArray(ref LocalTimeScales);
        ArrayUtil.EnlargeArray(ref SlomotionMaterials);
      }

      this.IDs[Count] = entity.ID;
      this.Entities[Count] = entity;
      LocalTimeScales[Count] = entity.GetComponent<LocalTimeScale>();
      SlomotionMaterials[Count] = entity.GetComponent<SlomotionMaterial>();


      Count++;
    }

    public override void Remove(int entityID)
    {
      // Slot order after removal differs from insertion order, so no index kept elsewhere stays
      // valid.
      int index = this.IndexOf(entityID);
      this.Count--;
      this.IDs[index] = this.IDs[this.Count];
      this.IDs[this.Count] = 0;
      this.Entities[index] = this.Entities[this.Count];
      this.Entities[this.Count] = null;
      LocalTimeScales[index] = LocalTimeScales[this.Count];
      LocalTimeScales[this.Count] = null;
      SlomotionMaterials[index] = SlomotionMaterials[this.Count];
      SlomotionMaterials[this.Count] = null;
    }

    public override int IndexOf(int id)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if(this.IDs[i] == id)
        {
          return i;
        }
      }

      return -1;
    }

    public override void Clear()
    {
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(LocalTimeScales, 0, this.Count);
      Array.Clear(SlomotionMaterials, 0, this.Count);
      this.Count = 0;
    }
  }

  // LocalTimeScaleTuples
  public class LocalTimeScaleList : TupleList
  {
    /// <summary>
    /// Starts with 300 slots; its mask 16 is bit 4 alone, so every entity with a LocalTimeScale is
    /// here, including each entity in the other four lists.
    /// </summary>
    public int[] IDs = new int[300];
    public Entity[] Entities = new Entity[300];

    public LocalTimeScale[] LocalTimeScales = new LocalTimeScale[300];

    public override void Add(Entity entity)
    {
      if(Count >= this.IDs.Length)
      {
        ArrayUtil.EnlargeArray(ref this.IDs);
        ArrayUtil.EnlargeArray(ref this.Entities);
        ArrayUtil.EnlargeArray(ref LocalTimeScales);
      }

      this.IDs[Count] = entity.ID;
      this.Entities[Count] = entity;
      LocalTimeScales[Count] = entity.GetComponent<LocalTimeScale>();


      Count++;
    }

    /// <summary>
    /// With one component array, only IDs, Entities and LocalTimeScales need the swap.
    /// </summary>
    public override void Remove(int entityID)
    {
      int index = this.IndexOf(entityID);
      this.Count--;
      this.IDs[index] = this.IDs[this.Count];
      this.IDs[this.Count] = 0;
      this.Entities[index] = this.Entities[this.Count];
      this.Entities[this.Count] = null;
      LocalTimeScales[index] = LocalTimeScales[this.Count];
      LocalTimeScales[this.Count] = null;
    }

    public override int IndexOf(int id)
    {
      for (int i = 0; i < this.Count; i++)
      {
        if(this.IDs[i] == id)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Entities and LocalTimeScales are cleared up to Count; IDs keeps its values.
    /// </summary>
    public override void Clear()
    {
      Array.Clear(this.Entities, 0, this.Count);
      Array.Clear(LocalTimeScales, 0, this.Count);
      this.Count = 0;
    }
  }
}
