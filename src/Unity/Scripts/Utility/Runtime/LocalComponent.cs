/*
 * An attribute that records what kind of target it applies to. For component and entity targets,
 * it also holds the Quantum type and whether to generate an initializer. The typed constructors
 * set Type themselves, while the parameterless constructor leaves it as Manual.
 */
using System.Runtime.CompilerServices;
using System;
using Quantum;

public class LocalComponent : Attribute {
    public enum TargetType {
        Manual,
        Single,
        Component,
        Entity
    }
    public TargetType Type = TargetType.Manual;
    public ComponentTypes ComponentType;
    public EntityTypes EntityType;
    public bool GenerateInitializer;
    public LocalComponent() { }

    public LocalComponent(TargetType type) {
        Type = type;
    }
    /// <summary>
    /// GenerateInitializer defaults to true in the component and entity constructors, but stays
    /// false with the other two constructors.
    /// </summary>
    public LocalComponent(ComponentTypes type, bool generateInitializer = true) {
        Type = TargetType.Component;
        ComponentType = type;
        GenerateInitializer = generateInitializer;
    }
    public LocalComponent(EntityTypes type, bool generateInitializer = true) {
        Type = TargetType.Entity;
        EntityType = type;
        GenerateInitializer = generateInitializer;
    }
}
