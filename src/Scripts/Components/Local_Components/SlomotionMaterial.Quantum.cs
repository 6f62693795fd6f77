/*
 * Local component holding a renderer and a property block. Its IComponent methods are empty, so
 * neither field is serialized, reset or released.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;





[LocalComponent]
public class SlomotionMaterial : IComponent
{
    public Renderer Renderer;
    public MaterialPropertyBlock Properties;

    public void Release()
    {

    }

    public void Read(ref Buffer buffer)
    {
        
    }

    public void Write(ref Buffer buffer)
    {
        
    }

    public void Reset()
    {
        
    }


}
